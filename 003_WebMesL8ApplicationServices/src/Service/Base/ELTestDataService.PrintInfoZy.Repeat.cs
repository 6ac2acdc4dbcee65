/*
 * Validates a module serial number and assembles its nameplate print data, and separately picks an
 * AGV return position. GetPrintInfoZY runs a fixed chain of checks: the serial is present, its
 * assembly record exists, the power and current grade lookup succeeds, the work order exists, EL
 * is tested and the module is not yet packed. It then sets the final grade, requires six work
 * order attributes, loads the nameplate configuration and builds the family code. DravafenService
 * then decides whether a module is added or an empty one is returned. ChangePositon returns the
 * requested position only when both the profile and the line's area code match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.Dto;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using WebMes_L8.Domain.Utility;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.Service.Base
{
    public class ELTestDataService : IELTestDataService
    {
        private readonly IAssemblyStatusRepository _iAssemblyStatusRepository;
        private readonly IContractPackService _contractPackService;
        private readonly INameplatePowerGradeConfigRepository _nameplatePowerGradeConfigRepository;
        private readonly IRulerSeparatorRuleSettingRepository _separatorRuleSettingRepository;
        private readonly INormalGearRepository _normalGearRepository;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        private readonly IConfigFinalGradeRepository _configFinalGradeRepository;


        /// <summary>
        /// Every failed check throws a plain Exception carrying its message, so the caller gets
        /// either the result of AddModule, an empty DravafenModule, or an exception.
        /// </summary>
        public DravafenModule GetPrintInfoZY(string serialNbr)
        {
            SerInfo serPowerInfo = new SerInfo(); // 提前到这里声明

            // 参数校验
            if (string.IsNullOrEmpty(serialNbr))
            {
                throw new Exception(Lang.KH2(20481, "未检测到条码信息"));
            }

            // 组件状态校验
            var serialInfo = _iAssemblyStatusRepository.QuerySingle(x => x.serial_nbr == serialNbr);
            if (serialInfo == null)
            {
                throw new Exception($"组件未生码！");
            }

            // A result with a non-empty ErrorMsg is treated as a failure, just like a null result.
            serPowerInfo = _contractPackService.GetSerialPowerGrade(serialNbr);
            if (serPowerInfo == null)
            {
                throw new Exception($"组件功率、电流档获取异常");
            }
            if (!string.IsNullOrEmpty(serPowerInfo.ErrorMsg))
            {
                throw new Exception(serPowerInfo.ErrorMsg);
            }

            // Convert.ToInt16 throws if v_power_grade is not a number within the short range; the
            // value is written to the loaded record that is later passed to AddModule.
            serialInfo.power_grade = Convert.ToInt16(serPowerInfo.v_power_grade);

            var woInfo = _normalGearRepository.GetWorkOrder(serialInfo.workorder);
            // Because an empty list throws here, FirstOrDefault below always returns a row.
            if (woInfo.Count == 0)
                throw new Exception("组件条码:" + serialInfo.serial_nbr + ",工单不存在");
            var workInfo = woInfo.FirstOrDefault();
            // The EL check comes before the packing check, so an untested module that is already
            // on a pallet reports the EL message.
            if (string.IsNullOrEmpty(serialInfo.el_grade))
                throw new Exception("组件条码:" + serialInfo.serial_nbr + ",EL未测试");
            if (!string.IsNullOrEmpty(serialInfo.pallet_nbr))
                throw new Exception("组件条码:" + serialInfo.serial_nbr + ",已包装");

            // The match uses the work order's customer with the module's exterior and EL grades;
            // when nothing matches, final_grade keeps its loaded value, and with several matches
            // the first wins.
            List<config_finalgrade> finalGrades = this._configFinalGradeRepository.GetCheckUnique(workInfo.customer, serialInfo.exterior_grade, serialInfo.el_grade);
            if (finalGrades.Count() > 0)
            {
                serialInfo.final_grade = finalGrades.First().final_gradecode;
            }

            //需要生成通用二维码的静态属性
            var attributes = _woAttributeDataRepository.GetAttributeDataByWo(serialInfo.workorder);
            // The six codes are checked in this order and the first missing one throws, so only
            // one missing attribute is reported per call.
            if (attributes.Find(x => x.Code == "auth_info").IsNull())
            {
                throw new Exception("工单:" + serialInfo.workorder + "认证信息未维护");
            }
            if (attributes.Find(x => x.Code == "base_area").IsNull())
            {
                throw new Exception("工单:" + serialInfo.workorder + "基地未维护");
            }
            if (attributes.Find(x => x.Code == "order_type").IsNull())
            {
                throw new Exception("工单:" + serialInfo.workorder + "订单类型未维护");
            }
            if (attributes.Find(x => x.Code == "power_tolerance").IsNull())
            {
                throw new Exception("工单:" + serialInfo.workorder + "功率公差未维护");
            }
            if (attributes.Find(x => x.Code == "standard_work_temp").IsNull())
            {
                throw new Exception("工单:" + serialInfo.workorder + "标准工作温度未维护");
            }
            if (attributes.Find(x => x.Code == "voc_isc_tolerance").IsNull())
            {
                throw new Exception("工单:" + serialInfo.workorder + "开路电压和短路电流公差未维护");
            }

            //获取铭牌静态信息
            NameplatePowerGradeConfig nameplateConfigInfo = new NameplatePowerGradeConfig();
            // The configuration must match the work order, power grade and current grade together;
            // the instance created on the previous line is replaced by this result.
            nameplateConfigInfo = _nameplatePowerGradeConfigRepository.QuerySingle(x =>
              x.workorder == serialInfo.workorder
              && x.power_grade == serPowerInfo.v_power_grade
              && x.current_grade == serPowerInfo.v_current_grade);
            if (nameplateConfigInfo == null)
            {
                throw new Exception("铭牌打印参数获取为空，请先进行配置");
            }

            if (serPowerInfo.v_family_code.Contains("***"))
            {
                // Replace substitutes every "***", so a family code of "AB***" with power grade
                // "450" becomes "AB450".
                nameplateConfigInfo.family_code = serPowerInfo.v_family_code.Replace("***", serPowerInfo.v_power_grade);
            }
            else
            {
                nameplateConfigInfo.family_code = serPowerInfo.v_family_code;
            }

            // The using block disposes the service even when the method returns from inside it.
            using (DravafenService dravafenService = new DravafenService())
            {
                // When no module is required, an empty DravafenModule is returned instead of
                // adding one.
                if (dravafenService.ModuleRequired(serialInfo.serial_nbr))
                {
                    return dravafenService.AddModule(serialInfo, nameplateConfigInfo, attributes.ToArray());
                }
                else
                {
                    return new DravafenModule();
                }
            }
        }

        /// <summary>
        /// 修改AGV的返回行数
        /// </summary>
        /// <returns></returns>
        public string ChangePositon(string profile,string UseLine, string areacode, string pos)
        {
            var currentProfile = Config.Profile;
            // Single quotes in the line id are doubled before it is concatenated into the SQL
            // text.
            var seprateRuleSetSql = " select * from mes_level2_iface.dbo.separator_lines where line_id = '" + UseLine?.Replace("'", "''") + "'";
            // Only the first matching separator line is used; when none exists, the method falls
            // through to "10".
            var areacodeInfo = _separatorRuleSettingRepository.Query<WebMes_L8.Infrastructure.Entity.L8.separator_lines>(seprateRuleSetSql,false).FirstOrDefault();
            // For example, with a matching profile, an area code of "A1" and a line whose
            // area_code is "A1", pos is returned; any other mismatch yields "10".
            if(currentProfile == profile)
            {
                if (areacodeInfo != null && areacode == areacodeInfo.area_code)
                {
                    return pos;
                }
                else
                {
                    return ("10");
                }
            }
            else
            {
                return ("10");
            }


        }
    }
}
