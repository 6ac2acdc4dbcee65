/*
 * Checks whether a module serial may be packed at a workstation, and reads nameplate, mark-label
 * and post-update status data for a serial. Most methods build SQL text with each string value
 * passed through EscapeSqlLiteral, run it through an injected repository, map the dynamic rows to
 * view models and keep the first. CheckSerialInfo runs a chain of early-return checks and sets
 * ErrorMsg on the returned CheckMode at the first failure, so a result without ErrorMsg means
 * every check passed. CheckSerialInfoRd runs a shorter chain with fixed-text messages and no
 * customer, security-code, junction-box or pack-step checks. The repositories and unit of work
 * arrive through the constructor and are held in fields for the class's methods.
 */
namespace WebMes_L8.Application.Services.Service.Base
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using WebMes_L8.Domain.ViewModel;
    using WebMes_L8.Domain.Enum;
    using WebMes_L8.Infrastructure.Entity.L8;
    using WebMes_L8.Infrastructure.Interfaces.IMaterial;
    using WebMes_L8.Infrastructure.Interfaces.IPack;
    using WebMes_L8.Infrastructure.Interfaces.IPreparation;
    using WebMes_L8.Infrastructure.Interfaces.IProduce;
    using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
    using WebMes_L8.Infrastructure.unitOfWork;
    using WebMes_L8.Infrastructure.Interfaces.ISystem;
    using Microsoft.Extensions.Logging;

    public partial class ContractPackService : WebMes_L8.Application.Services.IService.IEL.IContractPackService
    {
        /// <summary>
        /// Repository dependencies supplied by the constructor; the lookups below read assembly
        /// status, process, pallet and pack-rule data through them.
        /// </summary>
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
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IConfigTransferWORepository _configTransferWORepository;
        private readonly INormalGearRepository _normalGearRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private ILogger<ContractPackService> _logger;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;

        /// <summary>
        /// Stores each injected dependency as given, with no checks and no other setup, so every
        /// field holds exactly what dependency injection passed in.
        /// </summary>
        public ContractPackService(ILogger<ContractPackService> logger, IUnitOfWork unitOfWork,
            IConfigPackRuleRepository configPackRuleRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            ICfgProcessRepository cfgProcessRepository, IConfigWoGradeBindingPowerGradeRepository configWoGradeBPowerGradeRepository,
            IWorkOrderRepository workOrderRepository, ITraceComponnetLotRepository traceComponnetLotRepository,
            IPalletsModuleReplaceRepository palletsModuleReplaceRepository,
            ICustomerRepository icustomerRepository, IIvRepository ivRepository,
            IWoPackConditionRepository woPackConditionRepository, IPackPalletsRepository packPalletsRepository,
            ICfgProductRepository cfgProductRepository, ISeqctrlPalletOemRepository seqctrlPalletOemRepository,
            IQcVisitRepository qcVisitRepository, IConfigTransferWORepository configTransferWORepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IDfShiftTypeRepository dfShiftTypeRepository,
            INormalGearRepository normalGearRepository,IWoAttributeDataRepository woAttributeDataRepository)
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

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal, for example
        /// O'Neil becomes O''Neil. A null input returns null through the null-conditional call, and
        /// C# interpolation writes null as nothing, so the query compares against ''.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Returns the pallets at station wks_id whose pallet_status equals PalletStatusEnum.正在包装
        /// cast to byte. An unknown station returns an empty list.
        /// </summary>
        public List<pack_pallets> GetAllUnfinished(string wks_id)
        {
            return _packPalletsRepository.QueryList(s => s.wks_id == wks_id && s.pallet_status == (byte)PalletStatusEnum.正在包装);
        }
        public GetNameplateModel GetNameplate(string v_serial)
        {
            // The inner join to wo_mfg drops a serial whose work order has no wo_mfg row, so the
            // method returns null for it. isnull turns a missing Nameplate_Code into an empty
            // string.
            var strSql = $@" select a.serial_nbr,a.power_grade,isnull(e.Nameplate_Code,'') as Nameplate_Code
                            from assembly_status a
                            inner join dbo.wo_mfg e on a.workorder=e.workorder
                            where a.serial_nbr='{EscapeSqlLiteral(v_serial)}'";
            var assmblyStatusEntity = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
            return new BaseService<GetNameplateModel>().ConvertDynamicToDto(assmblyStatusEntity).FirstOrDefault();
        }
        /// <summary>
        /// Each failed check sets a localized ErrorMsg through Lang.KH2 and returns at once, so
        /// later checks only run after earlier ones pass. IsNeedUpdataSerialInfo starts as "Y".
        /// </summary>
        public CheckMode<string> CheckSerialInfo(string v_serial, string v_wks)
        {
            var checkmode = new CheckMode<string>();
            checkmode.IsNeedUpdataSerialInfo = "Y";

            // The inner join to New_WorkOrder_info means a serial without a work-order row returns
            // nothing. The left joins to pallets and customers add pallet state and the customer's
            // code-length and junction-box flags when those rows exist.
            var strSql = $@"SELECT a.product_code v_product_code,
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
                             where a.serial_nbr='{EscapeSqlLiteral(v_serial)}'";
            var assmblyStatusEntity = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
            var convertEntity = new BaseService<CheckserialInfo>().ConvertDynamicToDto(assmblyStatusEntity);
            // One row is expected per serial, and only the first mapped row is used.
            var entity = convertEntity.FirstOrDefault();
            var errorMessageText = string.Empty;
            // Null here covers both a serial that is not in assembly_status and one whose work
            // order is missing from New_WorkOrder_info.
            if (entity == null)
            {
                checkmode.ErrorMsg = Lang.KH2(130071L, "序列号：【{0}】，未生码", new string[] { v_serial });
                return checkmode;
            }
            // Under the "nortalia" profile, the newest security code logged for the serial
            // (ordered by create_date, descending) is copied onto the entity, and an empty string
            // is used when none is logged. The security-code length check further down depends on
            // this value.
            if (Config.Profile == "nortalia")
            {
                var strSqlSecurityCode = $@"select top 1 SecurityCode,serial_nbr from mes_main.dbo.wks_SerialSecurityCode_Log where serial_nbr = '{EscapeSqlLiteral(v_serial)}' order by create_date desc";
                var securityCodeEntity = _assemblyStatusRepository.Query<CheckserialInfo>(strSqlSecurityCode).FirstOrDefault();
                if (!securityCodeEntity.IsNull())
                {
                    entity.SecurityCode = securityCodeEntity.SecurityCode;
                }
                else
                {
                    entity.SecurityCode = "";
                }
            }
            //校验接线盒图档是否存在,若没有则提示
            if (entity.jbox_control_flag == 1)
            {
                // Any row for the serial with process_code 'JXH' counts as present, and the
                // el_grade value read into jbox_status is not checked.
                string strSqlIsContainsJbox = $@"select top 1 el_grade as jbox_status from mes_level2_iface.dbo.el where serial_nbr = '{EscapeSqlLiteral(v_serial)}' and process_code = 'JXH'";
                var EntityIsContainJbox = _assemblyStatusRepository.Query<CheckserialInfo>(strSqlIsContainsJbox).FirstOrDefault();
                if (EntityIsContainJbox.IsNull())
                {
                    checkmode.ErrorMsg = Lang.KH2(130229L, "序列号【{0}】接线盒图片数据不存在", new string[] { v_serial });
                    return checkmode;
                }
            }
            if (string.IsNullOrEmpty(entity.v_serial_status))
            {
                checkmode.ErrorMsg = Lang.KH2(20943L, "组件序列号【{0}】不存在或者未获取到条码状态，请检查!!!", new string[] { v_serial });
                return checkmode;
            }
            // Only status "G" may be packed. Any other non-empty status, for example "N", is
            // rejected and the message shows that status.
            if (entity.v_serial_status != "G")
            {
                checkmode.ErrorMsg = Lang.KH2(131602L, "组件序列号【{0}】当前状态为: 【{1}】, 不允许包装！", new string[] { v_serial, entity.v_serial_status });
                return checkmode;
            }
            // A serial already on a pallet is rejected here, whatever the pallet's station or
            // state.
            if (!string.IsNullOrEmpty(entity.v_pallet_nbr))
            {
                checkmode.ErrorMsg = Lang.KH2(132465L, "组件序列号【{0}】已包装, 托盘号为:【{1}】", new string[] { v_serial, entity.v_pallet_nbr });
                return checkmode;
            }

            if (!string.IsNullOrEmpty(entity.v_pallet_nbr))
            {
                if (entity.v_pack_station != v_wks)
                {
                    checkmode.ErrorMsg = Lang.KH2(20944L, "此组件【{0}】的包装站点为：【{1}】", new string[] { v_serial, entity.v_pack_station });
                    return checkmode;
                }
                if (entity.v_pallet_status != "0")
                {
                    checkmode.ErrorMsg = Lang.KH2(20945L, "此组件【{0}】属于已封箱托盘：【{1}】", new string[] { v_serial, entity.v_pallet_nbr });
                    return checkmode;
                }
                checkmode.IsNeedUpdataSerialInfo = "N";
            }
            // The process group must be present because the next-process query below filters on
            // it.
            if (string.IsNullOrEmpty(entity.v_process_group_id))
            {
                checkmode.ErrorMsg = Lang.KH2(131603L, "组件序列号【{0}】没有找到工艺路线配置信息，请检查!!!", new string[] { v_serial });
                return checkmode;
            }
            //获取包装条码规则
            if (Config.Profile == "nortalia")
            {
                //判定当前机台是否启用了防伪码并获取防伪码字符的长度;
                var wksPackRule = _configPackRuleRepository.GetList(v_wks).FirstOrDefault();
                if (wksPackRule ==null)
                {
                    checkmode.ErrorMsg = Lang.KH2(130231L, "机台【{0}】包装条件未获取到", new string[] { v_wks });
                    return checkmode;
                }
                if (wksPackRule.check_securityCode.Equals("Y"))
                {
                    //组件是否启用防伪检验
                    if (entity.codelength_control_flag == 1)
                    {
                        if (entity.SecurityCode.IsEmpty() || entity.SecurityCode.IsNull())
                        {
                            checkmode.ErrorMsg = Lang.KH2(41012L, "条码【{0}】未绑定防伪码", new string[] { v_serial });
                            return checkmode;
                        }
                        else
                        {
                            // The bound code must have exactly the customer's configured length.
                            // For example, with codelength 12 a 10-character code fails and the
                            // message shows both values.
                            if (entity.SecurityCode.Length != entity.codelength)
                            {
                                checkmode.ErrorMsg = Lang.KH2(41013L, "条码【{0}】绑定防伪码【{1}】位数不等于设定位数【{2}】，请重新绑定", new string[] { v_serial, entity.SecurityCode, entity.codelength.ToString() });
                                return checkmode;
                            }
                        }
                    }
                }
            }
            // The current process index is written into the SQL as a number, so an index of 3
            // gives "3 + 1 = d.process_idx" and selects the step at index 4 in the serial's
            // process group.
            var strGetNextWksType = $@"SELECT  
                        d.process_code v_next_wks_type,  e.descriptions v_next_wks_type_desc
                               FROM config_process d
		                               inner join df_processes e on d.process_code=e.process_code
		                               where d.process_group_id = '{EscapeSqlLiteral(entity.v_process_group_id)}' and {entity.v_current_process_idx} + 1 = d.process_idx";
            var list = _cfgProcessRepository.GetDataBySql(strGetNextWksType);
            var nextProcess = new BaseService<TypeInfo>().ConvertDynamicToDto(list).FirstOrDefault();
            // Having no next step, or a step without a process code, means the serial has gone
            // past the end of its route.
            if (nextProcess == null || string.IsNullOrEmpty(nextProcess.v_next_wks_type))
            {
                checkmode.ErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", new string[] { v_serial });
                return checkmode;
            }
            //判断当前的工序是否是包装
            if (!nextProcess.v_next_wks_type_desc.Contains("包装") && !nextProcess.v_next_wks_type_desc.Contains("Pack"))
            {
                checkmode.ErrorMsg = Lang.KH2(131605L, "组件序列号【{0}】当前站点为: 【{1}】, 请检查!!!", new string[] { v_serial, nextProcess.v_next_wks_type_desc });
                return checkmode;
            }
            return checkmode;
        }

        public List<object> GetMarkeLabelByWorkOrder(string serialNbr)
        {
            // The inner join to WoAttributeOption keeps only work-order attributes coded
            // 'marklabel_id'. The not-null filter drops attribute values that have no matching
            // config_marklabels row. A work order with several such attributes returns several
            // rows.
            var marklabelListSql = $@"select a.serial_nbr,a.workorder,d.marklabel_id from 
                           mes_main.dbo.assembly_status a
                           left join mes_main.dbo.WoAttributeData b
                           on a.workorder = b.WorkOrder
                           inner join mes_main.dbo.WoAttributeOption c
                           on c.Id = b.AttributeId and c.Code = 'marklabel_id'
                           left join mes_main.dbo.config_marklabels d
                           on d.marklabel_id = b.Code
                           where a.serial_nbr='{EscapeSqlLiteral(serialNbr)}' and d.marklabel_id is not null";
            return _workOrderRepository.GetBySQL(marklabelListSql);
        }

        /// <summary>
        /// Uses the same order as CheckSerialInfo up to the next-process lookup, but builds fixed
        /// Chinese messages by concatenation instead of using Lang.KH2. It does not check security
        /// codes or junction boxes, and it does not require the next step to be a packing step.
        /// </summary>
        public CheckMode<string> CheckSerialInfoRd(string v_serial, string v_wks)
        {
            var checkmode = new CheckMode<string>();
            checkmode.IsNeedUpdataSerialInfo = "Y";

            // The same assembly-status query as CheckSerialInfo but without the customer joins, so
            // the code-length and junction-box fields are not filled.
            var strSql = $@"SELECT a.product_code v_product_code,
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
	                         where a.serial_nbr='{EscapeSqlLiteral(v_serial)}'";
            var assmblyStatusEntity = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
            var convertEntity = new BaseService<CheckserialInfo>().ConvertDynamicToDto(assmblyStatusEntity);
            var entity = convertEntity.FirstOrDefault();
            var errorMessageText = string.Empty;
            if (entity ==null)
            {
                checkmode.ErrorMsg = "组件序列号[" + v_serial + "]未生码";
                return checkmode;
            }
            if (string.IsNullOrEmpty(entity.v_serial_status))
            {
                checkmode.ErrorMsg = "组件序列号[" + v_serial + "]不存在或者未获取到条码状态，请检查!!!";
                return checkmode;
            }
            // As in CheckSerialInfo, only status "G" passes.
            if (entity.v_serial_status != "G")
            {
                checkmode.ErrorMsg = "组件[" + v_serial + "]当前状态为: '" + entity.v_serial_status + "', 不允许包装！";
                return checkmode;
            }
            if (!string.IsNullOrEmpty(entity.v_pallet_nbr))
            {
                checkmode.ErrorMsg = "此组件[" + v_serial + "]已包装，托盘号为：" + entity.v_pallet_nbr;
                return checkmode;
            }

            if (!string.IsNullOrEmpty(entity.v_pallet_nbr))
            {
                if (entity.v_pack_station != v_wks)
                {
                    checkmode.ErrorMsg = "此组件[" + v_serial + "]的包装站点为：" + entity.v_pack_station;
                    return checkmode;
                }
                if (entity.v_pallet_status != "0")
                {
                    checkmode.ErrorMsg = "此组件[" + v_serial + "]属于已封箱托盘：" + entity.v_pallet_nbr;
                    return checkmode;
                }
                checkmode.IsNeedUpdataSerialInfo = "N";
            }
            if (string.IsNullOrEmpty(entity.v_process_group_id))
            {
                checkmode.ErrorMsg = "组件[" + v_serial + "]没有找到工艺路线配置信息，请检查!!!";
                return checkmode;
            }
            // Only checks that a step exists at index + 1 in the process group. Its description is
            // not examined.
            var strGetNextWksType = $@"SELECT  
                        d.process_code v_next_wks_type,  e.descriptions v_next_wks_type_desc
                               FROM config_process d
		                               inner join df_processes e on d.process_code=e.process_code
		                               where d.process_group_id = '{EscapeSqlLiteral(entity.v_process_group_id)}' and {entity.v_current_process_idx} + 1 = d.process_idx";
            var list = _cfgProcessRepository.GetDataBySql(strGetNextWksType);
            var nextProcess = new BaseService<TypeInfo>().ConvertDynamicToDto(list).FirstOrDefault();
            if (nextProcess == null || string.IsNullOrEmpty(nextProcess.v_next_wks_type))
            {
                checkmode.ErrorMsg = "组件号[" + v_serial + "]超出流程配置，请检查!!!";
                return checkmode;
            }

            return checkmode;
        }
        public List<object> GetStaticAfterUpdate(string v_serial)
        {
            // Returns all assembly_status columns plus the cell_color attribute of the serial's
            // CELL component lot. The left joins to visits and lots can give several rows per
            // serial, and top 1 keeps just one. A serial without a CELL lot or a color attribute
            // still returns a row with attr_value null.
            var strSql = $@"SELECT top 1 a.*,attr.attr_value
FROM mes_main.dbo.assembly_status  a
left join mes_main.dbo.trace_workstation_visit b
on a.serial_nbr = b.serial_nbr
left join mes_main.dbo.config_workstation c on c.wks_id=b.wks_id and c.process_code = 'M10'
left join mes_main.dbo.trace_componnet_lot tr on tr.serial_nbr=a.serial_nbr and tr.part_type ='CELL'
left join mes_main.dbo.config_mat_cell_attr attr on tr.lot_nbr = attr.lot_nbr and attr_code = 'cell_color'  where a.serial_nbr='{EscapeSqlLiteral(v_serial)}'";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
        }
    }
}
