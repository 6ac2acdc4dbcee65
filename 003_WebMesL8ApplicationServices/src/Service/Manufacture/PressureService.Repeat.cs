/*
 * Decides whether a module serial may pass a workstation, binds material lots to a station and
 * work order, records station visits, and lists BOM, lot and equipment-parameter data. Nearly all
 * reads and writes are SQL text built by string interpolation, with quoted values passed through
 * SqlText, and dynamic result rows mapped to small DTOs by BaseService. WksVisitCheck walks the
 * module's status, process route and time window, and may hold an overdue module by writing
 * defect, qc_visit and status rows. PasssStationLot takes an outProcess flag like the one
 * WksVisitCheck sets, and skips the process-index update when it is true. GetLotInfo and
 * PasssStationLot bracket their writes in _unitOfWork transactions.
 */
using Apewer;
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using PMCCore;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// Holds no state beyond the injected dependencies, so each public method runs on its own and
    /// depends only on its arguments and the database.
    /// </summary>
    public class PressureService : IPressureService
    {

        /// <summary>
        /// All dependencies are set once in the constructor and never reassigned; the repositories
        /// serve both raw SQL and lambda queries.
        /// </summary>
        private readonly ILogger<PressureService> _logger;
        /// <summary>
        /// Only GetLotInfo and PasssStationLot open transactions through this; the hold writes in
        /// WksVisitCheck and CheckPassQtime run outside any transaction started here.
        /// </summary>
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
        private readonly IDfEquipmentParamRepository _dfEquipmentParamRepository;
        private readonly IProductSettingService _productSettingService;

        public PressureService(ILogger<PressureService> logger,
            IUnitOfWork unitOfWork,
            IAssemblyStatusRepository assemblyStatusRepository,
            ICfgProcessRepository cfgProcessRepository,
            ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            IPackMaterialLotRepository packMaterialLotRepository,
            ICfgBomMfgRepository cfgBomMfgRepository, IWorkOrderRepository workOrderRepository,
            IDfInstanceAttributeRepository dfInstanceAttributeRepository,
            IWksComponentRepository wksComponentRepository,
            IConfigWorkstationAttributeRepository configWorkstationAttributeRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository,
            ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository,
            IDefectRepository defectRepository,
            IQcVisitRepository qcVisitRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            IDfEquipmentParamRepository dfEquipmentParamRepository,
            IProductSettingService productSettingService)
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
            _traceComponnetEqpparaRepository = traceComponnetEqpparaRepository;
            _defectRepository = defectRepository;
            _qcVisitRepository = qcVisitRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _dfEquipmentParamRepository = dfEquipmentParamRepository;
            _productSettingService = productSettingService;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null stays null, and C# interpolation turns it into an empty string,
        /// so '{SqlText(null)}' becomes ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Returns a CheckResponse whose VErrorMsg is set on the first failed check; when every
        /// check passes VErrorMsg is left unset. VWo and nextProcess are filled in as the checks
        /// progress. outProcess becomes true only when a new laminate-auto visit row was saved.
        /// </summary>
        public CheckResponse WksVisitCheck(string serialNo, string wksId, string shift_type,string oper, out bool outProcess)
        {
            // An out parameter must be assigned on every path, and every early return below leaves
            // it false.
            outProcess = false;
            var response = new CheckResponse();
            // Reads one row per serial. The left joins still return a row when the work order or
            // customer is missing, but the route group id is then null, and the check below
            // catches that.
            string sql = $@"SELECT a.workorder v_wo,
                             a.product_code v_product_code,
                            a.process_idx v_current_process_idx,
		                        a.serial_status v_serial_status,
		                        a.pallet_nbr v_pallet_nbr,
		                        d.ProcessGroupId v_process_group_id,
		                        e.freezing_time v_freezing_time,
		                        d.area_code v_area_code
	                    FROM mes_main.dbo.assembly_status a
	                    left join mes_main.dbo.New_WorkOrder_info d on d.workorder = a.workorder
	                    left join mes_main.dbo.config_products f on f.product_code=d.product_code
	                    left join mes_level4_iface.dbo.customers e on d.customer=e.cust_id
	                    where a.serial_nbr='{SqlText(serialNo)}'";
            var AssemblyData =_assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            // Only the first mapped row is used; an unknown serial gives an empty list and a null
            // Response.
            var mailboxResponse = new BaseService<CkeckDateMode>().ConvertDynamicToDto(AssemblyData);
            var Response = mailboxResponse.FirstOrDefault();

            if (Response == null)
            {
                response.VErrorMsg = Lang.KH2(20896L, "未找到组件【{0}】数据，请检查!!!", new string[] { serialNo });
                return response;
            }

            // A row with an empty status is treated like a missing module.
            if (string.IsNullOrEmpty(Response.v_serial_status))
            {
                response.VErrorMsg = Lang.KH2(20897L, "组件序列号组件【{0}】不存在，请检查!!!", new string[] { serialNo });
                return response;
            }

            // Only status "G" passes. A held module ("H") passes only while Config.ControlPassH is
            // true. Any other status, e.g. "S", is refused and the status is shown in the message.
            if (Response.v_serial_status != "G")
            {
                if (Response.v_serial_status == "H" && Config.ControlPassH)
                {
                    //扣留电芯不管控
                }
                else
                {
                    response.VErrorMsg = Lang.KH2(20908L, "组件【{0}】当前状态为: 【{1}】, 不允许过站！", new string[] { serialNo, Response.v_serial_status });
                    return response;
                }
            }

            // The group id is spliced unquoted into the next query, so it must be present before
            // that query is built.
            if (string.IsNullOrEmpty(Response.v_process_group_id))
            {
                response.VErrorMsg = Lang.KH2(131603L, "没有找到工艺路线配置信息，请检查!!!", Array.Empty<string>());
                return response;
            }
            // Set here so that every later refusal still reports the module's work order.
            response.VWo = Response.v_wo;
            // Aliases d, h and i are the route steps at current index +1, +0 and -1, and g is this
            // station's own config row. With group 7 and current index 3, d is step 4 (the
            // expected next process) and h is step 3. No row comes back when the route has no step
            // after the current one.
            sql = $@"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
                                         f.descriptions now_process_desc,
		                                 h.process_code v_last_wks_type,
                                         i.process_code front_process
	                            FROM mes_main.dbo.config_process d
	                            left join mes_main.dbo.df_processes e on d.process_code=e.process_code
	                            right join mes_main.dbo.config_workstation g on g.wks_id='{SqlText(wksId)}'
	                            left join mes_main.dbo.config_process h on h.process_group_id = {Response.v_process_group_id} and  {Response.v_current_process_idx} = h.process_idx
	                            left join mes_main.dbo.df_processes f on h.process_code=f.process_code
                                left join mes_main.dbo.config_process i on i.process_group_id = {Response.v_process_group_id} and  {Response.v_current_process_idx}-1 = i.process_idx
	                            where d.process_group_id = {Response.v_process_group_id} and {Response.v_current_process_idx} + 1 = d.process_idx";
            // Whether a row exists depends on the route steps matching the WHERE clause; there is
            // no separate error path for a bad workstation id.
            var processData = _cfgProcessRepository.GetDataBySql(sql);
            var processResponse = new BaseService<ConfigMode>().ConvertDynamicToDto(processData);
            var processDataResponse = processResponse.FirstOrDefault();

            if (processDataResponse == null)
            {
                response.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", new string[] { serialNo });
                return response;
            }

            // A row whose next process code is empty is also treated as running past the end of
            // the route.
            if (string.IsNullOrEmpty(processDataResponse.v_next_wks_type))
            {
                response.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", new string[] { serialNo });
                return response;
            }

            // Reported even if a later check fails.
            response.nextProcess = processDataResponse.v_next_wks_type;

            trace_workstation_laminate_auto model = null;
            // When this station's process code is not the route's next step, the module may be
            // recorded here only once. An existing laminate-auto record with aiid > 0 refuses it.
            // Otherwise a visit row is prepared here and saved only after the time checks below
            // pass.
            if (processDataResponse.v_next_wks_type != processDataResponse.v_visited_wks_type)
            {
                var visitData = _traceWorkstationLaminateAutoRepository.GetCheckDataBySer(serialNo);
                if (visitData != null && visitData.aiid > 0)
                {
                    response.VErrorMsg = Lang.KH2(20909L, "组件序列号【{0}】已不在层压站点，当前站点为: 【{1}】, 请检查!!!", new string[] { serialNo, processDataResponse.v_next_wks_type_desc });
                    return response;
                }
                else
                {
                    // Convert.ToByte on shift_type gives 0 for a null string and throws on
                    // non-numeric text or values above 255; nothing here catches the exception.
                    model = new trace_workstation_laminate_auto
                    {
                        wks_visit_date = DateTime.Now,
                        serial_nbr = serialNo,
                        schedule_nbr = Response.v_wo,
                        shift_type = Convert.ToByte(shift_type),
                        scanner_id = "",
                        wks_id = wksId,
                        Operator = oper,
                        visit_type = "P"
                    };
                }
            }
            // Looks up the time window for the module's current step (h.process_code). ISNULL
            // works column by column, so a work-order rule can mix with an area rule. For example,
            // a work-order constraint_time of 30 with a null time_last, plus an area time_last of
            // 120, yields 30 and 120.
            sql = $@"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time,ISNULL(a.time_last,b.time_last) v_time_last
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='{SqlText(Response.v_wo)}' and a.wks_type='{SqlText(processDataResponse.v_last_wks_type)}' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='{SqlText(Response.v_area_code)}' and b.wks_type='{SqlText(processDataResponse.v_last_wks_type)}' and b.active_flag='Y'
	                                where c.serial_nbr='{SqlText(serialNo)}'";
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            var responses = new BaseService<ConstraintMode>().ConvertDynamicToDto(data);
            // When Constraint is null or either field is null, no time window is enforced and flow
            // goes straight to saving the visit.
            var Constraint = responses.FirstOrDefault();
            if (Constraint != null)
            {
                if (Constraint.v_constraint_time != null && Constraint.v_constraint_type != null)
                {
                    // Minutes since the module's newest visit at a station of the constrained
                    // previous step.
                    var sqlpass = $@"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='{SqlText(processDataResponse.v_last_wks_type)}'
			                            WHERE a.serial_nbr='{SqlText(serialNo)}'  ORDER by aiid DESC";
                    var timedata = _traceWorkstationVisitRepository.GetDataBySql(sqlpass);

                    var timeresponses = new BaseService<TimeMode>().ConvertDynamicToDto(timedata);
                    var time = timeresponses.FirstOrDefault();

                    // A window applies but the module has no visit at any station of that step, so
                    // it is refused rather than passed.
                    if (time == null)
                    {
                        response.VErrorMsg = Lang.KH2(130985L, "组件【{0}】过站失败，未检测到【{1}】过站时间", new string[] { serialNo, processDataResponse.v_last_wks_type });
                        return response;
                    }

                    // Minimum wait. With constraint_time 30, a span of 20 minutes is refused and a
                    // span of exactly 30 passes, because the comparison is strict.
                    if (Constraint.v_constraint_time > 0)
                    {
                        if (time.v_time_span < Constraint.v_constraint_time)
                        {
                            response.VErrorMsg = Lang.KH2(132029L, "QTime时间不足，当前是【{0}】分钟!!!", new string[] { time.v_time_span.ToString() });
                            return response;
                        }
                    }
                    // Maximum wait. With time_last 120, a span of 121 triggers a hold and a span
                    // of 120 passes.
                    if (Constraint.v_time_last > 0)
                    {
                        if (time.v_time_span > Constraint.v_time_last)
                        {
                            // One Guid is written as UniqueId in both the defect row and the
                            // qc_visit row, which links the two records of this hold.
                            string id = Guid.NewGuid().ToString();

                            // The timestamp is formatted as yyyy-MM-dd HH:mm:ss text and embedded
                            // as a literal. All three hold statements run before any of their
                            // affected-row counts is checked.
                            string sqlDefect = $@"INSERT INTO [dbo].[defects]( [serial_nbr], [wks_id], [create_date], [remark], [defect_position], [according_std], [operator], [process_code], [process_code_desc], [defect_cell_qty], [Mark], [UniqueId],defect_type_id) VALUES 
                                       ( '{SqlText(serialNo)}', '{SqlText(wksId)}', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', '超时扣留', NULL, NULL, '', '', '超时扣留', 0, NULL, '{id}',0);";
                            var resDefect = _defectRepository.ExecuteSql(sqlDefect);
                            string sqlVisit = $@"INSERT INTO [dbo].[qc_visit]( [serial_nbr], [schedule_nbr], [serial_status], [create_date], [visit_type], [operator], [wks_id], [MendingOperator], [exterior_grade], [Mark], [ReworkPorcessCode], [el_grade], [UniqueId]) VALUES 
                                        ( '{SqlText(serialNo)}',  '{SqlText(Response.v_wo)}', 'H',  '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', 'H',null, '{SqlText(wksId)}', NULL, NULL, '超时扣留', NULL, NULL, '{id}');";
                            var resVisit = _qcVisitRepository.ExecuteSql(sqlVisit);
                            // Setting serial_status to 'H' makes the status check above refuse
                            // later scans, unless Config.ControlPassH is on.
                            string processUpdSql = $"UPDATE [dbo].[assembly_status] SET serial_status='H',last_update='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'  where serial_nbr='{SqlText(serialNo)}'";
                            var resprocessSql = _assemblyStatusRepository.ExecuteSql(processUpdSql);
                            // The hold counts as failed if any one of the three statements
                            // affected no rows; the message then carries the serial and the span.
                            if (resDefect < 1 || resVisit < 1 || resprocessSql < 1)
                            {
                                response.VErrorMsg = Lang.KH2(130982L, "条码组件【{0}】扣留失败,QTime超过最长过站时间，当前是【{1}】分钟!!!", new string[] { serialNo, time.v_time_span.ToString() });
                                return response;
                            }
                            // Even a successful hold returns a VErrorMsg, so the pass is refused
                            // and the laminate-auto model is never saved.
                            response.VErrorMsg = Lang.KH2(132030L, "QTime超过最长过站时间，当前是 【{0}】分钟!!!", new string[] { time.v_time_span.ToString() });
                            return response;
                        }
                    }
                }

            }
            // The laminate-auto visit is written only once every check above has passed.
            if (model != null)
            {
                // A false result refuses the pass and leaves outProcess false.
                var result = _traceWorkstationLaminateAutoRepository.AddSingleBool(model);
                if (!result)
                {
                    response.VErrorMsg = Lang.KH2(20910L, "组件序列号【{0}】录入层压过站失败!!!", new string[] { serialNo });
                    return response;
                }
                outProcess = true;
            }
            return response;
        }

        /// <summary>
        /// Returns raw rows of the module's work-order BOM, limited to ProcessCode, with part
        /// details and a few fixed placeholder columns (nulls and 0.00). An unknown serial or a
        /// process with no BOM lines gives an empty list.
        /// </summary>
        public List<object> GetWoBom(string SerialNo, string ProcessCode)
        {
            // Column LH lists, comma-separated, the lots of that work order and part whose
            // remaining quantity still covers serial_requirement. STUFF with FOR XML PATH drops
            // the leading comma, so ",L1,L2" becomes "L1,L2". The final GROUP BY collapses
            // duplicate rows.
            string  sql = $@"SELECT b.workorder,c.bom_part_nbr,d.descriptions part_desc,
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
                                  where e.serial_nbr='{SqlText(SerialNo)}' and c.process_code='{SqlText(ProcessCode)}'
                                  group by b.workorder,c.bom_part_nbr,d.descriptions,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc,c.real_nbr,c.orig_batch_nbr
                                  ,f.LH";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
           
        }

        /// <summary>
        /// Checks a scanned lot against the module's work order, remaining quantity and MBOM, then
        /// makes it the station's only bound lot for its part type. On success WoBomlist holds the
        /// lot detail rows; any refusal sets ErrMsg and returns early.
        /// </summary>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            var response = new LotInfoResponse();
            string sql = $@"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                    WHERE a.lot_nbr='{SqlText(model.v_lot_nbr)}'";
            // The inner join to master_part means a lot whose part has no master record yields no
            // row, which is reported like a missing lot.
            var lotBaseData = _packMaterialLotRepository.GetDataBySql(sql);
            List < LotInfo > mapLotInfos = new BaseService<LotInfo>().ConvertDynamicToDto(lotBaseData);

            LotInfo lotInfo = mapLotInfos.FirstOrDefault();
            if (lotInfo == null)
            {
                response.ErrMsg = "未获取到批次基本信息";
                return response;
            }

            if (string.IsNullOrEmpty(lotInfo.v_part_nbr))
            {
                response.ErrMsg = $"未找到该批次物料, 请检查!!!";
                return response;
            }

            // Plain string equality, so the lot must belong to exactly the module's work order.
            if (lotInfo.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = $"物料工单[{lotInfo.v_lot_wo}]与组件工单[{model.v_wo}]不符，请检查!!!";
                return response;
            }

            // Null quantities count as insufficient. With serial_requirement 6, a remaining
            // quantity of 5 is refused and 6 passes.
            if (lotInfo.v_lot_qty_remaining == null 
                || lotInfo.v_serial_requirement == null
                || lotInfo.v_lot_qty_remaining < lotInfo.v_serial_requirement)
            {
                response.ErrMsg = $"物料数量不足，请更换批次!!!";
                return response;
            }

            // 校验MBOM
            if (_cfgBomMfgRepository.GetBomMfgByWo(lotInfo.v_lot_wo, lotInfo.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = $"物料与MBOM不符，请检查!!!";
                return response;
            }         

            // The work order is fetched here but null-checked only after the binding, so a missing
            // work order still leaves the new binding committed.
            var work =_workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault(); ;

            // 插入  wks_component
            try
            {
                // Delete-then-insert keeps at most one bound lot per station, work order and part
                // type. A commit needs both calls to report true; otherwise the transaction is
                // rolled back and the binding stays as it was.
                _unitOfWork.BeginTran();
                bool IsDelect = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == lotInfo.v_part_type);
                wks_component wksComponent = new wks_component();
                wksComponent.wks_id = model.v_wks;
                wksComponent.workorder = model.v_wo;
                wksComponent.part_type = lotInfo.v_part_type;
                wksComponent.part_nbr = lotInfo.v_part_nbr;
                wksComponent.lot_nbr = model.v_lot_nbr;
                // New bindings are stored with lot_status 1.
                wksComponent.lot_status = (byte)1;
                bool result= _wksComponentRepository.AddSingleBool(wksComponent);
                if (IsDelect && result)
                {
                    _unitOfWork.CommitTran();
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    response.ErrMsg = "绑定机台工单物料批次失败";
                    return response;
                }

            }
            catch (Exception)
            {
                // Any exception rolls back with the same message as a failed commit; the exception
                // itself is not logged.
                _unitOfWork.RollBackTran();
                response.ErrMsg = "绑定机台工单物料批次失败";
                return response;
            }

            if (work == null)
            {
                response.ErrMsg = $"未获取到工单数据";
                return response;
            }

            // For Supervision orders the part, description and supplier shown come from a lot of
            // the primary part, not the scanned lot. The subquery takes primary_part from the
            // scanned lot's BOM line, so a lot of alternative part P2 whose line names P1 is shown
            // with P1 lot data of the same part type.
            if (work.Order_Type == "Supervision")
            {

                string processSql = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{SqlText(model.v_wo)}'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='{SqlText(model.v_lot_nbr)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{SqlText(model.v_wo)}' and a.lot_nbr='{SqlText(model.v_lot_nbr)}')";

                var data = _packMaterialLotRepository.GetDataBySql(processSql);

                var map = new BaseService<lotGetMode>().ConvertDynamicToDto(data);

                var mapdata = map.FirstOrDefault();

                // No matching primary-part lot is reported as a failure, even though the binding
                // is already committed.
                if (mapdata == null)
                {
                    response.ErrMsg = $"物料批次数据获取失败，请检查!!!";
                    return response;
                }

                // Returns the scanned lot's own quantities and dates with the primary part's
                // identity columns inserted as quoted literals. Those literals go through SqlText
                // because they come from the database.
                string sql1 = $" SELECT a.lot_nbr,a.lot_qty,'"+ SqlText(mapdata.v_p_part_nbr)+ "' part_nbr,c.part_type,\r\n                                        '"+ SqlText(mapdata.v_p_part_desc)+ "' part_desc, '"+ SqlText(mapdata.v_p_supplier_code)+ "' supplier_code,'"+ SqlText(mapdata.v_p_supplier) + "'  supplier, a.orig_batch_nbr,\r\n                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,\r\n                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot\r\n                                         FROM pack_material_lot a\r\n                                       inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code\r\n                                       inner join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr\r\n                                       inner join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type\r\n                                       where a.lot_nbr = '{SqlText(model.v_lot_nbr)}'";
                var data1 = _packMaterialLotRepository.GetDataBySql(sql1);
                response.WoBomlist = data1;
                return response;
            }

            // Other order types show the lot's own part and supplier. Because of the inner joins,
            // a lot missing a supplier, part or part-type record gives an empty WoBomlist rather
            // than an error.
            string sql0 = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             inner join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '{SqlText(model.v_lot_nbr)}'";
            var data0 = _packMaterialLotRepository.GetDataBySql(sql0);
            response.WoBomlist = data0;
            return response;
        }

        /// <summary>
        /// Looks up the description of the module's Module_Color in df_source group MOD_COLOR. The
        /// same fallback text comes back when the color has no match (via SQL ISNULL) and when the
        /// serial is unknown (via the null check below).
        /// </summary>
        public string GetColor(string SerialNo)
        {
            string processSql = $@"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                                    FROM[mes_main].[dbo].[assembly_status] a
                                    left join mes_main.dbo.df_source b
                                    on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                                    where a.serial_nbr = '{SqlText(SerialNo)}'";

            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(processSql);

            var map = new BaseService<ColorData>().ConvertDynamicToDto(data);

            var mapdata = map.FirstOrDefault();  

            return mapdata == null ? "未找到颜色" : mapdata.source_desc;
        }

        /// <summary>
        /// Counts the lots bound to a station and work order.
        /// </summary>
        private int IsWksComponent(string workorder,string wks_id)
        {
            return _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Count;
        }

        /// <summary>
        /// Writes the visit, copies this station's equipment parameters against the new visit id,
        /// and, when allowed, moves the module's process index to process_code. All of this runs in
        /// one transaction; an empty ErrMsg means success.
        /// </summary>
        public LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime, string UserName, string nowProcesss,bool outProcess, string ClassTypeName)
        {
            var response = new LotInfoResponse();

            string processSql = $@" SELECT  a.* FROM dbo.assembly_status a
	                                        left JOIN dbo.New_WorkOrder_info b ON a.workorder=b.workorder
	                                        left JOIN dbo.config_process c ON b.ProcessGroupId=c.process_group_id and c.process_code='{SqlText(process_code)}'
	                                        WHERE a.serial_nbr='{SqlText(SerialNo)}'";
            // The left joins return one row per assembly_status record for the serial; an unknown
            // serial gives 0 rows.
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(processSql);

            // A count of 0 skips the process update below, but the visit and parameter rows are
            // still written.
            int iswo = data.Count;

            // 写入过站表
            trace_workstation_visit modelVisit = new trace_workstation_visit();
            modelVisit.serial_nbr = SerialNo;
            modelVisit.schedule_nbr = v_wo;
            modelVisit.wks_id = wks_id;
            modelVisit.wks_visit_date = DateTime.Now;
            modelVisit.visit_type = "P";
            // Same Convert.ToByte rules as in WksVisitCheck; a bad shift value throws before the
            // transaction starts.
            modelVisit.shift_type = Convert.ToByte(v_shift_type);
            modelVisit.Operator = Operator;
            modelVisit.other_user = "";
            // An empty v_classTime falls back to today's date at midnight: ToLongDateString drops
            // the time and Convert.ToDateTime parses it back, so 14:30 becomes 00:00 of the same
            // day. Otherwise the given text is parsed, and bad text throws outside the try.
            modelVisit.ClassTime = v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime);
            modelVisit.ClassTypeName = ClassTypeName;
            try
            {
                _unitOfWork.BeginTran();
                // The value returned by the save is written as wks_visit_aiid, tying the parameter
                // rows to this visit.
                var achive = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(modelVisit);

                //保存设置参数
                #region 保存工艺设置参数
                string sqlCompont = "insert into [trace_componnet_eqppara]\r\n                                              (wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,\r\n\t\t\t                                    ParaName,StandardValues,CurrentValues)\r\n                                              SELECT  '" + achive + $@"' [wks_visit_aiid]
                                                    ,'{SqlText(SerialNo) }'   serial_nbr
                                                    ,[EqpID] 
                                                    ,'{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'  [wks_visit_date]
                                                    ,[ParaName]
                                                    ,[StandardValues]
                                                    ,[CurrentValues]
                                              FROM [mes_main].[dbo].[df_eqp_paraconfig]  where eqpid='{SqlText(wks_id)}'";
           
                _traceComponnetEqpparaRepository.InsertBySql(sqlCompont);
                #endregion
                //更新组件计划流程数据
                if (iswo !=0 && !outProcess)
                {
                    // If process_code is not in the module's route, the left join leaves c empty
                    // and process_idx and process_code are set to NULL; the statement still
                    // affects the row.
                    string updSqlprocess = $@"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='{SqlText(process_code)}' 
                                      where serial_nbr = '{SqlText(SerialNo)}' ";
                    var resprocessSql = _assemblyStatusRepository.ExecuteSql(updSqlprocess);
                    // Zero affected rows rolls back the visit and parameter inserts as well.
                    if (resprocessSql < 1)
                    {
                        _unitOfWork.RollBackTran();
                        response.ErrMsg = Lang.KH2(20901L, "过站数据录入失败", Array.Empty<string>());
                        return response;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception rolls back everything written so far and logs the full exception
                // text.
                _unitOfWork.RollBackTran();
                this._logger.LogError("组件过站:" + ex.ToString());
                response.ErrMsg = Lang.KH2(20901L, "过站数据录入失败", Array.Empty<string>());
                return response;
            }
            // The commit runs only when the try block finished without an early return.
            _unitOfWork.CommitTran();
            return response;
        }

        /// <summary>
        /// Builds the lot detail rows for every lot bound to the station and work order, using the
        /// same two queries as GetLotInfo, including the primary-part substitution for Supervision
        /// orders. An empty binding list gives an empty result.
        /// </summary>
        public List<object>  GetLotList(string wks_id,string workorder)
        {

            var wo = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();
            // QueryList runs first and the lot numbers are projected from it in memory.
            var lots = _wksComponentRepository.QueryList(s => s.wks_id == wks_id 
                    && s.workorder == workorder).Select(s=>s.lot_nbr);
            var LotList =new List<object>();
            foreach (var lot in lots)
            {
                if (wo.Order_Type == "Supervision")
                {
                    #region 联袂线物料处理

                    string processSql = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{SqlText(workorder)}'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='{SqlText(lot)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{SqlText(workorder)}' and a.lot_nbr='{SqlText(lot)}')";

                    var data = _packMaterialLotRepository.GetDataBySql(processSql);

                    var map = new BaseService<lotGetMode>().ConvertDynamicToDto(data);

                    var mapdata = map.FirstOrDefault();
                    if (mapdata == null)
                    {
                        // A Supervision lot with no matching primary-part lot is left out silently
                        // instead of failing the whole list.
                        continue;
                    }

                    string sql = $@" SELECT a.lot_nbr,a.lot_qty,'" + SqlText(mapdata.v_p_part_nbr) + "' part_nbr,c.part_type,\r\n                                        '" + SqlText(mapdata.v_p_part_desc) + "' part_desc, '" + SqlText(mapdata.v_p_supplier_code) + "' supplier_code,'" + SqlText(mapdata.v_p_supplier) + "'  supplier, a.orig_batch_nbr,\r\n                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,\r\n                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot\r\n                                         FROM pack_material_lot a\r\n                                       inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code\r\n                                       inner join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr\r\n                                       inner join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type\r\n                                       where a.lot_nbr = '{SqlText(lot)}'";
                    var datasql = _packMaterialLotRepository.GetDataBySql(sql);
                    // Union drops rows that compare equal under the row objects' own equality,
                    // then ToList rebuilds the list on each pass.
                    LotList = LotList.Union(datasql).ToList();

                    #endregion
                }
                else
                {
                    string sql = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             inner join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '{SqlText(lot)}'";
                    var data = _packMaterialLotRepository.GetDataBySql(sql);
                    LotList = LotList.Union(data).ToList() ;
                }
            }
           
            return LotList;
        }

        /// <summary>
        /// Returns the equipment parameter records for the station as plain objects; the list is
        /// empty when none are configured.
        /// </summary>
        public List<object> GetEqpConfig(string wks_id)
        {
            var eqpIndicator = _dfEquipmentParamRepository.QueryList(s=>s.EqpID== wks_id);
            var response = new List<object>();
            foreach (var data in eqpIndicator)
            {
                response.Add(data);
            }
            return response;
        }

        /// <summary>
        /// Runs the same time-window check as WksVisitCheck, but on a work order, area and previous
        /// process type supplied by the caller. It returns null when the module may pass, otherwise
        /// the message text. An overdue module is held with the same three writes.
        /// </summary>
        public string CheckPassQtime(string serialNo, string workorder, string area_code,string wksId, string last_wks_type)
        {
            var sql = $@"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time,ISNULL(a.time_last,b.time_last) v_time_last
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='{SqlText(workorder)}' and a.wks_type='{SqlText(last_wks_type)}' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='{SqlText(area_code)}' and b.wks_type='{SqlText(last_wks_type)}' and b.active_flag='Y'
	                                where c.serial_nbr='{SqlText(serialNo)}'";

            // Query<T> maps the result directly to ConstraintMode, replacing the
            // ConvertDynamicToDto step used in WksVisitCheck.
            var Constraint = _assemblyStatusRepository.Query<ConstraintMode>(sql).FirstOrDefault();
            if (Constraint != null)
            {
                if (Constraint.v_constraint_time != null && Constraint.v_constraint_type != null)
                {
                    var sqlpass = $@"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='{SqlText(last_wks_type)}'
			                            WHERE a.serial_nbr='{SqlText(serialNo)}'  ORDER by aiid DESC";
                    // Takes the newest visit (highest aiid) at any station of the given process
                    // type; no visit means refusal.
                    var time = _traceWorkstationVisitRepository.Query<TimeMode>(sqlpass).FirstOrDefault();

                    if (time == null)
                    {
                        return Lang.KH2(130985L, "组件【{0}】过站失败，未检测到【{1}】过站时间", new string[] { serialNo, last_wks_type });
                    }

                    if (Constraint.v_constraint_time > 0)
                    {
                        // Strict comparison again: with a minimum of 45 minutes, a span of 44 is
                        // refused and 45 passes.
                        if (time.v_time_span < Constraint.v_constraint_time)
                        {
                            return Lang.KH2(132210L, "组件【{0}】QTime时间不足，当前是【{1}】分钟!!!", new string[] { serialNo, time.v_time_span.ToString() });
                        }
                    }
                    if (Constraint.v_time_last > 0)
                    {
                        // A span above time_last holds the module, and a message is returned
                        // whether or not the hold writes succeed.
                        if (time.v_time_span > Constraint.v_time_last)
                        {
                            string id = Guid.NewGuid().ToString();

                            string sqlDefect = $@"INSERT INTO [dbo].[defects]( [serial_nbr], [wks_id], [create_date], [remark], [defect_position], [according_std], [operator], [process_code], [process_code_desc], [defect_cell_qty], [Mark], [UniqueId],defect_type_id) VALUES 
                                       ( '{SqlText(serialNo)}', '{SqlText(wksId)}', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', '超时扣留', NULL, NULL, '', '', '超时扣留', 0, NULL, '{id}',0);";
                            var resDefect = _defectRepository.ExecuteSql(sqlDefect);
                            string sqlVisit = $@"INSERT INTO [dbo].[qc_visit]( [serial_nbr], [schedule_nbr], [serial_status], [create_date], [visit_type], [operator], [wks_id], [MendingOperator], [exterior_grade], [Mark], [ReworkPorcessCode], [el_grade], [UniqueId]) VALUES 
                                        ( '{SqlText(serialNo)}',  '{SqlText(workorder)}', 'H',  '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', 'H',null, '{SqlText(wksId)}', NULL, NULL, '超时扣留', NULL, NULL, '{id}');";
                            var resVisit = _qcVisitRepository.ExecuteSql(sqlVisit);
                            string processUpdSql = $"UPDATE [dbo].[assembly_status] SET serial_status='H',last_update='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'  where serial_nbr='{SqlText(serialNo)}'";
                            var resprocessSql = _assemblyStatusRepository.ExecuteSql(processUpdSql);
                            if (resDefect < 1 || resVisit < 1 || resprocessSql < 1)
                            {
                                return Lang.KH2(132193L, "条码组件【{0}】扣留失败,QTime超过最长过站时间，当前是 【{1}】分钟!!!", new string[] { serialNo, time.v_time_span.ToString() });
                            }
                            return Lang.KH2(130984L, "组件【{0}】QTime超过最长过站时间，当前是【{1}】分钟!!!", new string[] { serialNo, time.v_time_span.ToString() });
                        }
                    }
                }

            }
            // Reached when no window is configured or the span lies within it.
            return null;
        }
        /// <summary>
        /// 校验组件过站
        /// </summary>
        /// <param name="bomList"></param>
        /// <param name="lotList"></param>
        /// <returns></returns>
        public bool CheckLotIsadequate(List<object> bomList, List<object> lotList)
        {
            var bomLists = new BaseService<BomListDto>().ConvertDynamicToDto(bomList);
            var lotLists = new BaseService<LotListDto>().ConvertDynamicToDto(lotList);

            // The per-type count is computed, but only the presence of each part type is tested
            // against the lots.
            var result = bomLists.GroupBy(s => s.part_type).Select(s => new { name = s.Key, val = s.Count() });
            foreach (var item in result)
            {
                var v = lotLists.FindAll(s => s.part_type == item.name);
                if (v.Count < 1)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
