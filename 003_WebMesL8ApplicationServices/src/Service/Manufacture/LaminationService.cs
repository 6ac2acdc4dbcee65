/*
 * Serves the lamination station: WksVisitCheck walks a module serial through its route and
 * queue-time limits, the lot methods validate a scanned material lot against work order, MBOM and
 * station before binding it in wks_component or wks_component_auto, and LaminationVisit advances a
 * serial and writes trace rows in one transaction. Most queries are SQL text with string values
 * passed through EscapeSql, run by repositories, and mapped to DTOs by
 * BaseService<T>.ConvertDynamicToDto before the first row is read. FetchIcbData fetches a virtual
 * id over HTTP, and Log stores each automatic-visit outcome in AutoVisitM15 for GetLoggerInfo and
 * GetLastLoggerInfo to read back.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class LaminationService : ILaminationService
    {
        /// <summary>
        /// Injected collaborators. The class keeps no other state, so every method reads fresh data
        /// through these repositories, and each writing method opens and closes its own transaction
        /// on the shared unit of work.
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger<LaminationService> _logger;
        private readonly IUnitOfWork _unitOfWork;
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
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly IWksComponentAutoRepository _wksComponentAutoRepository;
        private readonly IAutoSnVisitLogRepository _autoSnVisitLogRepository;
        private readonly IDfProcessRepository _dfProcessRepository;
        private readonly IPassingStationService _passingStationService;
        private readonly IELRepository _elRepository;

        /// <summary>
        /// Constructor injection only. The parameter order differs from the field order
        /// (elRepository comes before dfProcessRepository, for example), so match by name rather
        /// than by position when adding a dependency.
        /// </summary>
        public LaminationService(Microsoft.Extensions.Logging.ILogger<LaminationService> logger
            , IUnitOfWork unitOfWork
            , IAssemblyStatusRepository assemblyStatusRepository
            , ICfgProcessRepository cfgProcessRepository
            , ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository
            , ITraceWorkstationVisitRepository traceWorkstationVisitRepository
            , IPackMaterialLotRepository packMaterialLotRepository
            , ICfgBomMfgRepository cfgBomMfgRepository
            , IWorkOrderRepository workOrderRepository
            , IDfInstanceAttributeRepository dfInstanceAttributeRepository
            , IWksComponentRepository wksComponentRepository
            , IConfigWorkstationAttributeRepository configWorkstationAttributeRepository
            , ITraceComponnetLotRepository traceComponnetLotRepository
            , IDefectRepository defectRepository
            , IQcVisitRepository qcVisitRepository
            , IDfShiftTypeRepository dfShiftTypeRepository
            , ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository
            , IProductSettingService productSettingService
            , IConfigWorkStationRepository configWorkStationRepository
            , IWorkOrderInfoRepository workOrderInfoRepository
            , IWksComponentAutoRepository wksComponentAutoRepository
            , IAutoSnVisitLogRepository autoSnVisitLogRepository
            , IELRepository elRepository
            , IDfProcessRepository dfProcessRepository
            , IPassingStationService passingStationService)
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
        /// 转义 SQL 字符串常量中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL string literal:
            // ab'c becomes ab''c. A null input yields null, which C# concatenation then turns into
            // nothing. Numeric values such as process_idx are put into the SQL text directly and
            // do not pass through here.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 组件过站前检查
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public CheckResponse WksVisitCheck(string serialNo, string wksId)
        {
            // On success the response goes back with VErrorMsg left untouched. Every failure path
            // fills VErrorMsg and returns at once, so callers must treat a non-empty message as a
            // refusal.
            var response = new CheckResponse();

            // Loads the serial's work order, product, current route index, status and pallet, plus
            // the route group and area from New_WorkOrder_info. Because the joins are left joins,
            // a serial with no work-order info still returns a row with an empty route group. That
            // case is caught further down.
            var sSql = @"SELECT  a.workorder v_wo,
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
	                    where a.serial_nbr='" + EscapeSql(serialNo) + @"'";

            // The v_ column aliases in the SQL are the names read back from the mapped
            // CkeckDateMode object below, so renaming an alias breaks the check that reads it.
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(sSql);

            // Only the first row is used. When assembly_status has no row for the serial, the list
            // is empty and checkData is null.
            var checkData = new BaseService<CkeckDateMode>().ConvertDynamicToDto(data).FirstOrDefault();

            if (null == checkData)
            {
                response.VErrorMsg = Lang.KH2(20896L, "未找到组件【{0}】数据，请检查!!!", serialNo);
                return response;
            }

            // A row can exist with an empty status because the query starts from assembly_status.
            // That case gets its own message, separate from the missing-row case.
            if (string.IsNullOrEmpty(checkData.v_serial_status))
            {
                response.VErrorMsg = Lang.KH2(20897L, "组件序列号组件【{0}】不存在，请检查!!!", serialNo);
                return response;
            }

            // Status G always passes. H passes only while Config.ControlPassH is on. Any other
            // status, or H with the switch off, stops the visit, and the message shows the status.
            if (!(checkData.v_serial_status == "G" || (checkData.v_serial_status == "H" && Config.ControlPassH)))
            {
                response.VErrorMsg = Lang.KH2(130147L, "组件当前状态为：【{0}】，不允许过站！", checkData.v_serial_status);
                return response;
            }

            // Without a route group the route query below would match nothing, so this stops early
            // with a configuration message.
            if (string.IsNullOrEmpty(checkData.v_process_group_id))
            {
                response.VErrorMsg = Lang.KH2(20898L, "没有找到组件【{0}】工艺路线配置信息，请检查!!!", serialNo);
                return response;
            }

            // The work order is set before the route and QTime checks, so it is returned even when
            // a later check fails.
            response.VWo = checkData.v_wo;

            #region  工艺路线检查过站

            // Reads the route around the serial's current index. Alias d is the next step (index +
            // 1), h the current step (index), i the previous step (index - 1), and g gives the
            // process code of the scanning workstation. With index 3 the query reads steps 4, 3
            // and 2. The index is inserted as a number, so it must be numeric text for the
            // statement to parse.
            var sqlText = @"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
                                         f.descriptions now_process_desc,
		                                 h.process_code v_last_wks_type,
                                         i.process_code front_process
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='" + EscapeSql(wksId) + @"'
	                            left join config_process h on h.process_group_id = '" + EscapeSql(checkData.v_process_group_id) + @"' and  " + checkData.v_current_process_idx + @" = h.process_idx
	                            left join df_processes f on h.process_code=f.process_code
                                left join config_process i on i.process_group_id = '" + EscapeSql(checkData.v_process_group_id) + @"' and  " + checkData.v_current_process_idx + @"-1 = i.process_idx
	                            where d.process_group_id = '" + EscapeSql(checkData.v_process_group_id) + @"' and " + checkData.v_current_process_idx + @" + 1 = d.process_idx";

            var processList = _cfgProcessRepository.GetDataBySql(sqlText);

            var processData = new BaseService<ConfigMode>().ConvertDynamicToDto(processList).FirstOrDefault();

            // No next step means the serial sits at or past the end of its route, or its stored
            // index no longer matches the route. CompareRawCodeAndProcess looks up the route
            // position of the serial's recorded process code. When that position differs, the
            // stored process_idx is rewritten to it and the whole check runs again; otherwise the
            // serial is reported as beyond the route.
            if (null == processData || string.IsNullOrEmpty(processData.v_next_wks_type))
            {
                if (CompareRawCodeAndProcess(serialNo, out int writeIdx))
                {
                    if (UpdateAssemblyProcessIdxFromConfigProcess(serialNo, wksId, writeIdx))
                    {
                        // The recursive call repeats every check with the corrected index.
                        // CompareRawCodeAndProcess returns true only while the stored index
                        // differs from the route index of the recorded process code. Where that
                        // code appears once in the route, the second pass therefore finds them
                        // equal and takes the plain error branch instead of calling itself again.
                        return WksVisitCheck(serialNo, wksId);//重新验证过站
                    }
                    response.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo);
                    return response;
                }
                else
                {
                    response.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo);
                    return response;
                }
            }

            // The next route step must be M15, M10 or P01, the three process codes this check
            // accepts. Any other next step means the serial belongs elsewhere, and the message
            // names the step it should be at.
            if (processData.v_next_wks_type != "M15" && processData.v_next_wks_type != "M10"&& processData.v_next_wks_type != "P01")
            {
                response.VErrorMsg = Lang.KH2(20900L, "组件序列号【{0}】已不在叠层站点,应当在【{1}】，请检查!!!", serialNo, processData.v_next_wks_type_desc);
                return response;
            }

            // Under this profile the scanning workstation's process code must equal the next route
            // step. In other profiles the same rule applies only while Config.WeldAutoConsume is
            // off, and only that branch fills nextProcess. With WeldAutoConsume on and another
            // profile, the workstation match is skipped and nextProcess stays unset.
            if (Config.Profile == "telnorio")
            {
                if (processData.v_next_wks_type != processData.v_visited_wks_type)
                {
                    response.VErrorMsg = Lang.KH2(131062L, "此组件未过当前站点，组件【{0}】应当在【{1}】", serialNo, processData.v_next_wks_type_desc);
                    return response;
                }
            }
            else if (!Config.WeldAutoConsume)
            {
                if (processData.v_next_wks_type != processData.v_visited_wks_type)
                {
                    response.VErrorMsg = Lang.KH2(131062L, "此组件未过当前站点，组件【{0}】应当在【{1}】", serialNo, processData.v_next_wks_type_desc);
                    return response;
                }
                else
                {
                    response.nextProcess = processData.v_next_wks_type;
                }
            }



            #endregion

            #region  QTime 检查

            // Looks up the queue-time rule for the current step (v_last_wks_type, taken from the h
            // join). Through ISNULL, an active rule for the work order wins column by column over
            // an active rule for the area. Selecting from assembly_status gives exactly one row
            // for the serial even when neither rule exists; every value is then null.
            sSql = @"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time,ISNULL(a.time_last,b.time_last) v_time_last
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='" + EscapeSql(checkData.v_wo) + @"' and a.wks_type='" + EscapeSql(processData.v_last_wks_type) + @"' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='" + EscapeSql(checkData.v_area_code) + @"' and b.wks_type='" + EscapeSql(processData.v_last_wks_type) + @"' and b.active_flag='Y'
	                                where c.serial_nbr='" + EscapeSql(serialNo) + @"'";

            var timeData = _assemblyStatusRepository.GetAssemblyStatusBySql(sSql);

            var constraintData = new BaseService<ConstraintMode>().ConvertDynamicToDto(timeData).FirstOrDefault();

            if (null != constraintData)
            {
                // The time check runs only when both a minimum time and a type are present. A rule
                // that sets only time_last is ignored here.
                if (constraintData.v_constraint_time.HasValue && constraintData.v_constraint_type != null)
                {
                    // Minutes since the most recent visit (highest aiid) of this serial at any
                    // workstation whose process code is the current step.
                    sSql = @"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='" + EscapeSql(processData.v_last_wks_type) + @"'
			                            WHERE a.serial_nbr='" + EscapeSql(serialNo) + @"'  ORDER by aiid DESC";

                    var timeSpanList = _traceWorkstationVisitRepository.GetDataBySql(sSql);

                    TimeMode timeSpanData = new BaseService<TimeMode>().ConvertDynamicToDto(timeSpanList).FirstOrDefault();

                    // A rule exists, but no visit at that step was found, so the elapsed time
                    // cannot be measured and the visit is refused.
                    if (timeSpanData == null)
                    {
                        response.VErrorMsg = Lang.KH2(130985L, "组件【{0}】过站失败，未检测到【{1}】过站时间", serialNo, processData.v_last_wks_type);
                        return response;
                    }

                    // Minimum wait. With constraint_time 30 and 20 minutes elapsed, the serial is
                    // refused until 30 minutes have passed. A constraint_time of 0 or less
                    // disables this branch.
                    if (constraintData.v_constraint_time > 0 && timeSpanData.v_time_span < constraintData.v_constraint_time)
                    {
                        response.VErrorMsg = Lang.KH2(132210L, "组件【{0}】QTime时间不足，当前是【{1}】分钟!!!", serialNo, timeSpanData.v_time_span.ToString());
                        return response;
                    }

                    // Maximum wait. With time_last 120 and 150 minutes elapsed, the serial is put
                    // on hold. The hold is three statements run one after another: a defect row, a
                    // qc_visit row with status H, and assembly_status set to H. All three carry
                    // the same GUID in UniqueId. No transaction is begun here.
                    if (constraintData.v_time_last > 0 && timeSpanData.v_time_span > constraintData.v_time_last)
                    {
                        var code = Guid.NewGuid().ToString();

                        string sSqlDefect = @"INSERT INTO [dbo].[defects]( [serial_nbr], [wks_id], [create_date], [remark], [defect_position], [according_std], [operator], [process_code], [process_code_desc], [defect_cell_qty], [Mark], [UniqueId],defect_type_id) VALUES 
                                       ( '" + EscapeSql(serialNo) + "', '" + EscapeSql(wksId) + "', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', '超时扣留', NULL, NULL, '', '', '超时扣留', 0, NULL, '" + code + "',0);";

                        int flagDefect = _defectRepository.ExecuteSql(sSqlDefect);

                        string sSqlQcVisit = @"INSERT INTO [dbo].[qc_visit]( [serial_nbr], [schedule_nbr], [serial_status], [create_date], [visit_type], [operator], [wks_id], [MendingOperator], [exterior_grade], [Mark], [ReworkPorcessCode], [el_grade], [UniqueId]) VALUES 
                                        ( '" + EscapeSql(serialNo) + "',  '" + EscapeSql(checkData.v_wo) + "', 'H',  '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', 'H',null, '" + EscapeSql(wksId) + "', NULL, NULL, '超时扣留', NULL, NULL, '" + code + "');";

                        int flagQcVisit = _qcVisitRepository.ExecuteSql(sSqlQcVisit);

                        string sSqlAss = @"UPDATE [dbo].[assembly_status] SET serial_status='H',last_update='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'  where serial_nbr='" + EscapeSql(serialNo) + "'";

                        int flagAss = _assemblyStatusRepository.ExecuteSql(sSqlAss);

                        // The row counts are compared only after all three statements have run.
                        // Either way the visit is refused: a failed write reports that the hold
                        // failed, and a full write reports the exceeded time. Later, a held serial
                        // gets past the status check only if ControlPassH lets H through.
                        if (flagDefect < 1 || flagQcVisit < 1 || flagAss < 1)
                        {
                            response.VErrorMsg = Lang.KH2(132193L, "条码组件【{0}】扣留失败,QTime超过最长过站时间，当前是 【{1}】分钟!!!", serialNo, timeSpanData.v_time_span.ToString());
                            return response;
                        }

                        response.VErrorMsg = Lang.KH2(132211L, "组件【{0}】QTime超过最长过站时间，当前是【{1}】分钟!!!", serialNo, timeSpanData.v_time_span.ToString());
                        return response;
                    }
                }
            }


            #endregion



            // Reaching this line means every route and time check passed.
            return response;
        }

        /// <summary>
        /// 比对工单工艺路线是否确保组件序列号发出组件站点后流转到新的站点 (比对之前需先检查是否有工单)
        /// </summary>
        /// <param name="code">组件序列号码</param>
        /// <param name="idx">下一站点序刊号</param>
        /// <returns></returns>
        public bool CompareRawCodeAndProcess(string code, out int idx)
        {
            // Finds where the serial's recorded process_code sits in its work order's route. The
            // join keeps only route rows whose process_code equals assembly_status.process_code,
            // and only the first is read. Example: a stored process_idx of 3 with the recorded
            // code at route index 5 gives true and idx 5. With no match, a non-positive index, or
            // agreeing indexes, the result is false and idx stays 1.
            var flag = false;
            idx = 1;
            #region sql
            var sql = $@"SELECT a.serial_nbr RawCode,a.workorder WorkOrder,
 a.process_code AProcessCode,a.process_idx AProcessIdx,
 nwi.ProcessGroupId ProcessGroupId,cp.process_code PProcessCode,
 cp.process_idx PProcessIdx FROM assembly_status a 
 LEFT JOIN New_WorkOrder_info nwi on a.workorder = nwi.workorder 
LEFT JOIN config_process cp on cp.process_group_id = nwi.ProcessGroupId 
WHERE a.serial_nbr = '{EscapeSql(code)}' and a.process_code = cp.process_code";
            #endregion
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            var serialInfo = new BaseService<SerialProcessDto>().ConvertDynamicToDto(data).FirstOrDefault();

            if (serialInfo != null && serialInfo.AProcessIdx > 0 && serialInfo.PProcessIdx > 0 && serialInfo.AProcessIdx != serialInfo.PProcessIdx)
            {
                flag = true;
                idx = serialInfo.PProcessIdx;
            }

            return flag;
        }


        /// <summary>
        /// 更新组件序列号的当前工序代码和工序序列号
        /// </summary>
        /// <param name="serial">组件序列号</param>
        /// <param name="wks">工序代码</param>
        /// <param name="idx">下一工序序列号</param>
        public bool UpdateAssemblyProcessIdxFromConfigProcess(string serial, string wks, int idx)
        {
            // Writes only process_idx; process_code is left as it is, and wks is not used in the
            // statement. Returns true when at least one row changed, so an unknown serial gives
            // false.
            var _sql = $@"UPDATE[dbo].[assembly_status] SET process_idx = {idx} WHERE serial_nbr = '{EscapeSql(serial)}'";

            return _assemblyStatusRepository.ExecuteSql(_sql) >= 1;
        }

        /// <summary>
        /// 获取工单物料表列表
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        public List<dynamic> GetWoBom(string SerialNo, string ProcessCode)
        {
            // Returns the BOM lines of the serial's work order for one process code, with part
            // description and type. LH joins that work order's lots for the part whose remaining
            // quantity still covers serial_requirement: FOR XML PATH builds ',L1,L2' and STUFF
            // drops the first character, giving 'L1,L2'. PartialVolume, balance and lot_qty are
            // null and llfx is 0.00 in every row. The GROUP BY collapses duplicate lines made by
            // the joins.
            var sql = @"SELECT b.workorder,c.bom_part_nbr,d.descriptions part_desc,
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
                                  where e.serial_nbr='" + EscapeSql(SerialNo) + "' and c.process_code='" + EscapeSql(ProcessCode) + @"'
                                  group by b.workorder,c.bom_part_nbr,d.descriptions,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc,c.real_nbr,c.orig_batch_nbr
                                  ,f.LH";

            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        /// <summary>
        /// 根据物料批次获取 工单物料表列表
        /// </summary>
        /// <param name="lot_nbr"></param>
        /// <returns></returns>
        public List<object> GetWoBomNew(string lot_nbr)
        {
            // Lists every BOM line of the work order that owns the lot, whatever the process code.
            // The subquery is compared with =, so SQL Server raises an error if the lot number
            // appears on more than one pack_material_lot row, and the result is empty if it
            // appears on none.
            var sql = @"SELECT c.*, b.descriptions FROM  mes_main.dbo.wo_mfg a
                   left join mes_main.dbo.config_bom_mfg c
                   on a.workorder = c.workorder and a.product_code = c.product_code
                   LEFT JOIN mes_level4_iface.dbo.master_part b ON c.bom_part_nbr = b.bom_part_nbr  WHERE a.workorder = (select workorder from  mes_main.dbo.pack_material_lot  a where a.lot_nbr ='" + EscapeSql(lot_nbr) + "')";

            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        /// <summary>
        /// 获取物料批次信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            // Validation runs in a fixed order and stops at the first failure with ErrMsg set. The
            // order is: lot found, material rows found, no active lot of the same kind already
            // bound, station needs this part type, part number present, work orders match,
            // quantity sufficient, MBOM has the part, then the optional EVA period check. Only
            // after all of these is the binding written.
            var response = new LotInfoResponse();

            // 获取物料批次的数量等信息
            var sql = @"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                   WHERE a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "' and a.workorder = '" + EscapeSql(model.v_wo) + "'";

            var List = _packMaterialLotRepository.GetDataBySql(sql);

            var lotInfoList = new BaseService<LotInfo>().ConvertDynamicToDto(List);

            var info = lotInfoList.FirstOrDefault();

            List<object> materialList = new List<object>();

            if (info == null)
            {
                response.ErrMsg = Lang.KH2(20882L, "未获取到批次基本信息");
                return response;
            }

            //满足某些条件就需要查询对应的数据库互详细信息：
            materialList = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });

            if (!materialList.Any())
            {
                response.ErrMsg = Lang.KH2(131325L, "原材料信息获取失败");
                return response;
            }

            // The part type for the duplicate check comes from the first row returned by
            // GetMaterial, not from the lot row read above.
            dynamic materialSingle = materialList.FirstOrDefault();

            // Under this profile a station may hold several lots of one part type as long as their
            // part numbers differ, so the duplicate check also matches part_nbr. Otherwise any
            // active (lot_status 1) lot of the same part type for this workstation and work order
            // blocks the scan.
            if (Config.Profile == "tordedor")
            {
                var sqls = string.Format("select * from mes_main.dbo.wks_component com where com.wks_id = '{0}' and com.workorder = '{1}' and com.lot_status = '1' and part_type ='{2}' and part_nbr = '{3}'", EscapeSql(model.v_wks), EscapeSql(model.v_wo), EscapeSql(Convert.ToString((object)materialSingle.part_type)), EscapeSql(info.v_part_nbr));

                if (_wksComponentRepository.GetBySQL(sqls).Count > 0)
                {
                    response.ErrMsg = "机台已绑定物料" + info.v_part_nbr + "，无需再绑定";
                    return response;
                }
            }
            else
            {
                var sqls = string.Format("select * from mes_main.dbo.wks_component com where com.wks_id = '{0}' and com.workorder = '{1}' and com.lot_status = '1' and part_type ='{2}'", EscapeSql(model.v_wks), EscapeSql(model.v_wo), EscapeSql(Convert.ToString((object)materialSingle.part_type)));

                if (_wksComponentRepository.GetBySQL(sqls).Count > 0)
                {
                    response.ErrMsg = Lang.KH2(131326L, "机台已绑定同类型的材料，无需再绑定");
                    return response;
                }

            }


            // The work order's material list must contain a line for this process code and the
            // lot's part type. No match means the station does not consume this material.
            if (_workOrderRepository.GetUsingMaterial(model.v_wo).FindAll((dynamic S) => S.process_code == model.process_code && S.part_type == info.v_part_type).Count == 0)
            {
                response.ErrMsg = Lang.KH2(131327L, "该站点无需绑定此物料，请检查");
                return response;
            }

            if (string.IsNullOrEmpty(info.v_part_nbr))
            {
                response.ErrMsg = Lang.KH2(20883L, "未找到该批次物料, 请检查!!!");
                return response;
            }

            if (info.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = Lang.KH2(20892L, "物料工单【{0}】与组件工单【{1}】不符，请检查!!!", info.v_lot_wo, model.v_wo);
                return response;
            }

            // Null quantities count as insufficient. Example: remaining 5 with serial_requirement
            // 6 is refused, while remaining 6 passes because one serial's need is still covered.
            if (info.v_lot_qty_remaining == null || info.v_serial_requirement == null || info.v_lot_qty_remaining < info.v_serial_requirement)
            {
                response.ErrMsg = Lang.KH2(20884L, "物料数量不足，请更换批次!!!");
                return response;
            }

            //查询批次物料信息
            materialList = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });

            if (!materialList.Any())
            {
                response.ErrMsg = Lang.KH2(131325L, "原材料信息获取失败");
                return response;
            }

            // MBOM check: the lot's work order must have a BOM line for this part number at this
            // process code.
            if (_cfgBomMfgRepository.GetBomMfgByWo(info.v_lot_wo, info.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = Lang.KH2(20885L, "物料与MBOM不符，请检查!!!");
                return response;
            }

            // Read before the binding transaction because the EVA check needs the customer. A
            // missing work order is only reported after the binding is written.
            var woInfo = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();

            #region 如果工单有分批时间限制
            // The EVA validity check applies only to work orders of one customer code, and only
            // while the instance attribute CHECK_EVA_VALID_PERIOD holds "1".
            if (woInfo != null && woInfo.customer == "JK")
            {
                // 校验EVA分批时间
                var evaCheckSetting = _dfInstanceAttributeRepository.GetAttribute("CHECK_EVA_VALID_PERIOD");

                if (evaCheckSetting != null && evaCheckSetting.string_value == "1")
                {
                    if (info.v_part_type == "EVA" || info.v_part_type == "EVA2")
                    {
                        // EVA_VALID_PERIOD is read per process code as a number of minutes. A
                        // missing value refuses the scan rather than skipping the check.
                        var evaTimeConfig = _configWorkstationAttributeRepository.GetAttributeConfig(model.process_code, "EVA_VALID_PERIOD");

                        if (evaTimeConfig == null || evaTimeConfig.int_value == null)
                        {
                            response.ErrMsg = Lang.KH2(20886L, "未找到EVA有效期时间, 请检查配置!!!");
                            return response;
                        }

                        // Lot age is measured in minutes from the lot's create_date. If the lot
                        // number has several rows, only the first mapped row is used.
                        var timeSql = @"SELECT   DATEDIFF(minute, b.create_date,GETDATE()) v_time_span FROM dbo.pack_material_lot b
			                                  WHERE b.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "'";

                        var timeSpanList = _packMaterialLotRepository.GetDataBySql(timeSql);

                        TimeMode timeSpanData = new BaseService<TimeMode>().ConvertDynamicToDto(timeSpanList).FirstOrDefault();

                        if (timeSpanData != null)
                        {
                            // Example: an int_value of 1440 with a lot created 1500 minutes ago is
                            // refused. A lot exactly 1440 minutes old still passes because the
                            // comparison is strictly greater.
                            if (timeSpanData.v_time_span > evaTimeConfig.int_value)
                            {
                                response.ErrMsg = Lang.KH2(20887L, "超过EVA有效期，距离分批时间:【{0}】分钟", timeSpanData.v_time_span.ToString());

                                return response;
                            }
                        }
                        else
                        {
                            response.ErrMsg = Lang.KH2(20888L, "未获取到分批时间");
                            return response;
                        }
                    }
                }
            }




            #endregion

            try
            {
                // The old binding is removed and the new one inserted in one transaction, so the
                // station does not keep both. Under the part-number profile only the row with the
                // same part number is removed; otherwise every row of that part type for the
                // workstation and work order goes.
                _unitOfWork.BeginTran();

                var delFlag = false;
                if (Config.Profile == "tordedor")
                {
                    delFlag = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == info.v_part_type && s.part_nbr == info.v_part_nbr);
                }
                else
                {
                    delFlag = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == info.v_part_type);
                }

                // lot_status 1 is what the duplicate checks above look for, so the new row is
                // immediately seen as the station's active lot of this kind.
                var wo_component = new wks_component()
                {
                    wks_id = model.v_wks,
                    workorder = model.v_wo,
                    part_type = info.v_part_type,
                    part_nbr = info.v_part_nbr,
                    lot_nbr = model.v_lot_nbr,
                    lot_status = 1
                };

                var wFlag = _wksComponentRepository.AddSingleBool(wo_component);

                // Commits only when both the delete and the insert report true. Any other
                // combination rolls back and reports a binding failure.
                if (delFlag && wFlag)
                {
                    _unitOfWork.CommitTran();
                }
                else
                {
                    _unitOfWork.RollBackTran();

                    response.ErrMsg = Lang.KH2(20889L, "绑定机台工单物料批次失败");
                    return response;
                }
            }
            catch (Exception)
            {
                // Any exception during the swap rolls back and returns the same binding-failure
                // message; the exception itself is not passed on.
                _unitOfWork.RollBackTran();
                response.ErrMsg = Lang.KH2(20889L, "绑定机台工单物料批次失败");
                return response;
            }


            // This check comes after the commit, so a lot bound above stays bound even though the
            // call returns this error.
            if (woInfo == null)
            {
                response.ErrMsg = Lang.KH2(20890L, "未获取到工单数据");
                return response;
            }

            // 如果是督导品 查询该工单的主料批次并校验
            if (woInfo.Order_Type == "Supervision")
            {
                // Finds the primary (is_primary 1) lot of this work order whose part type matches
                // the scanned lot's part type and whose part number is the primary_part configured
                // for the scanned lot's part. Both subqueries are compared with =, so each must
                // yield at most one value.
                var supSql = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + EscapeSql(model.v_wo) + @"'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + @"')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + EscapeSql(model.v_wo) + @"' and a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "')";

                var primaryMaterialData = _packMaterialLotRepository.GetDataBySql(supSql);

                var primaryMaterial = new BaseService<lotGetMode>().ConvertDynamicToDto(primaryMaterialData).FirstOrDefault();

                // No primary lot means the supervision view cannot be built, and the call fails
                // even though the binding was already committed.
                if (primaryMaterial == null)
                {
                    response.ErrMsg = Lang.KH2(20891L, "主料批次未维护请检查!!!");
                    return response;
                }

                // The row keeps the scanned lot's number, quantities and dates but takes the
                // primary material's part number, description, supplier code and supplier name,
                // written into the SELECT as string literals.
                var sqls = @" SELECT a.lot_nbr,a.lot_qty,'" + EscapeSql(primaryMaterial.v_p_part_nbr) + @"' part_nbr,c.part_type,
                                        '" + EscapeSql(primaryMaterial.v_p_part_desc) + @"' part_desc, '" + EscapeSql(primaryMaterial.v_p_supplier_code) + @"' supplier_code,'" + EscapeSql(primaryMaterial.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + EscapeSql(model.v_lot_nbr) + @"' and a.workorder = '" + EscapeSql(model.v_wo) + @"'";

                var woLot = _packMaterialLotRepository.GetDataBySql(sqls);

                response.WoBomlist = woLot;

                return response;
            }
            // 非督导品则返回当前扫描的物料批次信息
            var sql2 = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + EscapeSql(model.v_lot_nbr) + @"' and a.workorder = '" + EscapeSql(model.v_wo) + "'";

            var woLot2 = _packMaterialLotRepository.GetDataBySql(sql2);


            response.WoBomlist = woLot2;

            return response;
        }

        public lotdataresponse GetLotDataByLot(LotInfoMode model)
        {
            // Runs the same lot checks as GetLotInfo but skips the duplicate-binding rejection and
            // the EVA check, and writes nothing. If ErrMsg is left untouched the lot is
            // acceptable, and iscomponent tells the caller whether a lot of the same part type is
            // already bound to this workstation and work order and must be handled first.
            var response = new lotdataresponse();

            // 获取物料批次的数量等信息
            var sql = @"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                   WHERE a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "' and a.workorder = '" + EscapeSql(model.v_wo) + "'";

            var List = _packMaterialLotRepository.GetDataBySql(sql);

            var lotInfoList = new BaseService<LotInfo>().ConvertDynamicToDto(List);

            var info = lotInfoList.FirstOrDefault();

            List<object> materialList = new List<object>();

            if (info == null)
            {
                response.ErrMsg = Lang.KH2(20882L, "未获取到批次基本信息");
                return response;
            }

            //满足某些条件就需要查询对应的数据库互详细信息：
            materialList = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });

            if (!materialList.Any())
            {
                response.ErrMsg = Lang.KH2(131325L, "原材料信息获取失败");
                return response;
            }

            // As in GetLotInfo, the work order must use this part type at the given process code.
            if (_workOrderRepository.GetUsingMaterial(model.v_wo).FindAll((dynamic S) => S.process_code == model.process_code && S.part_type == info.v_part_type).Count == 0)
            {
                response.ErrMsg = Lang.KH2(131327L, "该站点无需绑定此物料，请检查");
                return response;
            }

            if (string.IsNullOrEmpty(info.v_part_nbr))
            {
                response.ErrMsg = Lang.KH2(20883L, "未找到该批次物料, 请检查!!!");
                return response;
            }

            if (info.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = Lang.KH2(20892L, "物料工单【{0}】与组件工单【{1}】不符，请检查!!!", info.v_lot_wo, model.v_wo);
                return response;
            }

            // Null quantities count as insufficient, the same as in GetLotInfo.
            if (info.v_lot_qty_remaining == null || info.v_serial_requirement == null || info.v_lot_qty_remaining < info.v_serial_requirement)
            {
                response.ErrMsg = Lang.KH2(20884L, "物料数量不足，请更换批次!!!");
                return response;
            }

            //查询批次物料信息
            materialList = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });

            if (!materialList.Any())
            {
                response.ErrMsg = Lang.KH2(131325L, "原材料信息获取失败");
                return response;
            }

            if (_cfgBomMfgRepository.GetBomMfgByWo(info.v_lot_wo, info.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = Lang.KH2(20885L, "物料与MBOM不符，请检查!!!");
                return response;
            }

            // The part type for the existing-binding check again comes from the first GetMaterial
            // row.
            dynamic materialSingle = materialList.FirstOrDefault();


            // Unlike GetLotInfo, this check ignores the profile and matches on part type only.
            var sqls = string.Format("select * from mes_main.dbo.wks_component com where com.wks_id = '{0}' and com.workorder = '{1}' and com.lot_status = '1' and part_type ='{2}'", EscapeSql(model.v_wks), EscapeSql(model.v_wo), EscapeSql(Convert.ToString((object)materialSingle.part_type)));
            if (_wksComponentRepository.GetBySQL(sqls).Count > 0)
            {
                //需要先删除物料，账目需要处理
                response.iscomponent = true;
            }


            return response;
        }

        /// <summary>
        /// 获取自动集成叠层的物料批次数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public LotInfoResponse GetAutoLotInfo(LotInfoMode model)
        {
            // Variant for automatic lamination. Bindings go to wks_component_auto through the
            // work-order info repository, and lot lookups are not filtered by work order. Messages
            // are plain text, and the station check only asks whether the work order uses any
            // material at this process code.
            var response = new LotInfoResponse();

            // 获取物料批次的数量等信息
            var sql = @"SELECT b.part_type v_part_type,a.part_nbr v_part_nbr,workorder v_lot_wo,lot_qty_remaining v_lot_qty_remaining, serial_requirement v_serial_requirement
                           FROM dbo.pack_material_lot a
                           inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                           WHERE a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "'";

            var List = _packMaterialLotRepository.GetDataBySql(sql);

            var lotInfoList = new BaseService<LotInfo>().ConvertDynamicToDto(List);

            var info = lotInfoList.FirstOrDefault();

            List<object> materialList = new List<object>();

            if (info == null)
            {
                response.ErrMsg = "未获取到批次基本信息";
                return response;
            }

            //满足某些条件就需要查询对应的数据库互详细信息：
            materialList = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });

            if (!materialList.Any())
            {
                response.ErrMsg = "原材料信息获取失败";
                return response;
            }

            dynamic materialSingle = materialList.FirstOrDefault();

            // An existing binding counts as a duplicate only for the same lot number, so different
            // lots of one part type can be bound side by side in this table.
            var sqls = string.Format("select * from mes_main.dbo.wks_component_auto com where com.wks_id = '{0}' and com.workorder = '{1}' and part_type ='{2}' and lot_nbr ='{3}'", EscapeSql(model.v_wks), EscapeSql(model.v_wo), EscapeSql(Convert.ToString((object)materialSingle.part_type)), EscapeSql(model.v_lot_nbr));

            if (_wksComponentRepository.GetBySQL(sqls).Count > 0)
            {
                response.ErrMsg = "机台已绑定子批次，无需再绑定";
                return response;
            }            


            // Unlike the manual path, the part type is not matched here; any material line at this
            // process code is enough.
            if (_workOrderRepository.GetUsingMaterial(model.v_wo).FindAll((dynamic S) => S.process_code == model.process_code).Count == 0)
            {
                response.ErrMsg = "该站点无需绑定此物料，请检查";
                return response;
            }

            if (string.IsNullOrEmpty(info.v_part_nbr))
            {
                response.ErrMsg = "未找到该批次物料, 请检查!!!";
                return response;
            }

            if (info.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = "物料工单[" + info.v_lot_wo + "]与组件工单[" + model.v_wo + "]不符，请检查!!!";
                return response;
            }

            if (info.v_lot_qty_remaining == null || info.v_serial_requirement == null || info.v_lot_qty_remaining < info.v_serial_requirement)
            {
                response.ErrMsg = "物料数量不足，请更换批次!!!";
                return response;
            }

            //查询批次物料信息
            materialList = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string> { model.v_lot_nbr });

            if (!materialList.Any())
            {
                response.ErrMsg = "原材料信息获取失败";
                return response;

            }

            if (_cfgBomMfgRepository.GetBomMfgByWo(info.v_lot_wo, info.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = "物料与MBOM不符，请检查!!!";
                return response;
            }

            // The insert below runs with no transaction and no check of its result, and before the
            // null work-order check. The binding is therefore stored even when this method then
            // reports a missing work order.
            var woInfo = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();

            var wo_component = new wks_component_auto()
            {
                wks_id = model.v_wks,
                workorder = model.v_wo,
                part_type = info.v_part_type,
                part_nbr = info.v_part_nbr,
                lot_nbr = model.v_lot_nbr
            };


            _workOrderInfoRepository.InsertWksComponent(wo_component);

            if (woInfo == null)
            {
                response.ErrMsg = "未获取到工单数据";
                return response;
            }

            // 如果是督导品 查询该工单的主料批次并校验
            if (woInfo.Order_Type == "Supervision")
            {
                var supSql = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + EscapeSql(model.v_wo) + @"'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + @"')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + EscapeSql(model.v_wo) + @"' and a.lot_nbr='" + EscapeSql(model.v_lot_nbr) + "')";

                var primaryMaterialData = _packMaterialLotRepository.GetDataBySql(supSql);

                var primaryMaterial = new BaseService<lotGetMode>().ConvertDynamicToDto(primaryMaterialData).FirstOrDefault();

                if (primaryMaterial == null)
                {
                    response.ErrMsg = "主料批次未维护请检查!!!";
                    return response;
                }

                // Same primary-material substitution as in GetLotInfo, but the joins are inner and
                // the lot is matched by number only. A lot missing any master row therefore
                // returns no rows.
                sqls = @" SELECT a.lot_nbr,a.lot_qty,'" + EscapeSql(primaryMaterial.v_p_part_nbr) + @"' part_nbr,c.part_type,
                                        '" + EscapeSql(primaryMaterial.v_p_part_desc) + @"' part_desc, '" + EscapeSql(primaryMaterial.v_p_supplier_code) + @"' supplier_code,'" + EscapeSql(primaryMaterial.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       inner join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       inner join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + EscapeSql(model.v_lot_nbr) + @"'";

                var woLot = _packMaterialLotRepository.GetDataBySql(sqls);

                response.WoBomlist = woLot;


                return response;

            }
            // 非督导品则返回当前扫描的物料批次信息
            var sqls2 = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             inner join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + EscapeSql(model.v_lot_nbr) + "'";

            var woLot2 = _packMaterialLotRepository.GetDataBySql(sqls2);
            response.WoBomlist = woLot2;

            return response;
        }

        /// <summary>
        /// Number of lots bound to the workstation for the work order, across all part types.
        /// </summary>
        private int IsWksComponent(string workorder, string wks_id)
        {
            return _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Count;
        }

        /// <summary>
        /// 根据工作站id和工单号 旧版本获取该工站对应主料批次情况
        /// </summary>
        /// <param name="wks_id"></param>
        /// <param name="workorder"></param>
        /// <returns></returns>
        public List<object> GetLotListOld(string wks_id, string workorder)
        {
            // Builds the bound-lot view lot by lot. For each lot it picks either the
            // primary-material row or the plain lot row, depending on the work-order type, and
            // merges the results with Union. The type is read inside the loop, so the work order
            // must be found whenever at least one lot is bound.
            var woInfo = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();

            var wksCom = new List<object>();

            var wksComList = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder);

            if (wksComList.Count != 0)
            {
                foreach (var lot_nbr in wksComList.Select(s => s.lot_nbr))
                {
                    // 如果是督导品 查询该工单的主料批次并校验
                    if (woInfo.Order_Type == "Supervision")
                    {
                        var supSql = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + EscapeSql(workorder) + @"'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='" + EscapeSql(lot_nbr) + @"')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + EscapeSql(workorder) + @"' and a.lot_nbr='" + EscapeSql(lot_nbr) + "')";

                        var primaryMaterialData = _packMaterialLotRepository.GetDataBySql(supSql);

                        // A supervision lot with no matching primary lot is left out of the result
                        // rather than failing the call.
                        if (primaryMaterialData.Count != 0)
                        {
                            var primaryMaterial = new BaseService<lotGetMode>().ConvertDynamicToDto(primaryMaterialData).FirstOrDefault();

                            var sqls = @" SELECT a.lot_nbr,a.lot_qty,'" + EscapeSql(primaryMaterial.v_p_part_nbr) + @"' part_nbr,c.part_type,
                                        '" + EscapeSql(primaryMaterial.v_p_part_desc) + @"' part_desc, '" + EscapeSql(primaryMaterial.v_p_supplier_code) + @"' supplier_code,'" + EscapeSql(primaryMaterial.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + EscapeSql(lot_nbr) + @"'";

                            var woLot = _packMaterialLotRepository.GetDataBySql(sqls);

                            // Union adds the new rows to those gathered so far, dropping rows
                            // equal under the default comparer of the row objects.
                            wksCom = wksCom.Union(woLot).ToList();
                        }
                    }
                    else
                    {
                        var sqls2 = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + EscapeSql(lot_nbr) + "' and a.workorder = '" + EscapeSql(workorder) + "'";

                        var woLot2 = _packMaterialLotRepository.GetDataBySql(sqls2);

                        wksCom = wksCom.Union(woLot2).ToList();
                    }
                }

            }
            return wksCom;
        }

        /// <summary>
        /// 根据指定的 workorder 获取相关配置物料批次清单
        /// </summary>
        /// <param name="workorder"></param>
        /// <returns></returns>
        public List<WebMes_L8.Domain.ViewModel.LotListModel> GetLotList(string workorder) => _workOrderInfoRepository.GetLotList(workorder, "");
        
        /// <summary>
        /// 根据条件删除叠层工站的物料批次 返回剩余批次列表
        /// </summary>
        /// <param name="wks_id"></param>
        /// <param name="workorder"></param>
        /// <param name="vLot"></param>
        /// <returns></returns>
        public List<object> getLotInfoAfterDelete(string wks_id, string workorder, string vLot)
        {
            // Removes only the exact workstation, work order and lot row. The remaining list is
            // then rebuilt the same way as in GetLotListOld, so the caller receives the station's
            // bindings after the delete.
            _wksComponentRepository.DeleteExact(s => s.wks_id == wks_id && s.workorder == workorder && s.lot_nbr == vLot);

            var woInfo = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();

            // Queried after the delete, so the removed lot never appears. When nothing is left the
            // loop does not run and an empty list comes back.
            var lotNbrList = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Select(s => s.lot_nbr);
            var wksCom = new List<object>();

            foreach (var lot_nbr in lotNbrList)
            {
                // 如果是督导品 查询该工单的主料批次并校验
                if (woInfo.Order_Type == "Supervision")
                {
                    var supSql = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + EscapeSql(workorder) + @"'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='" + EscapeSql(lot_nbr) + @"')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + EscapeSql(workorder) + @"' and a.lot_nbr='" + EscapeSql(lot_nbr) + "')";

                    var primaryMaterialData = _packMaterialLotRepository.GetDataBySql(supSql);

                    var primaryMaterial = new BaseService<lotGetMode>().ConvertDynamicToDto(primaryMaterialData).FirstOrDefault();

                    if (primaryMaterial == null)
                    {
                        // Supervision lots with no primary lot are skipped, as in GetLotListOld.
                        continue;
                    }

                    var sqls = @" SELECT a.lot_nbr,a.lot_qty,'" + EscapeSql(primaryMaterial.v_p_part_nbr) + @"' part_nbr,c.part_type,
                                        '" + EscapeSql(primaryMaterial.v_p_part_desc) + @"' part_desc, '" + EscapeSql(primaryMaterial.v_p_supplier_code) + @"' supplier_code,'" + EscapeSql(primaryMaterial.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + EscapeSql(lot_nbr) + @"' and  a.workorder='" + EscapeSql(workorder) + @"'";

                    // Unlike GetLotListOld, the supervision row here is also restricted to the
                    // given work order.
                    var woLot = _packMaterialLotRepository.GetDataBySql(sqls);

                    wksCom = wksCom.Union(woLot).ToList();
                }
                else
                {
                    var sqls2 = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + EscapeSql(lot_nbr) + "' and  a.workorder='" + EscapeSql(workorder) + "'";

                    var woLot2 = _packMaterialLotRepository.GetDataBySql(sqls2);
                    wksCom = wksCom.Union(woLot2).ToList();
                }
            }

            return wksCom;
        }

        public bool SetWksAttr(config_workstation_attribute model)
        {
            // Inserts the attribute row as given and returns the repository's success flag.
            return _configWorkstationAttributeRepository.Insert(model);
        }

        public List<config_workstation_attribute> GetWksAttr(string wksId, string attrname)
        {
            // Returns the stored attribute rows for one workstation and attribute name, with no
            // filtering added here.
            return _configWorkstationAttributeRepository.GetAttributeList(wksId, attrname);
        }

        /// <summary>
        /// 向虚拟id接口（车间配置的 overlay_composer_url，未配置时取系统变量 overlay-composer-url）获取组件的虚拟id。
        /// 接口地址含 {barcode} 时以 GET 调用，否则以 POST 提交条码、机台与操作人。
        /// 成功时返回空，vId 带回虚拟id；失败时返回错误信息。
        /// </summary>
        public string FetchIcbData(string wks_id, string serial_nbr, string username, object areaInfo, ref string vId)
        {
            // areaInfo may be a df_areas or any object of the same shape, such as a row from
            // GetAreaByWks. Anything that is not a df_areas is converted through JSON so that
            // overlay_composer_url can be read.
            var area = areaInfo as df_areas;
            if (area == null && areaInfo != null) area = Apewer.Json.From(areaInfo, false, 3, true)?.Object<df_areas>();
            var url = area?.overlay_composer_url;
            // The area's own URL takes priority and Config.OverlayComposerUrl is the fallback.
            // With neither configured, the call stops before any request is made.
            if (url.IsEmpty()) url = Config.OverlayComposerUrl;
            if (url.IsEmpty()) return "未配置虚拟id接口";

            string result;
            var isVid = true;
            // A {barcode} placeholder selects the GET helper, which fills in the serial and
            // workstation. On that path isVid ends true only if the reply reports success;
            // otherwise the returned text is an error message to pass back.
            if (url.Contains("{barcode}"))
            {
                result = GetIcbDataBELTATRO(url, serial_nbr, wks_id, out isVid);
            }
            else
            {
                // The POST body is a JSON object with barcode, wks and user.
                var body = Apewer.Json.NewObject();
                body.SetProperty("barcode", serial_nbr);
                body.SetProperty("wks", wks_id);
                body.SetProperty("user", username);
                // A null reply from the POST helper is replaced with an empty string before
                // parsing.
                var reply = Apewer.Json.From(PostIcbDataMITEVAN(url, body) ?? "");
                // If the reply does not parse or has no data member, the interface is reported as
                // unreachable. Otherwise data.success must be the text true for data.result to
                // count as the id; if not, data.msg is returned as the error.
                var data = reply == null ? null : Apewer.Json.From(reply["data"]);
                if (data == null) return "接口访问失败";
                if (data["success"] != "true") return data["msg"]?.ToString();
                result = data["result"]?.ToString();
            }
            // No result text means no id, and a non-id result is already an error message. Only a
            // real id is written to vId, and null then signals success to the caller.
            if (result.IsEmpty()) return "未获取到虚拟id";
            if (!isVid) return result;
            vId = result;
            return null;
        }

        /// <summary>
        /// 按条码从系统配置的虚拟id接口获取虚拟id（不区分机台）。
        /// </summary>
        public string GetIcbData(string serial_nbr, ref string vId)
        {
            // No workstation, user or area is passed, so the configured URL is always used. With a
            // {barcode} URL, the {wks} placeholder is replaced by nothing.
            return FetchIcbData(null, serial_nbr, null, null, ref vId);
        }

        /// <summary>
        /// Posts the JSON body with a one-second timeout and returns the response text. On a
        /// WebException that carries a response, the error response body is returned so the caller
        /// can still parse it; with no response, the exception text is returned. Other exceptions
        /// are logged and give null.
        /// </summary>
        private static string PostIcbDataMITEVAN(string url, Apewer.Json body)
        {
            try
            {
                byte[] data = body.ToString().Bytes();
                var client = (global::System.Net.HttpWebRequest)global::System.Net.WebRequest.Create(url);
                client.Timeout = 1000;
                client.Method = "POST";
                client.AllowAutoRedirect = true;
                client.ContentType = "application/json";
                client.ContentLength = data.Length;
                // ContentLength is set from the same byte array that is written, so the two always
                // agree.
                client.GetRequestStream().Write(data);
                var response = (global::System.Net.HttpWebResponse)client.GetResponse();
                var stream = response.GetResponseStream();
                var responsedata = stream.Read(1024);
                return responsedata.Text();
            }
            catch (Exception ex)
            {
                Apewer.Logger.Write(nameof(LaminationService), nameof(PostIcbDataMITEVAN), ex.GetType().Name, ex.Message());

                if (ex is global::System.Net.WebException webEx)
                {
                    try
                    {
                        var r = webEx.Response;
                        if (r != null)
                        {
                            return r.GetResponseStream().Read(1024).Text();
                        }
                    }
                    catch { }
                    return ex.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Fills {barcode} and {wks} into the URL and sends a GET with a 30-second timeout. Any
        /// status other than "200" returns a fixed failure text with isVid false.
        /// </summary>
        private static string GetIcbDataBELTATRO(string url, string serialnbr, string wks_id, out bool isVid)
        {
            isVid = false;
            try
            {
                url = url.Replace("{barcode}", serialnbr);
                url = url.Replace("{wks}", wks_id);
                var response = Apewer.NetworkUtility.HttpGet(url, 30000);
                var status = response.ResponseStatus;
                var res = response.ResponseData.Text();
                if (status != "200")
                {
                    return "接口访问失败";
                }
                // Two reply shapes are accepted. The inner object is taken from data, or from
                // result when data is absent.
                var reply = Apewer.Json.From(res);
                var data = Apewer.Json.From(reply["data"]);
                if (data == null)
                {
                    data = Apewer.Json.From(reply["result"]);
                }
                // A reply flagged succeeded true, or typed success, yields the inner result when
                // its success field is true, and the same assignment sets isVid. Otherwise it
                // yields the inner msg with isVid false.
                if (reply["succeeded"].ToString() == "true")
                {
                    //icb code
                    if (isVid = data["success"] == "true")
                        return data["result"].ToString();
                    else
                    {
                        return data["msg"].ToString();
                    }
                }
                else
                {
                    //虚拟id
                    if (reply["type"].ToString() == "success")
                    {
                        if (isVid = data["success"] == "true")
                            return data["result"].ToString();
                        else
                        {
                            return data["msg"].ToString();
                        }
                    }
                    else
                    {
                        // Any other reply is only logged, and execution falls through to the final
                        // null, which the caller turns into its no-id message.
                        var msg = reply["message"].ToString();
                        var error = reply["errors"].ToString();
                        Apewer.Logger.Write("虚拟id获取", "OK", res);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged. A WebException with a response returns that response
                // body; everything else ends in null with isVid still false.
                Apewer.Logger.Write(nameof(LaminationService), nameof(GetIcbDataBELTATRO), ex.GetType().Name, ex.Message());
                if (ex is global::System.Net.WebException webEx)
                {
                    try
                    {
                        var r = webEx.Response;
                        if (r != null)
                        {
                            return r.GetResponseStream().Read(1024).Text();
                        }
                    }
                    catch { }
                }
            }
            return null;
        }
        /// <summary>
        /// 叠层过站(EL AUTO下)
        /// 此过站不检查配置BOM物料,只记录生码过站时间和追溯条码消耗物料
        /// 重构的时候此接口需要用带回滚事务执行,已加BeginTran和Commit
        /// </summary>
        /// <param name="Sn">条码</param>
        /// <param name="WksId">工作站ID</param>
        /// <param name="msg">返回消息</param>
        public bool LaminationVisit(string Sn, string WksId, out string msg)
        {
            // Every exit, success or failure, writes one AutoVisitM15 row through Log with the
            // serial, workstation, message and an action tag, so that table holds the history of
            // automatic attempts. The out msg carries the same text back, except where noted
            // below.
            AutoVisitM15 log = new AutoVisitM15 { sn = Sn, wks_id = WksId };
            if (Sn.IsEmpty())
            {
                msg = "序列号输入为空";
                Log(log, "序列号输入为空", "错误");
                return false;
            }
            if (WksId.IsEmpty())
            {
                msg = "叠层机台号输入为空";
                Log(log, "叠层机台号输入为空", "错误");
                return false;
            }
            //查询组件序列号信息
            var snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);
            if (snInfo == null)
            {
                msg = "组件序列号未生码，无法过站";
                Log(log, "组件序列号未生码，无法过站", "错误");
                return false;
            }
            //检查叠层站点是否正确
            var wksInfo = _configWorkStationRepository.QuerySingle(x => x.wks_id == WksId && x.process_code == "M15");
            if (wksInfo == null)
            {
                msg = "叠层机台号无效，无法过站";
                Log(log, "叠层机台号无效，无法过站", "错误");
                return false;
            }
            //检查工单状态
            var woStatus = _workOrderRepository.QuerySingle(x => x.workorder == snInfo.workorder && x.wo_status == "O");
            if (woStatus == null)
            {
                msg = "工单号:" + snInfo.workorder + "无效或者已关闭，无法过站";
                Log(log, "工单号:" + snInfo.workorder + "无效或者已关闭，无法过站", "错误");
                return false;
            }
            //检查组件序列号工站是否正确
            var woInfo = _workOrderInfoRepository.QuerySingle(x => x.workorder == snInfo.workorder);
            if (woInfo == null)
            {
                msg = "工单号:" + snInfo.workorder + "无效，无法过站";
                Log(log, "工单号:" + snInfo.workorder + "无效，无法过站", "错误");
                return false;
            }
            // process_group_id is converted to text to compare with the work order's
            // ProcessGroupId. The route must contain an M15 step.
            var process = _cfgProcessRepository.QuerySingle(x => x.process_group_id.ToString() == woInfo.ProcessGroupId && x.process_code == "M15");
            if (process == null)
            {
                msg = "工单号:" + snInfo.workorder + "工艺路线未配置叠层站点，无法过站";
                Log(log, "工单号:" + snInfo.workorder + "工艺路线未配置叠层站点，无法过站", "错误");
                return false;
            }
            // The serial must be exactly one step before M15: with M15 at route index 4, only a
            // stored process_idx of 3 passes. On a mismatch, the next expected step is looked up
            // only to name it in the log, and msg keeps the generic not-at-lamination text.
            if (snInfo.process_idx + 1 != process.process_idx)
            {
                msg = "组件:" + Sn + "当前站点不在叠层，过站失败";
                var processNext = _cfgProcessRepository.QuerySingle(x => x.process_group_id.ToString() == woInfo.ProcessGroupId && x.process_idx == snInfo.process_idx + 1);
                if (processNext == null)
                {
                    Log(log, "组件:" + Sn + "当前站点不在[叠层]，未找到下一站点配置", "错误");
                    return false;
                }
                var processInfo = _dfProcessRepository.QuerySingle(x => x.process_code == processNext.process_code);
                if (processInfo == null)
                {
                    msg = "站点代码[" + processNext.process_code + "]信息匹配失败";
                    Log(log, "站点代码[" + processNext.process_code + "]信息匹配失败", "错误");
                    return false;
                }
                Log(log, "组件:" + Sn + "当前站点不在[叠层]，应该去往:[" + processInfo.descriptions + "]站点", "错误");
                return false;

            }
            //检查组件序列号状态是否允许过站
            if (snInfo.serial_status != "G")
            {
                msg = "组件:" + Sn + "当前状态不为Good，过站失败";
                Log(log, "组件:" + Sn + "当前状态不为Good，过站失败", "错误");
                return false;
            }
            //检查MBOM表:如果没有维护物料记录,无法过站,提示
            var mbom = _cfgBomMfgRepository.QueryList(x => x.workorder == snInfo.workorder && x.process_code == "M15");
            if (mbom == null || mbom.Count == 0)
            {
                msg = "工单:" + snInfo.workorder + "未维护叠层站点的物料，请先维护物料后再进行过站";
                Log(log, "工单:" + snInfo.workorder + "未维护叠层站点的物料，请先维护物料后再进行过站", "错误");
                return false;
            };
            //检查机台是否维护物料子批次
            var wkscomponent = _wksComponentRepository.QueryList(x => x.workorder == snInfo.workorder && x.wks_id == WksId);
            if (wkscomponent == null)
            {
                msg = "机台号:" + WksId + "未绑定工单:" + snInfo.workorder + "的子批号，请绑定物料子批号";
                Log(log, "机台号:" + WksId + "未绑定工单:" + snInfo.workorder + "的子批号，请绑定物料子批号", "换料");
                return false;
            }
            //检查机台是否绑定正确的物料种类
            if (mbom.Count != wkscomponent.Count)
            {
                msg = "机台号:" + WksId + "在工单:" + snInfo.workorder + "绑定的子批号的数量与mbom中不一致，请换料";
                Log(log, "机台号:" + WksId + "在工单:" + snInfo.workorder + "绑定的子批号的数量与mbom中不一致，请换料", "换料");
                return false;
            }
            // Every MBOM line's primary_part must equal the part number of some bound lot.
            // Example: MBOM lines A, B, C with bound lots A, B, D have equal counts, but C is
            // unmatched, so the visit fails.
            bool[] chenkMbomFlags = new bool[mbom.Count];
            for (int i = 0; i < mbom.Count; i++)
            {
                for (int j = 0; j < wkscomponent.Count; j++)
                {
                    if (mbom[i].primary_part == wkscomponent[j].part_nbr)
                    {
                        chenkMbomFlags[i] = true;
                    }
                }
            }
            foreach (var item in chenkMbomFlags)
            {
                if (!item)
                {
                    msg = "机台号:" + WksId + "在工单:" + snInfo.workorder + "绑定的子批号与mbom中对应的料号不一致，请换料";
                    Log(log, "机台号:" + WksId + "在工单:" + snInfo.workorder + "绑定的子批号与mbom中对应的料号不一致，请换料", "换料");
                    return false;
                }
            }
            //检查物料子批数量是否足够
            List<pack_material_lot> materialLots = new List<pack_material_lot>();
            // Every bound lot must still exist, and below each must still cover one serial's
            // requirement. One short lot fails the whole visit with a change-material action.
            foreach (var item in wkscomponent)
            {
                var material = _packMaterialLotRepository.QuerySingle(x => x.lot_nbr == item.lot_nbr);
                if (material == null)
                {
                    msg = "子批号:" + item.lot_nbr + "查询异常";
                    Log(log, "子批号:" + item.lot_nbr + "查询异常", "错误");
                    return false;
                }
                materialLots.Add(material);
            }
            foreach (var item in materialLots)
            {
                if (item.lot_qty_remaining < item.serial_requirement)
                {
                    msg = "子批号:" + item.lot_nbr + "数量不足，请更换子批";
                    Log(log, "子批号:" + item.lot_nbr + "数量不足，请更换子批", "换料");
                    return false;
                }
            }
            //填充物料过站信息
            List<trace_componnet_lot> materialVisit = new List<trace_componnet_lot>();
            // Builds one trace row per MBOM line with the primary part, plus the lot number and
            // supplier of the first bound lot whose part type matches. Bound lots are looked up
            // again one by one until a match, and any lookup that returns nothing fails the visit.
            // An MBOM line with no bound lot of the same type keeps no lot number.
            foreach (var item in mbom)
            {
                trace_componnet_lot material = new trace_componnet_lot() { serial_nbr = Sn, wks_id = WksId, wks_visit_date = DateTime.Now, part_type = item.part_type, part_nbr = item.primary_part };
                foreach (var component in wkscomponent)//组合物料信息:料号,批号,供应商代码
                {
                    var boundLot = _packMaterialLotRepository.QuerySingle(x => x.lot_nbr == component.lot_nbr);
                    if (boundLot == null)
                    {
                        msg = "子批查询为空";
                        Log(log, "子批查询为空", "错误");
                        return false;
                    }
                    if (item.part_type == component.part_type)
                    {
                        material.lot_nbr = component.lot_nbr;
                        material.supplier_code = boundLot.supplier_code;
                        break;
                    }
                }
                materialVisit.Add(material);
            }
            //修改生码状况(序列码进程,状态,更新时间),并记录过站记录
            _unitOfWork.BeginTran();
            try
            {
                // Moves the serial onto the M15 step. The sum is cast back to byte to fit the
                // process_idx field.
                snInfo.process_idx = (byte)(snInfo.process_idx + 1);
                snInfo.process_code = "M15";
                snInfo.last_update = DateTime.Now;

                _assemblyStatusRepository.UpdateSingle(snInfo);
                // visit_type P and shift_type 1 are fixed values for every automatic visit.
                var visit = new trace_workstation_visit()
                {
                    serial_nbr = snInfo.serial_nbr,
                    schedule_nbr = snInfo.workorder,
                    wks_id = WksId,
                    wks_visit_date = DateTime.Now,
                    visit_type = "P",
                    shift_type = 1,
                };
                // The new visit's id from AddSingle links each trace row to this visit, which is
                // why the trace rows are added only after the visit row.
                var visitAiid = _traceWorkstationVisitRepository.AddSingle(visit);
                foreach (var item in materialVisit)
                {
                    item.wks_visit_aiid = visitAiid;
                }
                _traceComponnetLotRepository.AddList(materialVisit);
                msg = "组件:" + Sn + "叠层过站成功";
                Log(log, "组件:" + Sn + "叠层过站成功");
                // Commit comes after the success log, and true is returned only once the commit
                // call has returned.
                _unitOfWork.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception rolls back the writes, and the exception message becomes msg and
                // the logged message.
                msg = ex.Message;
                _unitOfWork.RollBackTran();
                Log(log, ex.Message, "错误");
                Apewer.Logger.Write(nameof(LaminationVisit), ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 根据条码更新焊接记录的机台编号
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="wksId"></param>
        public string UpdateWksIdBySerialNo(string serialNo, string wksId)
        {
            var err = string.Empty;
            try
            {
                var wks = new config_workstation();
                // wksId here is the machine's M10_code, not its wks_id. It is translated to the
                // wks_id of the M10 workstation that carries that code.
                wks = _configWorkStationRepository.QuerySingle(s => s.M10_code == wksId && s.process_code == "M10");
                if (wks == null || wks.wks_id.IsEmpty()) { return "未获取到" + wksId + "对应的焊接机台"; }


                // Rewrites wks_id only on the serial's most recent visit (highest aiid) at any M10
                // workstation, so older M10 visits keep their machine.
                var sql = $@"UPDATE mes_main.dbo.trace_workstation_visit 
                SET wks_id = '{EscapeSql(wks.wks_id)}'
                WHERE aiid = (
                    SELECT TOP 1 a.aiid 
                    FROM mes_main.dbo.trace_workstation_visit a
                        LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id = b.wks_id
                    WHERE a.serial_nbr = '{ EscapeSql(serialNo) }' 
                    AND b.process_code = 'M10'
                    ORDER BY aiid DESC
                )";
                var flag = _traceWorkstationVisitRepository.ExecuteSql(sql) > 0;
                // Returns an empty string on success, a message when no row changed, and the
                // exception message if anything throws.
                return flag ? "" : $"条码{serialNo}焊接机台信息更新失败。";
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }
            return err;
        }

        /// <summary>
        /// Stamps the log object with the current time through Stamp and Lucid, sets message and
        /// action, and inserts it. LaminationVisit passes the same object on every call, so each
        /// call overwrites the previous message before inserting.
        /// </summary>
        private void Log(AutoVisitM15 log, string msg, string action = null)
        {
            var time = DateTime.Now;
            log.stamp = time.Stamp();
            log.lucid = time.Lucid();
            log.msg = msg;
            log.action = action;
            _autoSnVisitLogRepository.AddSingle(log);
        }

        //根据区域获取机台信息
        public List<object> GetLoggerInfo(string area_code, string line_id, string wks_id)
        {
            // Returns the latest 300 automatic-visit log rows with workstation, area and line
            // names. Each non-empty filter adds an AND on the joined workstation, and "where 1=1"
            // lets every filter be appended the same way. Log rows whose workstation has no
            // config_workstation row drop out as soon as any filter is given.
            string strSql = @"select top 300   vis.*,wor.wks_desc,area.descriptions,li.descriptions lineName from  mes_main.[dbo].[AutoVisitM15] vis
                           left join mes_main.[dbo].config_workstation wor on vis.wks_id = wor.wks_id
										 left join mes_main.[dbo].df_areas area on area.area_code = wor.area_code
										 left join mes_main.[dbo].df_lines li on li.line_id=wor.line_id where 1=1 ";

            if (!string.IsNullOrEmpty(area_code))
            {
                strSql += "  and wor.area_code = '" + EscapeSql(area_code) + "'";
            }


            if (!string.IsNullOrEmpty(line_id))
            {
                strSql += "  and wor.line_id = '" + EscapeSql(line_id) + "'";
            }

            if (!string.IsNullOrEmpty(wks_id))
            {
                strSql += "  and wor.wks_id = '" + EscapeSql(wks_id) + "'";
            }

            // The ORDER BY is appended after all filters because it must close the statement, with
            // the newest stamp first.
            strSql += "  ORDER BY vis.stamp desc ";

            return _autoSnVisitLogRepository.GetBySQL(strSql);
        }

        /// <summary>
        /// 获取最后过站的信息
        /// </summary>
        /// <param name="area_code"></param>
        /// <param name="line_id"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        public List<object> GetLastLoggerInfo(string area_code, string line_id, string wks_id)
        {
            // Same filters as GetLoggerInfo, but returns only the newest log row, together with
            // the serial's work order from assembly_status. An empty list means no log row
            // matched.
            string strSql = @"select top 1  vis.sn ,st.workorder,vis.wks_id  from  mes_main.[dbo].[AutoVisitM15] vis
                           left join mes_main.[dbo].config_workstation wor on vis.wks_id = wor.wks_id  
						   LEFT JOIN mes_main.dbo.assembly_status st on st.serial_nbr = vis.sn where 1=1 ";

            if (!string.IsNullOrEmpty(area_code))
            {
                strSql += "  and wor.area_code = '" + EscapeSql(area_code) + "'";
            }


            if (!string.IsNullOrEmpty(line_id))
            {
                strSql += "  and wor.line_id = '" + EscapeSql(line_id) + "'";
            }

            if (!string.IsNullOrEmpty(wks_id))
            {
                strSql += "  and wor.wks_id = '" + EscapeSql(wks_id) + "'";
            }

            strSql += "  ORDER BY vis.stamp desc ";

            return _autoSnVisitLogRepository.GetBySQL(strSql);
        }

        public List<object> GetAreaByWks(string icbcode)
        {
            // Finds the active areas of workstations whose icb_ecode matches, returning the area
            // flags and the overlay_composer_url that FetchIcbData reads from areaInfo. The GROUP
            // BY collapses duplicates when several workstations with that code sit in one area,
            // and the not-null condition drops workstations with no area.
            var sql = @"select b.area_code,b.descriptions,b.show_virtual_id,b.weld_auto_consume,b.overlay_composer_url from mes_main.dbo.config_workstation a
                          LEFT JOIN mes_main.dbo.df_areas b
                          on a.area_code = b.area_code
                          where b.area_code is not null and b.active_flag = 1 and a.icb_ecode='" + EscapeSql(icbcode) + @"'
                          GROUP BY b.area_code,b.descriptions,b.show_virtual_id,b.weld_auto_consume,b.overlay_composer_url";

            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

    }
}
