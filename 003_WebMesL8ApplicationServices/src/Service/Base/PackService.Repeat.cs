/*
 * Handles module packaging: reading and saving pack rules, checking a module swap inside a pallet,
 * regrading the incoming module and recording the swap. CheckReplaceable and CheckCanPack throw on
 * the first rule that fails. UpdateAssemblyPackInfo and UpdateAssemblyBasisLot instead return an
 * error text that is empty on success. UpdateAssemblyPackInfo works out the final grade, then the
 * power grade group, then power and current grades from IV test data, and writes them to
 * assembly_status. ReplaceModuleInPallet moves the pallet number from the original module to the
 * new one and logs the swap. On the seg profile it also informs WMS, all within one transaction.
 */
using print_x;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Application.Services.IService;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.ViewModel.Queuing;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core.Service;
using WebMes_L8.Domain.ViewModel;
using EPPlus.Core.Extensions;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Utility;
using WebMes_L8.Infrastructure.Model;
using Apewer;
using Apewer.Source;

namespace WebMes_L8.Application.Services.Service.Base
{
    public class PackService : IPackService
    {
        private readonly IConfigPackRuleRepository _configPackRuleRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly ICustomerRepository _icustomerRepository;
        private readonly IIvRepository _ivRepository;
        private readonly IConfigWoGradeBindingPowerGradeRepository _configWoGradeBPowerGradeRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly IPalletsModuleReplaceRepository _palletsModuleReplaceRepository;
        private readonly INormalGearRepository _normalGearRepository;
        private readonly IPackPalletsRepository _packPalletsRepository;

        private readonly IUnitOfWork _unitOfWork;
        private ILogger<PackService> _logger;
        public PackService(ILogger<PackService> logger
            , IUnitOfWork unitOfWork
            , IConfigPackRuleRepository configPackRuleRepository
            , IAssemblyStatusRepository assemblyStatusRepository
            , ICfgProcessRepository cfgProcessRepository
            , IConfigWoGradeBindingPowerGradeRepository configWoGradeBPowerGradeRepository
            , IWorkOrderRepository workOrderRepository
            , ITraceComponnetLotRepository traceComponnetLotRepository
            , IPalletsModuleReplaceRepository palletsModuleReplaceRepository
            , ICustomerRepository icustomerRepository
            , INormalGearRepository normalGearRepository
            , IPackPalletsRepository packPalletsRepository
            , IIvRepository ivRepository
            )
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _configPackRuleRepository = configPackRuleRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _cfgProcessRepository = cfgProcessRepository;
            _configWoGradeBPowerGradeRepository = configWoGradeBPowerGradeRepository;
            _workOrderRepository = workOrderRepository;
            _traceComponnetLotRepository = traceComponnetLotRepository;
            _palletsModuleReplaceRepository = palletsModuleReplaceRepository;
            _icustomerRepository = icustomerRepository;
            _normalGearRepository = normalGearRepository;
            _ivRepository = ivRepository;
            _packPalletsRepository = packPalletsRepository;
        }

        //转义 SQL 字符串字面量中的单引号
        private static string SqlValue(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        #region 设置包装规则
        public bool SetPackInfo(config_pack_rule model)
        {
            // Returns the repository's Insert result unchanged.
            return _configPackRuleRepository.Insert(model);
        }
        #endregion

        #region 获取组件信息
        public List<object> GetAssemblyStatusByPalletNbr(string PalletNbr)
        {
            // Passes the pallet number to the repository and returns its rows as they are.
            return _assemblyStatusRepository.GetAssemblyStatusByPalletNbr(PalletNbr);
        }
        #endregion

        #region 获取所有包装规则
        public List<config_pack_rule> GetPackInfo(string WksId)
        {
            // Passes WksId to the repository's list query.
            return _configPackRuleRepository.GetList(WksId);
        }
        #endregion

        #region 获取当前组件信息
        /// <summary>
        /// 获取当前组件信息
        /// </summary>
        /// <param name="VserialOriginal"></param>
        /// <returns></returns>
        public object GetPackInfoByCode(string VserialOriginal)
        {
            // The query walks from the module to its pallet, then to the pack rule of that
            // pallet's workstation. Because of the left joins, a module with no pallet or no rule
            // still yields a row whose rule columns are null. Only an unknown serial yields no
            // row.
            string mysqlPackageRule = "select rul.* from [dbo].[assembly_status] status\r\n" +
                                "                                left join [dbo].[pack_pallets] pall on status.pallet_nbr=pall.pallet_nbr\r\n" +
                                "                                left join [dbo].[config_pack_rule] rul on rul.wks_id=pall.wks_id\r\n" +
                                "                           where serial_nbr='" + SqlValue(VserialOriginal) + "' ";
            var status = _assemblyStatusRepository.GetAssemblyStatusBySql(mysqlPackageRule);
            // A null from the repository is passed on. Otherwise the first row is returned, or
            // null when there are no rows.
            if (status is null) return null;
            return status.FirstOrDefault();
        }
        #endregion

        #region 替换组件前确组件是否存在、是否已包装

        /// <summary>
        /// 替换组件前确组件是否存在、是否已包装
        /// </summary>
        /// <param name="original_serial_nbr"></param>
        /// <exception cref="System.Exception"></exception>
        /// <exception cref="System.ArgumentNullException"></exception>
        public void CheckReplaceable(string original_serial_nbr)
        {
            // An empty serial is rejected before any query runs.
            if (original_serial_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(original_serial_nbr));
            }
            // pallet_status comes from pack_pallets through the module's pallet_nbr, so an
            // unpacked module has a null status. pallet_status_desc is the text shown in the
            // errors below.
            string sqlserialNbr = $@" SELECT  a.serial_nbr,pack_seq,a.pallet_nbr, a.packrule_string,b.pallet_status,c.pallet_status_desc
	                            FROM assembly_status a
	                        left join dbo.pack_pallets b   on a.pallet_nbr = b.pallet_nbr
	                        left join dbo.df_pallet_status c  on b.pallet_status = c.pallet_status
	                    where a.serial_nbr='{SqlValue(original_serial_nbr)}'";
            var dynamicOriginals = _assemblyStatusRepository.GetAssemblyStatusBySql(sqlserialNbr);
            BaseService<OriginalModel> baseUPServicese = new BaseService<OriginalModel>();
            // Only the first mapped row is checked.
            var original = baseUPServicese.ConvertDynamicToDto(dynamicOriginals).FirstOrDefault();

            //判断原组件序列号是否存在
            if (original is null || original.serial_nbr is null) throw new Exception(Lang._("原组件序列号不存在，请检查。"));

            //判断原组件是否已包装
            if (string.IsNullOrEmpty(original.pallet_status))
                throw new Exception(Lang._("原组件还未包装，请检查!!!"));

            // Any status below 1 blocks replacement, whatever the profile.
            if (original.pallet_status.Int32() < 1)
                throw new Exception($"托盘状态为【{original.pallet_status_desc}】，不可替换组件。");

            // Outside the seg profile only status "1" may be replaced. On seg any status of 1 or
            // more passes, so "2" passes on seg and fails elsewhere. This matches
            // ReplaceModuleInPallet, which informs WMS only on seg and only when the status is
            // above 1.
            if (Config.Profile != "seg" && original.pallet_status != "1")
                throw new Exception($"托盘状态为【{original.pallet_status_desc}】，不可替换组件。");
        }
        #endregion

        #region 替换组件前检查新组件
        /// <summary>
        /// 替换组件前检查新组件
        /// </summary>
        /// <param name="new_serial_nbr"></param>
        /// <exception cref="System.Exception"></exception>
        /// <exception cref="System.ArgumentNullException"></exception>
        public void CheckCanPack(string new_serial_nbr)
        {
            // An empty serial is rejected before any query runs.
            if (new_serial_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(new_serial_nbr));
            }
            // The inner join on wo_mfg by ex_workorder means a module whose work order has no
            // wo_mfg row is reported as not existing. process_group_id comes from
            // New_WorkOrder_info through a left join, so it can be null.
            string sqlserialNbr = $@"SELECT a.serial_nbr, a.product_code,a.process_idx,a.serial_status,a.pallet_nbr,n.ProcessGroupId process_group_id
                            FROM assembly_status a
                            inner join wo_mfg d  on d.workorder = a.ex_workorder
                            left join config_products f on f.product_code = d.product_code
                            left join dbo.pack_pallets b on a.pallet_nbr = b.pallet_nbr
                            LEFT join New_WorkOrder_info n on n.workorder= a.ex_workorder
                            where a.serial_nbr = '{SqlValue(new_serial_nbr)}'";
            var dynamicnewserialnbr = _assemblyStatusRepository.GetAssemblyStatusBySql(sqlserialNbr);
            BaseService<NewSerialMode> baseUPServicese = new BaseService<NewSerialMode>();
            var NewSerials = baseUPServicese.ConvertDynamicToDto(dynamicnewserialnbr).FirstOrDefault();

            //判断组件序列号是否存在
            if (NewSerials is null || NewSerials.serial_nbr is null) throw new Exception(Lang._("新组件序列号不存在，请检查!!!"));

            // A module already on any pallet cannot be used as the new module.
            if (!string.IsNullOrEmpty(NewSerials.pallet_nbr))
                throw new Exception(Lang._("新组件已包装, 托盘号为:【{0}】", NewSerials.pallet_nbr));

            //判断状态是否等于G
            if (NewSerials.serial_status != "G")
                throw new Exception(Lang._("新组件当前状态为: 【{0}】, 不允许包装！", NewSerials.serial_status));

            //判断工艺路线是否配置
            if (NewSerials.process_group_id is null)
                throw new Exception(Lang._("新组件没有找到工艺路线配置信息，请检查!!!"));

            // process_group_id and process_idx go into the SQL as bare numbers. The query finds
            // the step right after the module's current index, so process_idx 7 looks up index 8
            // in the group.
            string cfgProDataMode = $@"SELECT d.process_code,  e.descriptions
	                        FROM config_process d
	                        inner join df_processes e on d.process_code=e.process_code
	                        where d.process_group_id = {NewSerials.process_group_id} and {NewSerials.process_idx} + 1 = d.process_idx";

            var dynamiccFgPro = _cfgProcessRepository.GetDataBySql(cfgProDataMode);
            BaseService<ConfigProcessMode> baseUPServiceCfgPro = new BaseService<ConfigProcessMode>();
            var CfgPro = baseUPServiceCfgPro.ConvertDynamicToDto(dynamiccFgPro).FirstOrDefault();

            // 判断过站站点
            if (CfgPro is null || string.IsNullOrEmpty(CfgPro.process_code))
                throw new Exception(Lang._("新组件超出流程配置，请检查!!!"));
            // The next step must be P100. descriptions names the actual step in the error.
            if (CfgPro.process_code != "P100")
                throw new Exception(Lang._("新组件当前站点为: 【{0}】, 请检查!!!", CfgPro.descriptions));
        }
        #endregion
        #region 替换组件之后更新新组件的等级
        /// <summary>
        /// 替换组件之后更新新组件的等级
        /// </summary>
        /// <param name="v_serial_new"></param>
        /// <param name="packModel">1-按正常组件包装 0-按降档包装</param>
        /// <returns></returns>
        public string UpdateAssemblyPackInfo(string v_serial_new, int packModel)
        {
            // current_var of the work order's power group decides which current column is read
            // below. customer drives the customer check and the choice of grading path. Because of
            // the left joins, a known serial still returns a row even when these fields are null.
            string sqlWorkOrder = @"select m.current_var, h.customer,a.jbox_status,a.ny_result
	                            from assembly_status a
	                            left join wo_mfg h on h.workorder=a.ex_workorder
	                            left join dbo.config_power_group m on m.power_grade_group_id=h.power_grade_group_id
	                            where a.serial_nbr='" + SqlValue(v_serial_new) + "'";

            var status = _assemblyStatusRepository.GetAssemblyStatusBySql(sqlWorkOrder);
            BaseService<ResultMode> baseUPServicese = new BaseService<ResultMode>();
            var result = baseUPServicese.ConvertDynamicToDto(status).FirstOrDefault();
            // result is null only when the serial has no assembly_status row.
            if (result is null)
                return Lang._("组件【{0}】信息不全", v_serial_new);
            // The customer must exist in the customer list. The list is used only for this check.
            string wherecus = @" and  cust_id = '" + SqlValue(result.customer) + "'";
            var customer = _icustomerRepository.GetCustomerList(wherecus);
            if ((customer.Count()) == 0) return Lang._("未获取到用户【{0}】信息", result.customer);
            //获取流水码的等级结果
            var serial = _assemblyStatusRepository.GetAssemblyStatusBySerialNal(v_serial_new).FirstOrDefault();
            if (serial == null) return Lang._("组件【{0}】未查到生码表数据", v_serial_new);
            string v_serial_sql = string.Empty;
            //组装查询等级
            switch (result.current_var)
            {
                // Every listed current_var form names ISC, with ASCII or full-width bounds, and
                // reads isc as v_current. Any other value, including null, reads ipm instead. For
                // example, "≤ISC<" reads isc and "≤IPM<" reads ipm.
                case "ISC":
                case "≤ISC<":
                case "≤ISC＜":
                case "<=ISC<":
                case "<=ISC＜":
                case "≤ISC≤":
                case "<=ISC≤":
                case "≤ISC<=":
                case "<=ISC<=":
                case "<ISC≤":
                case "＜ISC≤":
                case "<ISC<=":
                case "＜ISC<=":
                case "<ISC<":
                case "＜ISC＜":
                    v_serial_sql = "select isc v_current, surf_temp v_surf_temp, pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + SqlValue(v_serial_new) + "'";
                    break;
                default:
                    v_serial_sql = "	select  ipm v_current,surf_temp v_surf_temp,pmax v_pmax from mes_level2_iface.dbo.iv where serial_nbr='" + SqlValue(v_serial_new) + "'";
                    break;
            }
            //  mes单体数据库 不同客户取不同的值
            var v_serialResults = _ivRepository.GetDataBySql(v_serial_sql);
            BaseService<serial_iv> baseUPServices = new BaseService<serial_iv>();
            var v_serialResult = baseUPServices.ConvertDynamicGetFirst(v_serialResults);
            // A missing IV row, or a null current, is reported as not tested.
            if (v_serialResult is null || v_serialResult.v_current is null)
                return Lang._("组件【{0}】电性能未测试!!!", v_serial_new);
            string final_grade = string.Empty;
            int? powergradegroup = null;
            // A module without an EL grade stops here with the EL-not-tested message.
            if (!string.IsNullOrEmpty(serial.el_grade))
            {
                #region 测试工步配置的客户
                // The final grade is looked up in config_finalgrade by the work order's customer
                // plus the module's exterior and EL grades. No match returns the configuration
                // error below.
                string finalgrade = $@"SELECT t2.final_grade v_final_grade
				                FROM assembly_status t1
				                INNER JOIN dbo.wo_mfg t3 on t1.ex_workorder=t3.workorder
				                INNER JOIN dbo.config_finalgrade t2 ON ( t2.customer=t3.customer and t1.exterior_grade = t2.exterior_grade and t1.el_grade = t2.el_grade)
				                WHERE t1.serial_nbr='{SqlValue(v_serial_new)}'";
                var frallgrade = _assemblyStatusRepository.GetAssemblyStatusBySql(finalgrade);
                BaseService<FinalGradeMode> baseUPServicesa = new BaseService<FinalGradeMode>();
                var finalgrades = baseUPServicesa.ConvertDynamicToDto(frallgrade).FirstOrDefault();
                final_grade = finalgrades?.v_final_grade;
                if (finalgrades != null)
                {
                    // This writes the same final grade into assembly_status. It runs only after
                    // the lookup found a row, so the left join matches. Fewer than one affected
                    // row returns an error.
                    string finalupdatesql = @" UPDATE t1 SET t1.final_grade = t2.final_grade
					                    FROM assembly_status t1
					                    INNER JOIN dbo.wo_mfg t3 on t1.ex_workorder=t3.workorder
					                    LEFT JOIN dbo.config_finalgrade t2   ON ( t2.customer=t3.customer  and t1.exterior_grade = t2.exterior_grade  and t1.el_grade = t2.el_grade)
					                    WHERE t1.serial_nbr='" + SqlValue(v_serial_new) + "'";
                    var updatefinlRES = _assemblyStatusRepository.ExecuteSql(finalupdatesql);
                    if (updatefinlRES < 1)
                        return Lang._("生码表修改组件【{0}】最终等级失败", v_serial_new);
                    if (!string.IsNullOrEmpty(serial.ex_workorder))
                    {
                        //查看工单表里面电性能设置里面设置的客户项目
                        var resulttest = _configWoGradeBPowerGradeRepository.GetListByOrder(serial.ex_workorder);
                        if (resulttest.Count == 0)
                        {
                            int? power_group_id = _workOrderRepository.GetWoListByWorkOrder(serial.ex_workorder).FirstOrDefault()?.power_grade_group_id;
                            powergradegroup = power_group_id;
                        }
                        else
                        {
                            var result_count = resulttest.Where(s => s.finalgrade == final_grade).Count();
                            //判断找不到条件时
                            if (result_count == 0)
                            {
                                //电性能里面找一条没有等级的条件
                                var resultfill = resulttest.Where(s => s.finalgrade == null || s.finalgrade == "").FirstOrDefault();
                                var power_group_id = resultfill == null ? (int?)null : resultfill.power_group_grade_id;
                                powergradegroup = power_group_id;
                            }
                            else
                            {
                                var resultfall = resulttest.Where(s => s.finalgrade == final_grade).FirstOrDefault();
                                var power_group_id = resultfall == null ? (int?)null : resultfall.power_group_grade_id;
                                powergradegroup = power_group_id;
                            }
                        }
                    }
                    else { return Lang._("组件【{0}】生码表中未找到工单号", v_serial_new); }
                }
                else
                {
                    return Lang._("组件【{0}】找不到等级关系，请检查配置!!", v_serial_new); ;
                }
                #endregion
            }
            else
            {
                return Lang._("组件【{0}】EL未测试!!!", v_serial_new);
            }
            // The group is null here when the work order has no group and no binding matches. The
            // method stops before any grading.
            if (!powergradegroup.HasValue)
                return Lang._("组件【{0}】未获取到判定规则id", v_serial_new);
            //查看工单表里面电性能设置里面设置的客户项目
            string powerSql = string.Empty;
            string powergrade = string.Empty;
            string currentgrade = string.Empty;
            // Only customer JK is graded in SQL against config_power and config_power_current.
            // Every other customer uses the NormalGear rows below.
            if (result.customer == "JK")
            {
                #region  判断电性能
                // decimal.Parse throws on non-numeric text. The value is rounded to two places, so
                // 9.876 becomes 9.88, and is then placed in the SQL as a literal.
                decimal v_isc = Math.Round(decimal.Parse(v_serialResult.v_current), 2);
                //功率
                powerSql = @"select j.power_grade v_power_grade,k.current_grade v_current_grade,a.el_grade v_el_grade,f.pmax v_pmax from assembly_status a
				left join mes_level2_iface.dbo.iv f on f.serial_nbr=a.serial_nbr
				left join wo_mfg h on h.workorder=a.ex_workorder
				left join config_power j on " + powergradegroup + "=j.power_grade_group_id and f.pmax>=j.lower_power and f.pmax<j.upper_power" +
                 @"
				left join config_power_current k on k.power_grade_group_id=j.power_grade_group_id and k.power_grade=j.power_grade
					and " + v_isc + ">=k.lower_current and " + v_isc + "<k.upper_current" +
                 @"  where a.serial_nbr='" + SqlValue(v_serial_new) + "'";
                // Power rows match lower_power ≤ pmax < upper_power within the chosen group.
                // Current rows match lower_current ≤ isc < upper_current within that power grade.
                // So pmax 455 falls in 455–460, not in 450–455. With no matching row both grades
                // stay null and the check below rejects the module.
                var powerResult = new BaseService<PowerInfo>().ConvertDynamicToDto(_assemblyStatusRepository.GetAssemblyStatusBySql(powerSql)).FirstOrDefault();
                powergrade = powerResult?.v_power_grade;
                currentgrade = powerResult?.v_current_grade;
                #endregion
            }
            else
            {
                #region 电流电压档位规则
                // Reads the work order's NormalGear rows together with the bound text from
                // WoSettingOption.Value. Type separates power gears from current gears, and
                // ManagerData ties each current gear to a power grade.
                string settingsql = @"select  n.Gear,n.[Max],n.[Min],n.Type, w.[Value] ,n.ManagerData,s.pallet_nbr
                        from mes_main.dbo.assembly_status  s
                        left join mes_main.dbo.NormalGear n on s.ex_workorder= n.workorder                        
                        left join mes_main.dbo.WoSettingOption w on n.OptionId=w.id
                        where s.serial_nbr ='" + SqlValue(v_serial_new) + @"'";
                List<SettingModle> NormalGear = _normalGearRepository.Query(settingsql).Fill<SettingModle>()?.ToList();
                List<SettingModle> PowerNormalGear = new List<SettingModle>();
                List<SettingModle> cureentGradess = new List<SettingModle>();
                // packModel 1 uses the Normal gears. Any other value uses the Fall gears.
                if (packModel == 1)
                    PowerNormalGear = NormalGear.FindAll(s => s.Type == "NormalPowerGear");
                else
                    PowerNormalGear = NormalGear.FindAll(s => s.Type == "FallPowerGear");
                // Rows are tried in query order and the first whose range contains pmax wins, so
                // overlapping ranges are settled by row order.
                foreach (var item in PowerNormalGear)
                {
                    // The two replacements give each bound form a single spelling. For example,
                    // "<=Pmax＜" becomes "≤Pmax<", which with Min 450 and Max 455 accepts 450 but
                    // not 455.
                    string gear = item.Value;
                    gear = gear.Replace("＜", "<");
                    gear = gear.Replace("<=", "≤");
                    // A bare Pmax includes both ends. The one-sided forms check only Min or only
                    // Max. A Value in none of these forms never matches.
                    if (gear == "Pmax" && item.Min <= Convert.ToDouble(v_serialResult.v_pmax) && Convert.ToDouble(v_serialResult.v_pmax) <= item.Max)
                    {
                        powergrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤Pmax≤" && item.Min <= Convert.ToDouble(v_serialResult.v_pmax) && Convert.ToDouble(v_serialResult.v_pmax) <= item.Max)
                    {
                        powergrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤Pmax<" && item.Min <= Convert.ToDouble(v_serialResult.v_pmax) && Convert.ToDouble(v_serialResult.v_pmax) < item.Max)
                    {
                        powergrade = item.Gear;
                        break;
                    }
                    else if (gear == "<Pmax≤" && item.Min < Convert.ToDouble(v_serialResult.v_pmax) && Convert.ToDouble(v_serialResult.v_pmax) <= item.Max)
                    {
                        powergrade = item.Gear;
                        break;
                    }
                    else if (gear == "<Pmax<" && item.Min < Convert.ToDouble(v_serialResult.v_pmax) && Convert.ToDouble(v_serialResult.v_pmax) < item.Max)
                    {
                        powergrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤Pmax" && item.Min <= Convert.ToDouble(v_serialResult.v_pmax))
                    {
                        powergrade = item.Gear;
                        break;
                    }
                    else if (gear == "<Pmax" && item.Min < Convert.ToDouble(v_serialResult.v_pmax))
                    {
                        powergrade = item.Gear;
                        break;

                    }
                    else if (gear == "Pmax≤" && Convert.ToDouble(v_serialResult.v_pmax) <= item.Max)
                    {
                        powergrade = item.Gear;
                        break;
                    }
                    else if (gear == "Pmax<" && Convert.ToDouble(v_serialResult.v_pmax) < item.Max)
                    {
                        powergrade = item.Gear;
                        break;
                    }
                }
                // Only current gears whose ManagerData equals the chosen power grade are
                // considered, so current ranges are set per power grade. If no power gear matched,
                // powergrade is still empty and the check below rejects the module.
                if (packModel == 1)
                    cureentGradess = NormalGear.FindAll(s => s.Type == "NormalCurrentGear" && s.ManagerData == powergrade);
                else
                    cureentGradess = NormalGear.FindAll(s => s.Type == "FallCurrentGear" && s.ManagerData == powergrade);
                // v_current holds isc or ipm depending on current_var. Both IPM and ISC forms are
                // matched against it, with the same bound rules and first-match order as the power
                // loop.
                foreach (var item in cureentGradess)
                {
                    string gear = item.Value;
                    gear = gear.Replace("＜", "<");
                    gear = gear.Replace("<=", "≤");
                    if (gear == "IPM" && item.Min <= Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) <= item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤IPM≤" && item.Min <= Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) <= item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤IPM<" && item.Min <= Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) < item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "<IPM≤" && item.Min < Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) <= item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "<IPM<" && item.Min < Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) < item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤IPM" && item.Min <= Convert.ToDouble(v_serialResult.v_current))
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "<IPM" && item.Min < Convert.ToDouble(v_serialResult.v_current))
                    {
                        currentgrade = item.Gear;
                        break;

                    }
                    else if (gear == "IPM≤" && Convert.ToDouble(v_serialResult.v_current) <= item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "IPM<" && Convert.ToDouble(v_serialResult.v_current) < item.Max)
                    {
                        currentgrade = item.Gear;
                        break;

                    }
                    else if (gear == "ISC" && item.Min <= Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) <= item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤ISC≤" && item.Min <= Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) <= item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤ISC<" && item.Min <= Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) < item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "<ISC≤" && item.Min < Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) <= item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "<ISC<" && item.Min < Convert.ToDouble(v_serialResult.v_current) && Convert.ToDouble(v_serialResult.v_current) < item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "≤ISC" && item.Min <= Convert.ToDouble(v_serialResult.v_current))
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "<ISC" && item.Min < Convert.ToDouble(v_serialResult.v_current))
                    {
                        currentgrade = item.Gear;
                        break;

                    }
                    else if (gear == "ISC≤" && Convert.ToDouble(v_serialResult.v_current) <= item.Max)
                    {
                        currentgrade = item.Gear;
                        break;
                    }
                    else if (gear == "ISC<" && Convert.ToDouble(v_serialResult.v_current) < item.Max)
                    {
                        currentgrade = item.Gear;
                        break;

                    }
                }
                #endregion
            }
            // Both grades must be found. If either is empty, the gear-setting error is returned.
            if (string.IsNullOrEmpty(powergrade) || string.IsNullOrEmpty(currentgrade))
                return Lang._("组件【{0}】无法确定功率或电流等级，请检查档位设置!!!", v_serial_new);

            if (string.IsNullOrEmpty(powergrade))
            {
                return Lang._("组件【{0}】功率不在设置范围，当前功率是:【{1}】", v_serial_new, v_serialResult.v_pmax);
            }
            // power_grade is written without quotes, so its text must read as a SQL number, while
            // current_grade is quoted. The update must affect at least one row.
            string updatePowerExe = "update assembly_status set power_grade=" + powergrade + ", current_grade='" + SqlValue(currentgrade) + "' where serial_nbr='" + SqlValue(v_serial_new) + "'";
            int result123 = _assemblyStatusRepository.ExecuteSql(updatePowerExe);
            if (result123 < 1)
                return Lang._("组件【{0}】生码表修改电压功率等级失败", v_serial_new);
            // An empty string means the grades were written.
            return "";
        }

        #endregion

        //取得料号，供应商，LOT
        private PartMode GetLot(string part_type, string serial_nbr)
        {
            // Returns the newest trace row for the part type, by highest aiid. The result is null
            // when the serial has no row of that type.
            string sql = $@"SELECT top 1  part_nbr,supplier_code, lot_nbr 
                    FROM trace_componnet_lot a where a.serial_nbr='{SqlValue(serial_nbr)}' and a.part_type='{SqlValue(part_type)}' order by aiid desc";
            var datas = _traceComponnetLotRepository.GetDataBySql(sql);
            return new BaseService<PartMode>().ConvertDynamicToDto(datas).FirstOrDefault();
        }

        //包装前根据lotno得变生码表料号，供应商，LOT
        public string UpdateAssemblyBasisLot(string v_serial_new)
        {
            // The SET clause grows by one fragment for each part type found, and every fragment
            // ends with a comma.
            string sql = @" update assembly_basis set ";
            //bom---5--casset-----取值从trace_componnet_lot 中按时间排序去最后一笔
            PartMode CELL = GetLot("CELL", v_serial_new);
            if (CELL != null)
            {
                sql = sql + "cell_part_nbr = '" + SqlValue(CELL.part_nbr) + "',cell_supplier_code = '" + SqlValue(CELL.supplier_code) + "' ,cell_lot_nbr = '" + SqlValue(CELL.lot_nbr) + "' ,";
            }
            PartMode BKSHEET = GetLot("BKSHEET", v_serial_new);
            if (BKSHEET != null)
            {
                sql = sql + @"
                        bks_part_nbr = '" + SqlValue(BKSHEET.part_nbr) + @"',
		                bks_supplier_code = '" + SqlValue(BKSHEET.supplier_code) + @"',
		                bks_lot_nbr = '" + SqlValue(BKSHEET.lot_nbr) + @"',";
            }
            PartMode GLASS = GetLot("GLASS", v_serial_new);
            if (GLASS != null)
            {
                sql = sql + @"
                        glass_part_nbr = '" + SqlValue(GLASS.part_nbr) + @"',
                        glass_supplier_code = '" + SqlValue(GLASS.supplier_code) + @"',
                        glass_lot_nbr = '" + SqlValue(GLASS.lot_nbr) + @"',";
            }
            PartMode EVA = GetLot("EVA", v_serial_new);
            if (EVA != null)
            {
                sql = sql + @"
                       eva_part_nbr = '" + SqlValue(EVA.part_nbr) + @"',
                       eva_supplier_code = '" + SqlValue(EVA.supplier_code) + @"',
                       eva_lot_nbr = '" + SqlValue(EVA.lot_nbr) + @"',";
            }
            PartMode FRAME = GetLot("FRAME", v_serial_new);
            if (FRAME != null)
            {
                sql = sql + @"
                       frame_part_nbr = '" + SqlValue(FRAME.part_nbr) + @"',
                       frame_supplier_code = '" + SqlValue(FRAME.supplier_code) + @"',
                       frame_lot_nbr = '" + SqlValue(FRAME.lot_nbr) + @"',";
            }
            PartMode JBOX = GetLot("JBOX", v_serial_new);
            if (JBOX != null)
            {
                sql = sql + @"
                       jbox_part_nbr = '" + SqlValue(JBOX.part_nbr) + @"',
                       jbox_supplier_code = '" + SqlValue(JBOX.supplier_code) + @"',
                       jbox_lot_nbr = '" + SqlValue(JBOX.lot_nbr) + @"',";
            }
            PartMode HUILIU = GetLot("HUILIU", v_serial_new);
            if (HUILIU != null)
            {
                sql = sql + @"
                       huiliu_part_nbr = '" + SqlValue(HUILIU.part_nbr) + @"',
                       huiliu_supplier_code = '" + SqlValue(HUILIU.supplier_code) + @"',
                       huiliu_lot_nbr = '" + SqlValue(HUILIU.lot_nbr) + @"',";
            }
            PartMode HULIAN = GetLot("HULIAN", v_serial_new);
            if (HULIAN != null)
            {
                sql = sql + @"
                       hulian_part_nbr = '" + SqlValue(HULIAN.part_nbr) + @"',
                       hulian_supplier_code = '" + SqlValue(HULIAN.supplier_code) + @"',
                       hulian_lot_nbr = '" + SqlValue(HULIAN.lot_nbr) + @"',";
            }
            PartMode GLUE = GetLot("GLUE", v_serial_new);
            if (GLUE != null) {
                sql = sql + @"
                       glue_part_nbr='" + SqlValue(GLUE.part_nbr) + @"',
                       glue_supplier_code = '" + SqlValue(GLUE.supplier_code) + @"',
                       glue_lot_nbr = '" + SqlValue(GLUE.lot_nbr) + @"',";
            }
            // Solder rows are looked up with exactly this casing. For solder only the part number
            // and supplier are written, not a lot.
            PartMode SOLDER = GetLot("Solder", v_serial_new);
            if (SOLDER != null)
            {
                sql = sql + @"
                       solder_part_nbr = '" + SqlValue(SOLDER.part_nbr) + @"',
                       solder_supplier_code = '" + SqlValue(SOLDER.supplier_code) + @"',";
            }
            // TrimEnd removes the comma after the last fragment. For example, with only CELL and
            // GLASS found the clause ends at glass_lot_nbr = '…' and the where clause follows.
            sql = sql.TrimEnd(',');
            sql = sql + " where serial_nbr = '" + SqlValue(v_serial_new) + @"' ";

            //执行sql--执行
            if (CELL is null && BKSHEET is null && GLASS is null && EVA is null && FRAME is null && JBOX is null && HUILIU is null && HULIAN is null && GLUE is null && SOLDER is null)
            {
                // With no part found the SET clause would be empty, so no SQL runs and success is
                // returned.
                return "";
            }
            // No affected row, for instance when the serial has no assembly_basis row, returns an
            // error.
            int result = _assemblyStatusRepository.ExecuteSql(sql);
            if (result < 1)
                return Lang._("更新生码表材料信息出错");
            return "";

        }

        //获取序列号的信息首先判断生码表，再判断品号和料号的关系表，生码表优先
        private ReplaceMode GetModelData(string v_serial)
        {
            // The inner joins with wo_mfg and assembly_basis mean a module missing either row
            // yields null. The left-joined material tables only add the thickness and wire length
            // descriptions.
            string sql = $@"	SELECT  a.pack_seq v_pack_seq,
		                            a.pallet_nbr v_pallet_nbr,
		                            a.packrule_string v_packrule_string,
		                            a.product_code v_product,
		                            a.workorder v_wo,
		                            a.power_grade v_power,
		                            a.current_grade v_current,
		                            b.mod_color v_color,
		                            a.final_grade v_grade,
		                            b.sale_order v_so,
		                            c.glass_supplier_code v_glass_supplier,
		                            d.glass_thickness_desc v_glass_thickness,
		                            e.frame_thickness_desc v_frame_thickness,
		                            f.jbox_wirelength_desc v_jbox_wirelength
	                         FROM dbo.assembly_status a
	                         INNER JOIN dbo.wo_mfg b ON a.ex_workorder = b.workorder
	                         INNER JOIN dbo.assembly_basis c ON c.serial_nbr=a.serial_nbr
	                         LEFT JOIN dbo.config_mat_glass d ON d.part_nbr = c.glass_part_nbr
	                         LEFT JOIN dbo.config_mat_frame e ON e.part_nbr=c.frame_part_nbr
	                         LEFT JOIN dbo.config_mat_jbox f  ON f.part_nbr=c.jbox_part_nbr
	                         WHERE a.serial_nbr = '{SqlValue(v_serial)}'";
            var datastatuss = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            BaseService<ReplaceMode> baseUPServices = new BaseService<ReplaceMode>();
            var Results = baseUPServices.ConvertDynamicToDto(datastatuss).FirstOrDefault();
            return Results;
        }
        public List<pallets_module_replace> PalletsModuleReplace(string org_serial)
        {
            // Replacement records for the original serial come back newest first by create_date.
            var listpalletsmodulereplace = _palletsModuleReplaceRepository.GetReplacementsByOrigSerial(org_serial).OrderByDescending(S => S.create_date);
            if (listpalletsmodulereplace != null) { return listpalletsmodulereplace.ToList(); }

            return null;

        }
        public void ReplaceModuleInPallet(PackRuleGetRequest request)
        {

            // All statements are built before the transaction starts. The original module's
            // pallet_nbr is cleared to '', and the new module gets the request's pallet. The
            // replacement row stores the request's fields, with pack_seq taken from max_number and
            // both dates from getdate().
            var originalsql = "update assembly_status set pallet_nbr='' where serial_nbr='" + SqlValue(request.serial_original) + "'";
            var newsql = "update assembly_status set pallet_nbr='" + SqlValue(request.pallet_nbr) + "' where serial_nbr='" + SqlValue(request.serial_new) + "'";
            var insertReplace = "insert into pallets_module_replace(pallet_nbr,pack_seq,packrule_string,product_code,workorder,power_grade,current_grade,mod_color,final_grade,sale_order,glass_supplier_code,glass_thickness,frame_thickness,jbox_wirelength,org_serial,new_serial,create_user,create_date,edit_user,edit_date)" +
                "select  '" + SqlValue(request.pallet_nbr) + "','" + SqlValue(request.max_number) + "','" + SqlValue(request.rule_string) + "','" + SqlValue(request.product_code) + "','" + SqlValue(request.workorder)
                + "','" + SqlValue(request.power_grade) + "','" + SqlValue(request.current_grade) + "','" + SqlValue(request.mod_color) + "','" + SqlValue(request.final_grade) + "','" + SqlValue(request.sale_order)
                + "','" + SqlValue(request.glass_supplier_code) + "','" + SqlValue(request.glass_thickness) + "','" + SqlValue(request.frame_thickness) + "','" + SqlValue(request.jbox_wirelength) + "','" + SqlValue(request.serial_original) + "','" + SqlValue(request.serial_new)
                + "','" + SqlValue(request.create_user) + "',getdate(),'" + SqlValue(request.edit_user) + "',getdate()";
            // This is read before the update clears the original module's pallet_nbr, so
            // ori.v_pallet_nbr still holds the pallet used for the status check below. It is read
            // outside the transaction.
            ReplaceMode ori = GetModelData(request.serial_original);

            // The three writes and the optional WMS call share this transaction. Any exception
            // before Commit reaches the catch below.
            _unitOfWork.BeginTransaction();
            try
            {
                // serialOriginal holds the new module's row, queried by serial_new. The same row
                // is sent to WMS below.
                var serialOriginal = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == request.serial_new);
                if (serialOriginal is null) throw new Exception("The new module doesn't exist.");

                int resultoriginalsql = _assemblyStatusRepository.ExecuteSql(originalsql);
                int resultnewsql = _assemblyStatusRepository.ExecuteSql(newsql);
                int resultinsertreplace = _assemblyStatusRepository.ExecuteSql(insertReplace);
                // Each statement must affect exactly one row. Any other count throws, and the
                // catch rolls everything back.
                if (resultoriginalsql == 1 && resultnewsql == 1 && resultinsertreplace == 1)
                {
                    Apewer.Logger.Write("ReplaceModuleInPallet", $"修改原组件托盘信息:{resultoriginalsql},修改新组件托盘信息:{resultnewsql},插入替换记录:{resultinsertreplace}");
                }
                else
                {
                    throw new Exception(Lang._("托盘更新信息失败"));
                }



                var PackStatus = _packPalletsRepository.QuerySingle(x => x.pallet_nbr == ori.v_pallet_nbr).pallet_status;
                // WMS is informed only on the seg profile and only when the pallet status is above
                // 1. This matches CheckReplaceable, which lets such pallets through only on seg.
                if (PackStatus > 1 && Config.Profile == "seg")
                {

                    One.ApiClient apiClient = new One.ApiClient(Config.WmsApiUrl);
                    var package = new { profile = Config.Profile, palletNbr = ori.v_pallet_nbr, serialNbr = request.serial_original, newModule = serialOriginal };
                    // The post goes to WhOpen/ReplaceModuleInPallet at Config.WmsApiUrl. It
                    // carries the profile, the original module's pallet, the original serial and
                    // the new module's row.
                    One.ApiClient.Response result = apiClient.Post("WhOpen", "ReplaceModuleInPallet", package);

                    // Any status other than "ok" throws, so the database changes are rolled back.
                    if (result.Status != "ok")
                        throw new Exception("Update failed in WMS. [" + result.Message + "]");
                }
                // Commit runs only after all three writes and any WMS call succeeded.
                _unitOfWork.Commit();
            }
            catch
            {
                // The rollback runs and the same exception is rethrown, so callers see the
                // original error.
                _unitOfWork.RollBackTransaction();
                throw;
            }
        }
    }
}
