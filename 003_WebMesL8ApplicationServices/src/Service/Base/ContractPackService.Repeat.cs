/*
 * Checks a module serial before it goes onto a pallet, and gives the packing station its lookups.
 * CheckSerialInfo reads the serial with its workorder route, pallet and customer settings. It then
 * runs its checks in a fixed order and puts the first failure into CheckMode.ErrorMsg; an
 * untouched ErrorMsg means the serial may be packed. CheckSerialInfoRd is the repack variant. It
 * skips the customer, security-code and junction-box checks and does not require the next step to
 * be a packing step. The other methods list unfinished pallets, the nameplate, the mark label, and
 * the data read back after a repack.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core.Common;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaintenance;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// 合同托盘服务
    /// </summary>
    public class ContractPackService : IContractPackService
    {
        private readonly IConfigPackRuleRepository _configPackRuleRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly ICustomerRepository _icustomerRepository;
        private readonly IIvRepository _ivRepository;
        private readonly IWoPackConditionRepository _woPackConditionRepository;
        private readonly IConfigWoGradeBindingPowerGradeRepository _configWoGradeBPowerGradeRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly IPalletsModuleReplaceRepository _palletsModuleReplaceRepository;
        private readonly ICfgProductRepository _cfgProductRepository;
        private readonly ISeqctrlPalletOemRepository _seqctrlPalletOemRepository;
        private readonly IUnitOfWork _unitOfWork;
        private ILogger<ContractPackService> _logger;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IConfigTransferWORepository _configTransferWORepository;
        private readonly INormalGearRepository _normalGearRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;

        public ContractPackService(ILogger<ContractPackService> logger,
            IUnitOfWork unitOfWork,
            IConfigPackRuleRepository configPackRuleRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            ICfgProcessRepository cfgProcessRepository,
            IConfigWoGradeBindingPowerGradeRepository configWoGradeBPowerGradeRepository,
            IWorkOrderRepository workOrderRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository,
            IPalletsModuleReplaceRepository palletsModuleReplaceRepository,
            ICustomerRepository icustomerRepository,
            IIvRepository ivRepository,
            IWoPackConditionRepository woPackConditionRepository,
            IPackPalletsRepository packPalletsRepository,
            ICfgProductRepository cfgProductRepository,
            ISeqctrlPalletOemRepository seqctrlPalletOemRepository,
            IQcVisitRepository qcVisitRepository,
            IConfigTransferWORepository configTransferWORepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            INormalGearRepository normalGearRepository,
            IWoAttributeDataRepository woAttributeDataRepository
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
            _ivRepository = ivRepository;
            _woPackConditionRepository = woPackConditionRepository;
            _packPalletsRepository = packPalletsRepository;
            _cfgProductRepository = cfgProductRepository;
            _seqctrlPalletOemRepository = seqctrlPalletOemRepository;
            _qcVisitRepository = qcVisitRepository;
            _configTransferWORepository = configTransferWORepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _normalGearRepository = normalGearRepository;
            _woAttributeDataRepository = woAttributeDataRepository;
        }

        public List<pack_pallets> GetAllUnfinished(string wks_id)
        {
            // Returns the pallets at this station whose pallet_status is 0.
            return _packPalletsRepository.QueryList(s => s.wks_id == wks_id && s.pallet_status == 0);
        }


        /// <summary>
        /// 根据Sn获取铭牌
        /// </summary>
        /// <returns></returns>
        public GetNameplateModel GetNameplate(string v_serial)
        {
            // The inner join to wo_mfg returns no row when the workorder has no wo_mfg record.
            // Nameplate_Code falls back to ''.
            var sql = $@" select a.serial_nbr,a.power_grade,isnull(e.Nameplate_Code,'') as Nameplate_Code
                            from assembly_status a
                            inner join dbo.wo_mfg e on a.workorder=e.workorder
                            where a.serial_nbr='{EscapeSql(v_serial)}'";
            var result = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            // Returns null when the serial number is unknown or its workorder has no wo_mfg row.
            return new BaseService<GetNameplateModel>().ConvertDynamicToDto(result).FirstOrDefault();
        }

        /// <summary>
        /// 检查组件信息
        /// </summary>
        /// <returns></returns>
        public CheckMode<string> CheckSerialInfo(string v_serial, string v_wks)
        {
            var result = new CheckMode<string>();
            // Set before any check, so the result carries "Y" on both pass and failure.
            result.IsNeedUpdataSerialInfo = "Y";
            // The inner join to New_WorkOrder_info makes a serial whose workorder has no such row
            // look like one with no code generated. Customer code-length and junction-box flags
            // come through wo_mfg.customer.
            string strSql = $@"SELECT a.product_code v_product_code,
                                  a.process_idx v_current_process_idx,
	                         	  a.serial_status v_serial_status,
	                         	  a.pallet_nbr v_pallet_nbr,
	                         	  d.ProcessGroupId v_process_group_id,
	                         	  b.pallet_status v_pallet_status,
	                         	  b.wks_id v_pack_station,cust.codelength ,cust.codelength_control_flag,cust.jbox_control_flag
	                         FROM assembly_status a
	                         inner join New_WorkOrder_info d on d.workorder = a.workorder
	                         left join config_products f on f.product_code=d.product_code
	                         left join dbo.pack_pallets b on a.pallet_nbr = b.pallet_nbr
							 left join mes_main.dbo.wo_mfg mfg on mfg.workorder = d.workorder
							 left join mes_level4_iface.dbo.customers cust
							 on cust.cust_id = mfg.customer
                             where a.serial_nbr='{EscapeSql(v_serial)}'";

            var item1 = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
            var item = new BaseService<CheckserialInfo>().ConvertDynamicToDto(item1).FirstOrDefault();
            if (item == null)
            {
                result.ErrorMsg = Lang.KH2(130071, "序列号：【{0}】，未生码", v_serial);
                return result;
            }

            // Only under the one profile named here: the newest security code logged for the
            // serial is attached, or "" when none is logged.
            if (Config.Profile == "nortalia")
            {
                var securitySql = $@"select top 1 SecurityCode,serial_nbr from mes_main.dbo.wks_SerialSecurityCode_Log where serial_nbr = '{EscapeSql(v_serial)}' order by create_date desc";
                var securityData = _assemblyStatusRepository.Query<CheckserialInfo>(securitySql, false).FirstOrDefault();
                if (!securityData.IsNull())
                {
                    item.SecurityCode = securityData.SecurityCode;
                }
                else
                {
                    item.SecurityCode = "";
                }
            }
            //检查接线盒图片状态
            if (item.jbox_control_flag == 1)
            {
                var jboxSql = $@"select top 1 el_grade as jbox_status from mes_level2_iface.dbo.el where serial_nbr = '{EscapeSql(v_serial)}' and process_code = 'JXH'";
                var jboxData = _assemblyStatusRepository.Query<CheckserialInfo>(jboxSql, false).FirstOrDefault();
                if (jboxData.IsNull())
                {
                    result.ErrorMsg = Lang.KH2(130229, "序列号【{0}】接线盒图片数据不存在", v_serial);
                    return result;
                }
            }

            // Status checks in order: the status must be present, then equal to G. Then the serial
            // must have no pallet number, and then its route must be known.
            if (string.IsNullOrEmpty(item.v_serial_status))
            {
                result.ErrorMsg = Lang.KH2(20943, "组件序列号【{0}】不存在或者未获取到条码状态，请检查!!!", v_serial);
                return result;
            }

            if (item.v_serial_status != "G")
            {
                result.ErrorMsg = Lang.KH2(131602, "组件序列号【{0}】当前状态为: 【{1}】, 不允许包装！", v_serial, item.v_serial_status);
                return result;
            }

            // Any non-empty pallet number rejects the serial, whatever the pallet's status.
            if (!string.IsNullOrEmpty(item.v_pallet_nbr))
            {
                result.ErrorMsg = Lang.KH2(132465, "组件序列号【{0}】已包装, 托盘号为:【{1}】", v_serial, item.v_pallet_nbr);
                return result;
            }

            if (string.IsNullOrEmpty(item.v_process_group_id))
            {
                result.ErrorMsg = Lang.KH2(131603, "组件序列号【{0}】没有找到工艺路线配置信息，请检查!!!", v_serial);
                return result;
            }

            if (Config.Profile == "nortalia")
            {
                //检查防伪码是否绑定
                var configPackRule = _configPackRuleRepository.GetList(v_wks).FirstOrDefault();
                if (configPackRule == null)
                {
                    result.ErrorMsg = Lang.KH2(130231, "机台【{0}】包装条件未获取到", v_wks);
                    return result;
                }
                //判断是否需要根据机台包装规则判断校验防伪码
                if (configPackRule.check_securityCode.Equals("Y"))
                {
                    //判断客户信息是否需要检查防伪码
                    if (item.codelength_control_flag == 1)
                    {
                        //为空或为null都提示  需绑定防伪码
                        if (item.SecurityCode.IsEmpty() || item.SecurityCode.IsNull())
                        {
                            result.ErrorMsg = Lang.KH2(41012, "条码【{0}】未绑定防伪码", v_serial);
                            return result;
                        }
                        //判断是否绑定防伪码长度
                        if (item.SecurityCode.Length != item.codelength)
                        {
                            result.ErrorMsg = Lang.KH2(41013, "条码【{0}】绑定防伪码【{1}】位数不等于设定位数【{2}】，请重新绑定", v_serial, item.SecurityCode, item.codelength.ToString());
                            return result;
                        }
                    }
                }


            }


            // Finds the next route step, the one at v_current_process_idx + 1 in the serial's
            // process group. For example, index 7 looks up the step at index 8. The index is
            // placed in the SQL unquoted, as a number.
            var sql1 = $@"SELECT  d.process_code v_next_wks_type,  e.descriptions v_next_wks_type_desc
	                               FROM config_process d
	                               inner join df_processes e on d.process_code=e.process_code
	                               where d.process_group_id = '{EscapeSql(item.v_process_group_id)}' and {item.v_current_process_idx} + 1 = d.process_idx";
            var item2 = _cfgProcessRepository.GetDataBySql(sql1);
            var item3 = new BaseService<TypeInfo>().ConvertDynamicToDto(item2).FirstOrDefault();

            // No next step means the serial has gone past the end of its route.
            if (item3 == null || string.IsNullOrEmpty(item3.v_next_wks_type))
            {
                result.ErrorMsg = Lang.KH2(20899, "组件序列号【{0}】超出流程配置，请检查!!!", v_serial);
                return result;
            }

            // The next step's description must contain "包装" or "Pack". Contains is case-sensitive,
            // so "Packing" passes and "packing" does not.
            if (item3.v_next_wks_type_desc.Contains("包装") == false && item3.v_next_wks_type_desc.Contains("Pack") == false)
            {
                result.ErrorMsg = Lang.KH2(131605, "组件序列号【{0}】当前站点为: 【{1}】, 请检查!!!", v_serial, item3.v_next_wks_type_desc);
                return result;
            }

            // Passing result: ErrorMsg was never set.
            return result;
        }

        public List<object> GetMarkeLabelByWorkOrder(string serialNbr)
        {
            // The inner join to WoAttributeOption keeps only workorders that carry the
            // marklabel_id attribute. "d.marklabel_id is not null" also drops attribute values
            // with no matching config_marklabels row.
            var sql = $@"select a.serial_nbr,a.workorder,d.marklabel_id from 
                           mes_main.dbo.assembly_status a
                           left join mes_main.dbo.WoAttributeData b
                           on a.workorder = b.WorkOrder
                           inner join mes_main.dbo.WoAttributeOption c
                           on c.Id = b.AttributeId and c.Code = 'marklabel_id'
                           left join mes_main.dbo.config_marklabels d
                           on d.marklabel_id = b.Code
                           where a.serial_nbr='{EscapeSql(serialNbr)}' and d.marklabel_id is not null";
            return _workOrderRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 重包装检查组件信息
        /// </summary>
        /// <returns></returns>
        public CheckMode<string> CheckSerialInfoRd(string v_serial, string v_wks)
        {
            // Repack check: the same serial query without the customer columns, and the same order
            // of checks up to the route lookup.
            var result = new CheckMode<string>();
            result.IsNeedUpdataSerialInfo = "Y";
            string strSql = $@"SELECT a.product_code v_product_code,
                                  a.process_idx v_current_process_idx,
	                         	  a.serial_status v_serial_status,
	                         	  a.pallet_nbr v_pallet_nbr,
	                         	  d.ProcessGroupId v_process_group_id,
	                         	  b.pallet_status v_pallet_status,
	                         	  b.wks_id v_pack_station
	                         FROM assembly_status a
	                         inner join New_WorkOrder_info d on d.workorder = a.workorder
	                         left join config_products f on f.product_code=d.product_code
	                         left join dbo.pack_pallets b on a.pallet_nbr = b.pallet_nbr
	                         where a.serial_nbr='{EscapeSql(v_serial)}'";

            var item1 = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
            var item = new BaseService<CheckserialInfo>().ConvertDynamicToDto(item1).FirstOrDefault();

            if (item == null)
            {
                // These messages are fixed Chinese text rather than Lang.KH2 lookups.
                result.ErrorMsg = "组件序列号[" + v_serial + "]未生码";
                return result;
            }

            if (string.IsNullOrEmpty(item.v_serial_status))
            {
                result.ErrorMsg = "组件序列号[" + v_serial + "]不存在或者未获取到条码状态，请检查!!!";
                return result;
            }

            if (item.v_serial_status != "G")
            {
                result.ErrorMsg = "组件[" + v_serial + "]当前状态为: '" + item.v_serial_status + "', 不允许包装！";
                return result;
            }

            if (!string.IsNullOrEmpty(item.v_pallet_nbr))
            {
                result.ErrorMsg = "此组件[" + v_serial + "]已包装，托盘号为：" + item.v_pallet_nbr;
                return result;
            }

            if (string.IsNullOrEmpty(item.v_process_group_id))
            {
                result.ErrorMsg = "组件[" + v_serial + "]没有找到工艺路线配置信息，请检查!!!";
                return result;
            }

            // Only requires that a next route step exists. Its description is not checked for
            // packing.
            var sql1 = $@"SELECT  d.process_code v_next_wks_type,  e.descriptions v_next_wks_type_desc
	                               FROM config_process d
	                               inner join df_processes e on d.process_code=e.process_code
	                               where d.process_group_id = '{EscapeSql(item.v_process_group_id)}' and {item.v_current_process_idx} + 1 = d.process_idx";
            var item2 = _cfgProcessRepository.GetDataBySql(sql1);
            var item3 = new BaseService<TypeInfo>().ConvertDynamicToDto(item2).FirstOrDefault();

            if (item3 == null || string.IsNullOrEmpty(item3.v_next_wks_type))
            {
                result.ErrorMsg = "组件号[" + v_serial + "]超出流程配置，请检查!!!";
                return result;
            }

            return result;
        }

        /// <summary>
        /// 组件数据重新打包后，返回组件组/跳档等字段数据
        /// </summary>
        /// <param name="v_serial"></param>
        /// <returns></returns>
        public List<object> GetStaticAfterUpdate(string v_serial)
        {
            // Returns all assembly_status columns plus the cell_color attribute of the serial's
            // CELL lot, with attr_value null when there is none. TOP 1 returns at most one row.
            string strSql1 = $@"SELECT top 1 a.*,attr.attr_value
FROM mes_main.dbo.assembly_status  a
left join mes_main.dbo.trace_workstation_visit b
on a.serial_nbr = b.serial_nbr
left join mes_main.dbo.config_workstation c on c.wks_id=b.wks_id and c.process_code = 'M10'
left join mes_main.dbo.trace_componnet_lot tr on tr.serial_nbr=a.serial_nbr and tr.part_type ='CELL'
left join mes_main.dbo.config_mat_cell_attr attr on tr.lot_nbr = attr.lot_nbr and attr_code = 'cell_color'  where a.serial_nbr='{EscapeSql(v_serial)}'";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(strSql1);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes for use inside '...' literals. Null stays null, and
            // interpolation then inserts empty text.
            return value?.Replace("'", "''");
        }
    }
}
