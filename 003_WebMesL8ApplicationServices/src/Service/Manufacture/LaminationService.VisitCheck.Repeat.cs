/*
 * Decides whether a module serial may pass a lamination station, and reads BOM data for a serial
 * or a material lot. WksVisitCheck runs a chain of SQL reads. It loads the serial's status and
 * route group, finds the previous, current and next steps on that route, and compares the next
 * step with the station's process code. It then applies the queue-time rule for the last step,
 * which can place the module on hold by writing defect, qc_visit and assembly_status rows. If the
 * stored route index has no next step, CompareRawCodeAndProcess and
 * UpdateAssemblyProcessIdxFromConfigProcess realign the index from the route and the check runs
 * again. Each query is built as interpolated SQL text, and its dynamic rows are mapped to DTOs
 * through BaseService<T>.ConvertDynamicToDto.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.BOMDtos;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Repositories.Manufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// Every database access in this part goes through the constructor-injected repositories as raw
    /// SQL text; the service holds no state of its own beyond these references.
    /// </summary>
    public class LaminationService:  ILaminationService
    {
        private readonly ILogger<LaminationService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used both to read and to update assembly_status, and also to run the BOM queries in
        /// GetWoBom and GetWoBomNew.
        /// </summary>
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly ITraceWorkstationLaminateAutoRepository _traceWorkstationLaminateAutoRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly ICfgBomMfgRepository _cfgBomMfgRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IDfInstanceAttributeRepository _dfInstanceAttributeRepository;
        private readonly IConfigWorkstationAttributeRepository _configWorkstationAttributeRepository;
        private readonly IWksComponentRepository _wksComponentRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly ITraceComponnetEqpparaRepository _traceComponnetEqpparaRepository;
        private readonly IDefectRepository _defectRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IProductSettingService _productSettingService;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly  IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly IWksComponentAutoRepository _wksComponentAutoRepository;
        private readonly IAutoSnVisitLogRepository _autoSnVisitLogRepository;
        private readonly IDfProcessRepository _dfProcessRepository;
        private readonly IPassingStationService _passingStationService;
        private readonly IELRepository _elRepository;

        /// <summary>
        /// The parameter order differs from the field order (elRepository comes before
        /// dfProcessRepository, for example), but each assignment is by name, so only the types
        /// matter to the container that builds this service.
        /// </summary>
        public LaminationService(ILogger<LaminationService> logger,
            IUnitOfWork unitOfWork,
            IAssemblyStatusRepository assemblyStatusRepository,
            ICfgProcessRepository cfgProcessRepository,
            ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            IPackMaterialLotRepository packMaterialLotRepository,
            ICfgBomMfgRepository cfgBomMfgRepository,
            IWorkOrderRepository workOrderRepository,
            IDfInstanceAttributeRepository dfInstanceAttributeRepository,
            IWksComponentRepository wksComponentRepository,
            IConfigWorkstationAttributeRepository configWorkstationAttributeRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository,
            IDefectRepository defectRepository,
            IQcVisitRepository qcVisitRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository,
            IProductSettingService productSettingService,
            IConfigWorkStationRepository configWorkStationRepository,
            IWorkOrderInfoRepository workOrderInfoRepository,
            IWksComponentAutoRepository wksComponentAutoRepository,
            IAutoSnVisitLogRepository autoSnVisitLogRepository,
            IELRepository elRepository,
            IDfProcessRepository dfProcessRepository,
            IPassingStationService passingStationService)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _assemblyStatusRepository = assemblyStatusRepository;
            _cfgProcessRepository = cfgProcessRepository;
            _traceWorkstationLaminateAutoRepository = traceWorkstationLaminateAutoRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _packMaterialLotRepository = packMaterialLotRepository;
            _cfgBomMfgRepository = cfgBomMfgRepository;
            _workOrderRepository = workOrderRepository;
            _dfInstanceAttributeRepository = dfInstanceAttributeRepository;
            _wksComponentRepository = wksComponentRepository;
            _configWorkstationAttributeRepository = configWorkstationAttributeRepository;
            _traceComponnetLotRepository = traceComponnetLotRepository;
            _defectRepository = defectRepository;
            _qcVisitRepository = qcVisitRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _traceComponnetEqpparaRepository = traceComponnetEqpparaRepository;
            _productSettingService = productSettingService;
            _configWorkStationRepository = configWorkStationRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
            _wksComponentAutoRepository = wksComponentAutoRepository;
            _autoSnVisitLogRepository = autoSnVisitLogRepository;
            _elRepository = elRepository;
            _dfProcessRepository = dfProcessRepository;
            _passingStationService = passingStationService;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a '...' SQL literal, for example
        /// O'Neil becomes O''Neil; a null value stays null and interpolates as an empty string.
        /// Only string values go through here, while numeric values such as the process index are
        /// inserted into the SQL directly.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 叠层站点过站检查
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public CheckResponse WksVisitCheck(string serialNo, string wksId)
        {
            // Each failure path sets VErrorMsg and returns at once. A run that reaches the end
            // returns without VErrorMsg being set.
            var result = new CheckResponse();

            // The left joins keep the serial's row even when its work order has no
            // New_WorkOrder_info or customer row, so the missing route group is caught by the
            // check on v_process_group_id rather than by the null-row check.
            var sql = $@"SELECT  a.workorder v_wo,
                                a.product_code v_product_code,
                                a.process_idx v_current_process_idx,
		                        a.serial_status v_serial_status,
		                        a.pallet_nbr v_pallet_nbr,
		                        d.ProcessGroupId v_process_group_id,
		                        e.freezing_time v_freezing_time,
		                        d.area_code v_area_code
	                    FROM assembly_status a
	                    left join New_WorkOrder_info d on d.workorder = a.workorder
	                    left join config_products f on f.product_code=d.product_code
	                    left join mes_level4_iface.dbo.customers e on d.customer=e.cust_id
	                    where a.serial_nbr='{EscapeSql(serialNo)}'";
            var qRet0 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            // Only the first row is used; extra rows produced by the joins are ignored.
            var mod = new BaseService<CkeckDateMode>().ConvertDynamicToDto(qRet0).FirstOrDefault();
            // No row means the serial is not in assembly_status at all.
            if (mod == null)
            {
                result.VErrorMsg = Lang.KH2(20896, "未找到组件【{0}】数据，请检查!!!", serialNo);
                return result;
            }
            if (String.IsNullOrEmpty(mod.v_serial_status))
            {
                result.VErrorMsg = Lang.KH2(20897, "组件序列号组件【{0}】不存在，请检查!!!", serialNo);
                return result;
            }
            // Status G always passes, and status H passes only when Config.ControlPassH is true.
            // Trace: for H with ControlPassH false, (H != H || !false) is true, so the condition
            // holds and the serial is rejected. For G, the first test is false and the serial goes
            // on.
            if (mod.v_serial_status != "G" && (mod.v_serial_status != "H" || !Config.ControlPassH))
            {
                result.VErrorMsg = Lang.KH2(130147, "组件当前状态为：【{0}】，不允许过站！", mod.v_serial_status);
                return result;
            }

            // The route query below filters config_process by this group id, so it cannot be built
            // without one.
            if(String.IsNullOrEmpty(mod.v_process_group_id))
            {
                result.VErrorMsg = Lang.KH2(20898, "没有找到组件【{0}】工艺路线配置信息，请检查!!!", serialNo);
                return result;
            }

            // The work order is stored before the route checks, so later rejections still carry it
            // back to the caller.
            result.VWo = mod.v_wo;
            //工艺是否流转正常
            var sql1 = $@"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
                                         f.descriptions now_process_desc,
		                                 h.process_code v_last_wks_type,
                                         i.process_code front_process
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='{EscapeSql(wksId)}'
	                            left join config_process h on h.process_group_id = '{EscapeSql(mod.v_process_group_id)}' and  {mod.v_current_process_idx} = h.process_idx
	                            left join df_processes f on h.process_code=f.process_code
                                left join config_process i on i.process_group_id = '{EscapeSql(mod.v_process_group_id)}' and  {mod.v_current_process_idx}-1 = i.process_idx
	                            where d.process_group_id = '{EscapeSql(mod.v_process_group_id)}' and {mod.v_current_process_idx} + 1 = d.process_idx";
            // In this route query, d is the step at current index + 1 (next), h the step at the
            // current index (last done), and i the step at index - 1. g is the config_workstation
            // row for wksId, whose process code becomes v_visited_wks_type. For current index 3,
            // the query reads next 4, last 3 and front 2. The where clause on d removes the row
            // entirely when no step 4 exists.
            var sRet1 = _cfgProcessRepository.GetDataBySql(sql1);
            var mod1 = new BaseService<ConfigMode>().ConvertDynamicToDto(sRet1).FirstOrDefault();
            // No next step means the stored index is at or past the end of the route, or it no
            // longer matches the route.
            if (mod1 == null || string.IsNullOrEmpty(mod1.v_next_wks_type))
            {
                // This returns true only when the serial's stored process_code sits on the route
                // at a different index from the stored process_idx; processIndex then holds that
                // route index.
                if (CompareRawCodeAndProcess(serialNo, out int processIndex))
                {
                    if (UpdateAssemblyProcessIdxFromConfigProcess(serialNo, wksId, processIndex))
                    {
                        // Reruns the whole check with the corrected index. After the update the
                        // stored and route indexes match, so a second miss falls to the else
                        // branch instead of recursing again, provided the process code appears
                        // once on the route.
                        return WksVisitCheck(serialNo, wksId);
                    }
                    else
                    {
                        result.VErrorMsg = Lang.KH2(20899, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo);
                        return result;
                    }
                }
                else
                {
                    result.VErrorMsg = Lang.KH2(20899, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo);
                    return result;
                }
            }
            // Only next steps M15, M10 or P01 are accepted here. The message names where the
            // serial should be, using the next step's description.
            if (mod1.v_next_wks_type != "M15" && mod1.v_next_wks_type != "M10"&& mod1.v_next_wks_type != "P01")
            {
                result.VErrorMsg = Lang.KH2(20900, "组件序列号【{0}】已不在叠层站点,应当在【{1}】，请检查!!!", serialNo, mod1.v_next_wks_type_desc);
                return result;
            }

            // Under the telnorio profile, the station's process code must always equal the next
            // step. Under other profiles this is enforced only when WeldAutoConsume is off, and
            // only that branch sets nextProcess, so with WeldAutoConsume on nextProcess stays
            // unset.
            if(Config.Profile == "telnorio")
            {
                if (mod1.v_next_wks_type != mod1.v_visited_wks_type)
                {
                    result.VErrorMsg = Lang.KH2(131062, "此组件未过当前站点，组件【{0}】应当在【{1}】", serialNo, mod1.v_next_wks_type_desc);
                    return result;
                }
            }
            else
            {
                if (!Config.WeldAutoConsume)
                {
                    if (mod1.v_next_wks_type != mod1.v_visited_wks_type)
                    {
                        result.VErrorMsg = Lang.KH2(131062, "此组件未过当前站点，组件【{0}】应当在【{1}】", serialNo, mod1.v_next_wks_type_desc);
                        return result;
                    }
                    result.nextProcess = mod1.v_next_wks_type;
                }
            }


            // Reads the queue-time rule for the last completed step. ISNULL prefers the active
            // work-order rule over the active area/station-type rule column by column, so the two
            // can mix. Example: a work-order rule has constraint_time 30 and a null time_last, and
            // the area rule has time_last 120; the result is 30 and 120.
            var sql2 = $@"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time,ISNULL(a.time_last,b.time_last) v_time_last
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='{EscapeSql(mod.v_wo)}' and a.wks_type='{EscapeSql(mod1.v_last_wks_type)}' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='{EscapeSql(mod.v_area_code)}' and b.wks_type='{EscapeSql(mod1.v_last_wks_type)}' and b.active_flag='Y'
	                                where c.serial_nbr='{EscapeSql(serialNo)}'";
            var sRet2 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql2);
            var mod2 = new BaseService<ConstraintMode>().ConvertDynamicToDto(sRet2).FirstOrDefault();

            // The queue-time checks apply only when both a constraint time and a constraint type
            // resolved; otherwise the serial passes from here.
            if (mod2 != null && mod2.v_constraint_time != null && mod2.v_constraint_type != null)
            {
                // This gives the minutes since the newest visit (highest aiid) to any station
                // whose process code is the last step. DATEDIFF(minute, …) counts minute
                // boundaries crossed, so 10:00:59 to 10:01:00 already counts as 1.
                var sql3 = $@"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='{EscapeSql(mod1.v_last_wks_type)}'
			                            WHERE a.serial_nbr='{EscapeSql(serialNo)}'  ORDER by aiid DESC";
                var qRet2 = _traceWorkstationVisitRepository.GetDataBySql(sql3);
                var mod3 = new BaseService<TimeMode>().ConvertDynamicToDto(qRet2).FirstOrDefault();
                // A rule exists but the serial has no recorded visit at the last step, so the
                // elapsed time cannot be measured and the pass is refused.
                if (mod3 == null)
                {
                    result.VErrorMsg = Lang.KH2(130985, "组件【{0}】过站失败，未检测到【{1}】过站时间", serialNo, mod1.v_last_wks_type);
                    return result;
                }
                // Minimum wait: a constraint_time of 0 or less disables it. Example: with a
                // constraint of 30 and a span of 12 the serial is rejected, while a span of 30
                // passes.
                if (mod2.v_constraint_time != null && mod2.v_constraint_time > 0 && mod3.v_time_span < mod2.v_constraint_time)
                {
                    result.VErrorMsg = Lang.KH2(132210, "组件【{0}】QTime时间不足，当前是【{1}】分钟!!!", serialNo, mod3.v_time_span.ToString());
                    return result;
                }
                // Maximum wait: a time_last of 0 or less disables it. Example: with a time_last of
                // 120 and a span of 150 the serial is put on hold below.
                if (mod2.v_time_last != null && mod2.v_time_last > 0 && mod3.v_time_span > mod2.v_time_last)
                {
                    // The same id goes into both the defects row and the qc_visit row, linking the
                    // two records of this hold.
                    string uniqueId = Guid.NewGuid().ToString();
                    #region 扣留
                    // Records the hold as a defect at this station, dated with local time in
                    // yyyy-MM-dd HH:mm:ss format.
                    var sql_defects = $@"INSERT INTO [dbo].[defects]( [serial_nbr], [wks_id], [create_date], [remark], [defect_position], [according_std], [operator], [process_code], [process_code_desc], [defect_cell_qty], [Mark], [UniqueId],defect_type_id) VALUES 
                                       ( '{EscapeSql(serialNo)}', '{EscapeSql(wksId)}', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', '超时扣留', NULL, NULL, '', '', '超时扣留', 0, NULL, '{uniqueId}',0);";
                    var iRet_defects = _defectRepository.ExecuteSql(sql_defects);

                    // Logs a qc_visit of type H against the serial's work order, with status H and
                    // the same timestamp format.
                    var sql_qc_visit = $@"INSERT INTO [dbo].[qc_visit]( [serial_nbr], [schedule_nbr], [serial_status], [create_date], [visit_type], [operator], [wks_id], [MendingOperator], [exterior_grade], [Mark], [ReworkPorcessCode], [el_grade], [UniqueId]) VALUES 
                                        ( '{EscapeSql(serialNo)}',  '{EscapeSql(mod.v_wo)}', 'H',  '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', 'H',null, '{EscapeSql(wksId)}', NULL, NULL, '超时扣留', NULL, NULL, '{uniqueId}');";
                    var iRet_qc_visit = _qcVisitRepository.ExecuteSql(sql_qc_visit);

                    // Sets the serial to H, which the status check above accepts again only when
                    // ControlPassH is on.
                    var sql_assembly_status = $@"UPDATE [dbo].[assembly_status] SET serial_status='H',last_update='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'  where serial_nbr='{EscapeSql(serialNo)}'";
                    var iRet_assembly_status = _assemblyStatusRepository.ExecuteSql(sql_assembly_status);
                    #endregion
                    // The three writes run as separate calls in the order shown, and their
                    // affected counts are checked only after all three have run. Any count below 1
                    // picks the hold-failed message; otherwise the held message is used. Both
                    // cases refuse the pass.
                    if (iRet_defects < 1 || iRet_qc_visit < 1 || iRet_assembly_status < 1)
                    {
                        result.VErrorMsg = Lang.KH2(132193, "条码组件【{0}】扣留失败,QTime超过最长过站时间，当前是 【{1}】分钟!!!", serialNo, mod3.v_time_span.ToString());
                    }
                    else
                    {
                        result.VErrorMsg = Lang.KH2(132211, "组件【{0}】QTime超过最长过站时间，当前是【{1}】分钟!!!", serialNo, mod3.v_time_span.ToString());
                    }

                    return result;    //超过最长过站时间，拒绝过站
                }
            }

            // All checks passed. VWo is set, and nextProcess is set only when WeldAutoConsume was
            // off outside the telnorio profile.
            return result;
        }

        /// <summary>
        /// Joins the serial to its work order's route and keeps the route rows whose process_code
        /// equals the serial's stored process_code. Example: the stored process_idx is 5 and that
        /// process code sits at route index 3, so the method returns true with idx 3. Both indexes
        /// must be above 0, and equal indexes return false.
        /// </summary>
        public bool CompareRawCodeAndProcess(string code, out int idx)
        {
            bool result = false;
            // The out value must be assigned on every path. On a false result it is 1, which
            // WksVisitCheck does not read.
            idx = 1;
            var sql = $@"SELECT a.serial_nbr RawCode,a.workorder WorkOrder,
 a.process_code AProcessCode,a.process_idx AProcessIdx,
 nwi.ProcessGroupId ProcessGroupId,cp.process_code PProcessCode,
 cp.process_idx PProcessIdx FROM assembly_status a 
LEFT JOIN New_WorkOrder_info nwi on a.workorder = nwi.workorder 
LEFT JOIN config_process cp on cp.process_group_id = nwi.ProcessGroupId 
WHERE a.serial_nbr = '{EscapeSql(code)}' and a.process_code = cp.process_code";
            var qRet = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            // When the process code appears at several route indexes, only the first row returned
            // is compared.
            var mod = new BaseService<SerialProcessDto>().ConvertDynamicToDto(qRet).FirstOrDefault();
            if (mod != null && mod.AProcessIdx > 0 && mod.PProcessIdx > 0 && mod.AProcessIdx != mod.PProcessIdx)
            {
                result = true;
                idx = mod.PProcessIdx;
            }

            return result;
        }

        public bool UpdateAssemblyProcessIdxFromConfigProcess(string serial, string wks, int idx)
        {
            // Writes idx into process_idx for the serial; idx is an int and is placed into the
            // text without quoting.
            var sql = string.Format(@"UPDATE[dbo].[assembly_status] SET process_idx = {0} WHERE serial_nbr = '{1}'", idx, EscapeSql(serial));
            // True when at least one row was updated. A serial missing from assembly_status gives
            // 0 rows and therefore false.
            return _assemblyStatusRepository.ExecuteSql(sql) >= 1;
        }

        /// <summary>
        /// 获取组件lot号，主料等信息
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="ProcessCode"></param>
        /// <returns></returns>
        public List<dynamic> GetWoBom(string SerialNo, string ProcessCode)
        {
            // Returns the BOM lines for the serial's work order at the given process code, joined
            // to the part master. LH is a comma-joined list of that work order's lot numbers for
            // the part, taken only from lots whose remaining quantity still covers
            // serial_requirement. FOR XML PATH builds ',L1,L2', and STUFF removes the first
            // character to give 'L1,L2'. PartialVolume, balance, lot_qty and llfx are constant
            // null or 0.00 columns. The GROUP BY merges rows duplicated by the joins.
            var sql = $@"SELECT b.workorder,c.bom_part_nbr,d.descriptions part_desc,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc
                                  ,isnull(c.real_nbr,0) real_nbr,isnull(c.orig_batch_nbr,'') orig_batch_nbr,isnull(f.LH,'') LH
                                  ,null as PartialVolume,null as balance,null as lot_qty,0.00 as llfx
                                  FROM assembly_status e
                                  inner join wo_mfg b
                                  on e.workorder=b.workorder
                                  inner join mes_main.dbo.config_bom_mfg c
                                  on c.workorder=b.workorder
                                  and c.product_code=b.product_code
                                  inner join mes_level4_iface.dbo.master_part d
                                  on d.bom_part_nbr=c.bom_part_nbr
                                  left join (select td.workorder,td.part_nbr, 
	                              			LH = 
	                              			stuff((select ',' + t.lot_nbr
	                              			from (
	                              				SELECT b.workorder,b.part_nbr,b.lot_nbr
	                              				from  mes_main.dbo.pack_material_lot b
                                                  where b.lot_qty_remaining>=b.serial_requirement) t where (t.part_nbr= td.part_nbr and t.workorder = td.workorder)  for xml path('')) , 1 , 1 , '') 
	                              			FROM  (
	                              				SELECT b.workorder,b.part_nbr,b.lot_nbr
	                              				from  mes_main.dbo.pack_material_lot b
                                                  where b.lot_qty_remaining>=b.serial_requirement) td
	                              				--where td.workorder = '1301-191022001'
	                              			group by td.workorder,td.part_nbr) f
                                  on f.workorder = e.workorder and f.part_nbr = c.bom_part_nbr
                                  where e.serial_nbr='{EscapeSql(SerialNo)}' and c.process_code='{EscapeSql(ProcessCode)}'
                                  group by b.workorder,c.bom_part_nbr,d.descriptions,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc,c.real_nbr,c.orig_batch_nbr
                                  ,f.LH";
            // The rows go back as dynamic objects whose property names are the column aliases
            // above, with no DTO mapping.
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        /// <summary>
        /// 获取工单用料BOM信息
        /// </summary>
        /// <param name="lot_nbr"></param>
        /// <returns></returns>
        public List<dynamic> GetWoBomNew(string lot_nbr)
        {
            // The work order is found by a subquery on pack_material_lot for the lot number. When
            // no lot matches, the comparison is with NULL and no rows return; more than one match
            // makes SQL Server raise an error. The left joins still give one row of null BOM
            // columns for a work order with no config_bom_mfg lines.
            var sql = @"SELECT c.*, b.descriptions FROM  mes_main.dbo.wo_mfg a
                   left join mes_main.dbo.config_bom_mfg c
                   on a.workorder = c.workorder and a.product_code = c.product_code
                   LEFT JOIN mes_level4_iface.dbo.master_part b ON c.bom_part_nbr = b.bom_part_nbr  WHERE a.workorder = " +
                      $@"(select workorder from  mes_main.dbo.pack_material_lot  a where a.lot_nbr ='{EscapeSql(lot_nbr)}')";

            // Returns every config_bom_mfg column plus the part description, unmapped, as dynamic
            // rows.
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }
    }
}
