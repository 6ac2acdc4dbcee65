/*
 * Validates and records a serial number's pass through a lamination (pressure) workstation, and
 * manages the material lots bound to that workstation and work order. WksVisitCheck reads the
 * serial's status, its next routing step and any Q-time limits. When the next step differs from
 * this workstation's process, it inserts an automatic lamination visit and reports that through
 * outProcess. PasssStationLot writes the trace_workstation_visit row and copies equipment
 * parameters. It advances the serial's process index only when outProcess is false. GetLotInfo
 * binds a scanned lot after checking it against the work order and MBOM, and GetLotList, GetWoBom
 * and CheckLotIsadequate read back and compare BOM and lot data. Queries are interpolated SQL
 * strings in which quoted text values pass through SqlText, and results are mapped to DTOs with
 * BaseService.ConvertDynamicToDto.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Services.IService.IMaterial;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// Keeps no mutable state of its own beyond the injected repositories. The shared unit of work
    /// is where GetLotInfo and PasssStationLot open, commit and roll back their transactions.
    /// </summary>
    public class PressureService : IPressureService
    {
        private readonly ILogger<PressureService> _logger;
        /// <summary>
        /// Shared with the repositories. BeginTran must be followed by exactly one CommitTran or
        /// RollBackTran on every path, which is why each early exit inside a transaction rolls back
        /// first.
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
        private readonly IDfEquipmentParamRepository _dfEquipmentParamRepository;
        private readonly IDefectRepository _defectRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IProductSettingService _productSettingService;

        /// <summary>
        /// Only stores each dependency in its field and performs no null checks, so a missing
        /// registration surfaces later as a NullReferenceException at the first use.
        /// </summary>
        public PressureService(ILogger<PressureService> logger, IUnitOfWork unitOfWork, IAssemblyStatusRepository assemblyStatusRepository, ICfgProcessRepository cfgProcessRepository, ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository, ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IPackMaterialLotRepository packMaterialLotRepository, ICfgBomMfgRepository cfgBomMfgRepository, IWorkOrderRepository workOrderRepository, IDfInstanceAttributeRepository dfInstanceAttributeRepository, IWksComponentRepository wksComponentRepository,
            IConfigWorkstationAttributeRepository configWorkstationAttributeRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository, ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository, IDefectRepository defectRepository, IQcVisitRepository qcVisitRepository, IDfShiftTypeRepository dfShiftTypeRepository, IDfEquipmentParamRepository dfEquipmentParamRepository, IProductSettingService productSettingService)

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
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: O'Neil
        /// becomes O''Neil. Null stays null, and C# interpolation renders null as empty text, so
        /// '{SqlText(null)}' becomes ''. It only has effect where the result is placed between
        /// quotes.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Runs its checks in a fixed order and stops at the first failure, setting VErrorMsg and
        /// returning. A response with no VErrorMsg means the serial may pass, with VWo and
        /// nextProcess filled. outProcess is true only when a lamination auto-visit row was
        /// actually inserted.
        /// </summary>
        public CheckResponse WksVisitCheck(string serialNo, string wksId, string shift_type, string oper, out bool outProcess)
        {
            // An out parameter must be assigned before any return, so it is cleared first. Every
            // early return therefore leaves it false.
            outProcess = false;
            CheckResponse response = new CheckResponse();
            //check数据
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
            
            // The left joins keep the serial row even when its work order, product or customer is
            // missing. Such gaps appear as null columns, and the routing check below catches a
            // null process group.
            var res = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);

            var item = new BaseService<CkeckDateMode>().ConvertDynamicToDto(res).FirstOrDefault();
            // No row at all means the serial number is not in assembly_status.
            if (item == null)
            {
                response.VErrorMsg = Lang.KH2(20896L, "未找到组件【{0}】数据，请检查!!!", new string[]
                {
                    serialNo
                });
                return response;
            }
            // A row can exist with a null or empty status, so that case is reported separately
            // from the missing-row case.
            if (string.IsNullOrEmpty(item.v_serial_status))
            {
                response.VErrorMsg = Lang.KH2(20897L, "组件序列号组件【{0}】不存在，请检查!!!", new string[]
                {
                    serialNo
                });
                return response;
            }

            // Only status G passes, plus H when Config.ControlPassH is on. For example, status H
            // with the flag off, or any other letter, is rejected, and the current status is shown
            // in the message.
            if (item.v_serial_status != "G")
            {
                if (!(item.v_serial_status == "H" && Config.ControlPassH))
                {
                    response.VErrorMsg = Lang.KH2(20908L, "组件【{0}】当前状态为: 【{1}】, 不允许过站！", new string[]
                    {
                        serialNo,
                        item.v_serial_status
                    });
                    return response;
                }
            }

            // Without a process group the routing query below cannot be built, because the group
            // id is inserted into it unquoted.
            if (string.IsNullOrEmpty(item.v_process_group_id))
            {
                response.VErrorMsg = Lang.KH2(131603L, "没有找到工艺路线配置信息，请检查!!!", Array.Empty<string>());
                return response;
            }
            // Set before the routing checks, so even a later error response still carries the
            // serial's work order.
            response.VWo = item.v_wo;
            //查询流程下一站点信息
            string sql2 = $@"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
                                         f.descriptions now_process_desc,
		                                 h.process_code v_last_wks_type,
                                         i.process_code front_process
	                            FROM mes_main.dbo.config_process d
	                            left join mes_main.dbo.df_processes e on d.process_code=e.process_code
	                            right join mes_main.dbo.config_workstation g on g.wks_id='{SqlText(wksId)}'
	                            left join mes_main.dbo.config_process h on h.process_group_id = {item.v_process_group_id} and  {item.v_current_process_idx} = h.process_idx
	                            left join mes_main.dbo.df_processes f on h.process_code=f.process_code
                                left join mes_main.dbo.config_process i on i.process_group_id = {item.v_process_group_id} and  {item.v_current_process_idx}-1 = i.process_idx
	                            where d.process_group_id = {item.v_process_group_id} and {item.v_current_process_idx} + 1 = d.process_idx";

            // The query reads the routing step at current index + 1 as the next step, the step at
            // the current index as the last step, and the step at index - 1 as front_process. It
            // also reads this workstation's own process code as the visited type. Example: current
            // index 3 in group 12 gives next = step 4 and last = step 3.
            var list = _cfgProcessRepository.GetDataBySql(sql2);

            var nextProcess = new BaseService<ConfigMode>().ConvertDynamicToDto(list).FirstOrDefault();
            // No row means no step exists after the current index, so the serial is past the end
            // of its routing.
            if (nextProcess == null)
            {
                response.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", new string[]
                {
                    serialNo
                });
                return response;
            }

            // A row may come back with an empty next process code. That is treated the same as a
            // missing step, with the same message.
            if (string.IsNullOrEmpty(nextProcess.v_next_wks_type))
            {
                response.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", new string[]
                {
                    serialNo
                });
                return response;
            }

            response.nextProcess = nextProcess.v_next_wks_type;

            trace_workstation_laminate_auto traceWorkstationLaminateAuto = null;
            // When the next routing step is not this workstation's process, the pass is handled as
            // an automatic lamination visit. If the serial already has such a record (aiid > 0),
            // it has already moved on, and the next step's description is shown as its current
            // station.
            if (nextProcess.v_next_wks_type != nextProcess.v_visited_wks_type)
            {
                trace_workstation_laminate_auto checkData = _traceWorkstationLaminateAutoRepository.GetCheckDataBySer(serialNo);
                if (checkData != null && checkData.aiid > 0L)
                {
                    response.VErrorMsg = Lang.KH2(20909L, "组件序列号【{0}】已不在层压站点，当前站点为: 【{1}】, 请检查!!!", new string[]
                    {
                        serialNo,
                        nextProcess.v_next_wks_type_desc
                    });
                    return response;
                }

                //层压过站
                traceWorkstationLaminateAuto = new trace_workstation_laminate_auto();
                // The record is only built here. It is inserted after the Q-time checks, so
                // nothing is written for a serial that fails them.
                traceWorkstationLaminateAuto.wks_visit_date = DateTime.Now;
                traceWorkstationLaminateAuto.serial_nbr = serialNo;
                traceWorkstationLaminateAuto.schedule_nbr = item.v_wo;
                // Convert.ToByte returns 0 for a null string and throws on non-numeric text or
                // values above 255. Such an exception is not caught in this method.
                traceWorkstationLaminateAuto.shift_type = Convert.ToByte(shift_type);
                traceWorkstationLaminateAuto.scanner_id = "";
                traceWorkstationLaminateAuto.wks_id = wksId;
                traceWorkstationLaminateAuto.Operator = oper;
                traceWorkstationLaminateAuto.visit_type = "P";
            }

            // A work-order-specific constraint row wins over the area-level one, column by column,
            // through ISNULL. Both require active_flag Y and match the last step's process.
            // Because assembly_status drives the query, a row comes back even when neither
            // constraint exists, with all three values null.
            string sql3 = $@"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time,ISNULL(a.time_last,b.time_last) v_time_last
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='{SqlText(item.v_wo)}' and a.wks_type='{SqlText(nextProcess.v_last_wks_type)}' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='{SqlText(item.v_area_code)}' and b.wks_type='{SqlText(nextProcess.v_last_wks_type)}' and b.active_flag='Y'
	                                where c.serial_nbr='{SqlText(serialNo)}'";
            // CHECK 
            var res2 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql3);

            var info = new BaseService<ConstraintMode>().ConvertDynamicToDto(res2).FirstOrDefault();
            // Q-time is checked only when both the constraint time and the constraint type are
            // present. A null time_last is allowed and simply disables the maximum check.
            if (info != null && info.v_constraint_time != null && info.v_constraint_type != null)
            {

                // Minutes since the serial's newest visit at any workstation of the last step's
                // process. ORDER BY aiid DESC with TOP 1 picks the latest visit.
                string sql4 = $@"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='{SqlText(nextProcess.v_last_wks_type)}'
			                            WHERE a.serial_nbr='{SqlText(serialNo)}'  ORDER by aiid DESC";
                var res3 = _traceWorkstationVisitRepository.GetDataBySql(sql4);
                var time = new BaseService<TimeMode>().ConvertDynamicToDto(res3).FirstOrDefault();
                // A constraint exists but the serial has no recorded visit at the last step, so
                // elapsed time cannot be measured and the pass is refused.
                if (time == null)
                {
                    response.VErrorMsg = Lang.KH2(130985L, "组件【{0}】过站失败，未检测到【{1}】过站时间", new string[]
                    {
                        serialNo,
                        nextProcess.v_last_wks_type
                    });
                    return response;
                }
                // Minimum wait. With constraint_time 30 and a span of 20 minutes, the pass is
                // refused with the value 20. A constraint_time of 0 disables this check.
                if (info.v_constraint_time > 0 && time.v_time_span < info.v_constraint_time)
                {
                    response.VErrorMsg = Lang.KH2(132029L, "QTime时间不足，当前是【{0}】分钟!!!", new string[]
                    {
                        time.v_time_span.ToString()
                    });
                    return response;
                }
                // Maximum wait. With time_last 120 and a span of 150, the serial is put on hold
                // instead of passing. A time_last of 0 or null disables this check.
                if (info.v_time_last > 0 && time.v_time_span > info.v_time_last)
                {
                    // The same id goes into both the defect row and the qc_visit row, which links
                    // the two hold records.
                    string uniqueId = Guid.NewGuid().ToString();
                    var defect = $@"INSERT INTO [dbo].[defects]( [serial_nbr], [wks_id], [create_date], [remark], [defect_position], [according_std], [operator], [process_code], [process_code_desc], [defect_cell_qty], [Mark], [UniqueId],defect_type_id) VALUES 
                                       ( '{SqlText(serialNo)}', '{SqlText(wksId)}', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', '超时扣留', NULL, NULL, '', '', '超时扣留', 0, NULL, '{uniqueId}',0);";
                    // The defect row, the qc_visit row and the status update to H run as three
                    // separate statements in this order. Each statement's affected-row count is
                    // checked together afterwards.
                    var returnDef = _defectRepository.ExecuteSql(defect);
                    var qc = $@"INSERT INTO [dbo].[qc_visit]( [serial_nbr], [schedule_nbr], [serial_status], [create_date], [visit_type], [operator], [wks_id], [MendingOperator], [exterior_grade], [Mark], [ReworkPorcessCode], [el_grade], [UniqueId]) VALUES 
                                        ( '{SqlText(serialNo)}',  '{SqlText(item.v_wo)}', 'H',  '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', 'H',null, '{SqlText(wksId)}', NULL, NULL, '超时扣留', NULL, NULL, '{uniqueId}');";
                    var returnQc = _qcVisitRepository.ExecuteSql(qc);
                    var as1 = $@"UPDATE [dbo].[assembly_status] SET serial_status='H',last_update='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'  where serial_nbr='{SqlText(serialNo)}'";
                    var returnAs = _assemblyStatusRepository.ExecuteSql(as1);
                    // If any of the three statements affected no rows, the message says the hold
                    // failed. Otherwise it says the limit was exceeded. In both cases the serial
                    // does not pass.
                    if (returnDef < 1 || returnQc < 1 || returnAs < 1)
                    {
                        response.VErrorMsg = Lang.KH2(130982L, "条码组件【{0}】扣留失败,QTime超过最长过站时间，当前是【{1}】分钟!!!", new string[] {
                        serialNo,time.v_time_span.ToString()
                    });
                        return response;
                    }
                    response.VErrorMsg = Lang.KH2(132030L, "QTime超过最长过站时间，当前是 【{0}】分钟!!!", new string[] {
                    time.v_time_span.ToString()});
                    return response;
                }

            }
            // 层压过站记录在所有检查通过后才写入
            if (traceWorkstationLaminateAuto != null)
            {
                // PasssStationLot skips its process index update when it is given true for
                // outProcess, so this flag changes how that later call behaves.
                if (_traceWorkstationLaminateAutoRepository.AddSingleBool(traceWorkstationLaminateAuto))
                {
                    outProcess = true;
                }
                else
                {
                    response.VErrorMsg = Lang.KH2(20910L, "组件序列号【{0}】录入层压过站失败!!!", new string[]
                    {
                        serialNo
                    });
                    return response;
                }
            }

            return response;
        }

        /// <summary>
        /// Returns the BOM lines for the serial's work order at one process code. LH lists,
        /// comma-separated, the lots of that part and work order whose lot_qty_remaining still
        /// covers serial_requirement. STUFF(... FOR XML PATH('')) builds ",L1,L2" and drops the
        /// first character, giving "L1,L2". PartialVolume, balance, lot_qty and llfx are constant
        /// columns (null or 0.00). The GROUP BY collapses rows duplicated by the joins.
        /// </summary>
        public List<dynamic> GetWoBom(string SerialNo, string ProcessCode)
        {
            string sql = $@"SELECT b.workorder,c.bom_part_nbr,d.descriptions part_desc,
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
            // Returns the rows as raw dynamic objects. An unknown serial or process code yields an
            // empty list.
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }
        /// <summary>
        /// 获取BOM中的物料批次信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            LotInfoResponse response = new LotInfoResponse();
            var sql = $@"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                    WHERE a.lot_nbr='{SqlText(model.v_lot_nbr)}'";
            // The inner join on master_part means a lot whose part is not in master_part returns
            // no row, and that is reported as missing basic lot info.
            var res = _packMaterialLotRepository.GetDataBySql(sql);

            var newList = new BaseService<LotInfo>().ConvertDynamicToDto(res);
            var item = newList.FirstOrDefault();
            if (item == null)
            {
                response.ErrMsg = "未获取到批次基本信息";
                return response;
            }

            // Guards a returned row with an empty part number separately from the no-row case.
            if (string.IsNullOrEmpty(item.v_part_nbr))
            {
                response.ErrMsg = "未找到该批次物料, 请检查!!!";
                return response;
            }

            // Plain string equality, so case and whitespace differences count as a mismatch.
            if (item.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = $"物料工单[{item.v_lot_wo}]与组件工单[{model.v_wo}]不符，请检查!!!";
                return response;
            }

            // Both quantities must be present, and the remainder must cover one unit's
            // requirement. For example, remaining 5 with requirement 6 fails, and a null on either
            // side also fails.
            if (!(item.v_lot_qty_remaining != null && item.v_serial_requirement != null && item.v_lot_qty_remaining >= item.v_serial_requirement))
            {
                response.ErrMsg = "物料数量不足，请更换批次!!!";
                return response;
            }

            // The lot's part must appear in the manufacturing BOM of that work order for the
            // requested process code.
            if (_cfgBomMfgRepository.GetBomMfgByWo(item.v_lot_wo, item.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = "物料与MBOM不符，请检查!!!";
                return response;
            }
            
            // Fetched before binding, but its null check comes after the transaction. The binding
            // is therefore committed before a missing work order is reported.
            var wo = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();

            try
            {
                // Replaces the binding: every existing row for this workstation, work order and
                // part type is deleted, then the new lot is inserted. This leaves one bound lot
                // per part type. The commit happens only when both Delete and AddSingleBool report
                // true.
                _unitOfWork.BeginTran();

                var del = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == item.v_part_type);

                wks_component wksComponent = new wks_component();
                wksComponent.wks_id = model.v_wks;
                wksComponent.workorder = model.v_wo;
                wksComponent.part_type = item.v_part_type;
                wksComponent.part_nbr = item.v_part_nbr;
                wksComponent.lot_nbr = model.v_lot_nbr;
                wksComponent.lot_status = 1;

                var insert = _wksComponentRepository.AddSingleBool(wksComponent);           

                if (del && insert)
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
                _unitOfWork.RollBackTran();
                response.ErrMsg = "绑定机台工单物料批次失败";
                return response;
            }

            if (wo == null)
            {
                response.ErrMsg = "未获取到工单数据";
                return response;
            }
            // For Supervision orders, the returned lot row shows the primary BOM part's number,
            // description and supplier instead of the scanned lot's own. The primary part is found
            // as the lot in this work order whose part is the scanned lot's primary_part, has the
            // same part type, and is marked is_primary 1 in the BOM.
            if(wo.Order_Type == "Supervision")
            {
                string wlSql = $@"  select  a.part_nbr v_p_part_nbr,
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
                var wlRes = _packMaterialLotRepository.GetDataBySql(wlSql);
                var wlInfo = new BaseService<lotGetMode>().ConvertDynamicToDto(wlRes).FirstOrDefault();
                // No matching primary-part lot ends with an error. The workstation binding made
                // above remains committed.
                if (wlInfo == null)
                {
                    response.ErrMsg = "物料批次数据获取失败，请检查!!!";
                    return response;
                }
                // Same columns and joins as the non-Supervision query below. The part and supplier
                // fields are replaced by the primary-part values found above, while quantities,
                // dates and work order still come from the scanned lot.
                var wlGetSql = $@" SELECT a.lot_nbr,a.lot_qty,'{SqlText(wlInfo.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{SqlText(wlInfo.v_p_part_desc)}' part_desc, '{SqlText(wlInfo.v_p_supplier_code)}' supplier_code,'{SqlText(wlInfo.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       inner join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       inner join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '{SqlText(model.v_lot_nbr)}'";
                var wlGetRes = _packMaterialLotRepository.GetDataBySql(wlGetSql);
                response.WoBomlist = wlGetRes;
                return response;
            }
            // Detailed lot row for normal orders. The inner joins on supplier, part and part type
            // drop the lot if any of them is missing, which returns an empty WoBomlist rather than
            // an error.
            string sql2 = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             inner join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '{SqlText(model.v_lot_nbr)}'";
            var res2 = _packMaterialLotRepository.GetDataBySql(sql2);
            response.WoBomlist = res2;
            return response;
            
        }

        /// <summary>
        /// Maps the serial's Module_Color through df_source entries of group MOD_COLOR. A serial
        /// with no matching color gets the placeholder text from ISNULL. An unknown serial returns
        /// no row, so the method returns null.
        /// </summary>
        public string GetColor(string SerialNo)
        {
            var sql = $@"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                                    FROM[mes_main].[dbo].[assembly_status] a
                                    left join mes_main.dbo.df_source b
                                    on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                                    where a.serial_nbr = '{SqlText(SerialNo)}'";
            var res = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            return new BaseService<ColorData>().ConvertDynamicToDto(res).FirstOrDefault()?.source_desc;
        }

        /// <summary>
        /// Counts the lots bound to this workstation and work order in wks_component. Zero means
        /// nothing is bound.
        /// </summary>
        private int IsWksComponent(string workorder, string wks_id)
        {
            var res = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder);
            return res.Count;
        }

        /// <summary>
        /// Records the serial's visit and, unless outProcess is true, moves its routing position to
        /// process_code, all in one transaction. An empty ErrMsg in the response means success.
        /// </summary>
        public LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime, string UserName, string nowProcesss, bool outProcess,string ClassTypeName)
        {
            LotInfoResponse response = new LotInfoResponse();
            string sql = $@" SELECT  a.* FROM dbo.assembly_status a
	                                        left JOIN dbo.New_WorkOrder_info b ON a.workorder=b.workorder
	                                        left JOIN dbo.config_process c ON b.ProcessGroupId=c.process_group_id and c.process_code='{SqlText(process_code)}'
	                                        WHERE a.serial_nbr='{SqlText(SerialNo)}'";
            // The left joins keep the serial row whether or not routing data exists, so the count
            // is nonzero whenever the serial is in assembly_status. That count decides whether the
            // position update runs.
            int asinfo = _assemblyStatusRepository.GetAssemblyStatusBySql(sql).Count;
            trace_workstation_visit traceData = new trace_workstation_visit();
            traceData.serial_nbr = SerialNo;
            traceData.schedule_nbr = v_wo;
            traceData.wks_id = wks_id;
            traceData.wks_visit_date = DateTime.Now;
            traceData.visit_type = "P";
            traceData.shift_type = Convert.ToByte(v_shift_type);
            traceData.Operator = Operator;
            traceData.other_user = "";
            // When the value is empty, the current date is turned into a long date string and
            // parsed back, giving today at midnight. Otherwise the given text is parsed. Like
            // Convert.ToByte above, a parse failure throws before the try block, so no transaction
            // is open yet.
            traceData.ClassTime = new DateTime?(v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime));
            traceData.ClassTypeName = ClassTypeName;

            try
            {
                _unitOfWork.BeginTran();

                // Its return value is written into every copied parameter row as wks_visit_aiid.
                // This ties the parameter snapshot to this visit.
                var returnres = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(traceData);

                string sql2 = $@"insert into [trace_componnet_eqppara]
                                              (wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,
			                                    ParaName,StandardValues,CurrentValues)
                                              SELECT  '{returnres.ToString()}' [wks_visit_aiid]
                                                    ,'{SqlText(SerialNo)}'   serial_nbr
                                                    ,[EqpID] 
                                                    ,'{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'  [wks_visit_date]
                                                    ,[ParaName]
                                                    ,[StandardValues]
                                                    ,[CurrentValues]
                                              FROM [mes_main].[dbo].[df_eqp_paraconfig]  where eqpid='{SqlText(wks_id)}'";

                // Copies every df_eqp_paraconfig row whose eqpid equals this workstation id,
                // stamped with the serial and the current time. A workstation with no configured
                // parameters inserts nothing, and the insert's result is not checked.
                _traceComponnetEqpparaRepository.InsertBySql(sql2);

                // The position update is skipped for an unknown serial, and also when
                // WksVisitCheck already inserted a lamination auto-visit.
                if (asinfo != 0 && !outProcess )
                {
                    
                    // UPDATE ... FROM joins the serial's work order to its routing group and
                    // copies process_idx and process_code from the step whose code equals
                    // process_code.
                    string Sql3 = $@"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='{SqlText(process_code)}' 
                                      where serial_nbr = '{SqlText(SerialNo)}' ";

                   // Zero affected rows means the serial row was not updated, so the visit and
                   // parameter rows are rolled back as well.
                   if( _assemblyStatusRepository.ExecuteSql(Sql3) < 1)
                    {
                        _unitOfWork.RollBackTran();
                        response.ErrMsg = Lang.KH2(20901L, "过站数据录入失败",  Array.Empty<string>());
                        return response;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception, then rolls back so that no partial visit or parameter
                // rows remain.
                _unitOfWork.RollBackTran();
                _logger.LogError("组件过站:" + ex.ToString(), Array.Empty<object>());
                response.ErrMsg = Lang.KH2(20901L, "过站数据录入失败",  Array.Empty<string>());
                return response;
            }
            // Reached only when every step succeeded or was skipped. This is the single commit
            // point.
            _unitOfWork.CommitTran();


            return response;
        }

        /// <summary>
        /// For each lot bound to this workstation and work order, it runs the same detail queries
        /// as the end of GetLotInfo and collects all the rows. No bound lots gives an empty list.
        /// </summary>
        public List<dynamic> GetLotList(string wks_id, string workorder)
        {
            var wo = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();
            var lotNbrs = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Select(s => s.lot_nbr);

            List<dynamic> lotRows = new List<dynamic>();

            foreach (var lotNbr in lotNbrs)
            {
                // The order type is the same for every lot. It selects the Supervision path, where
                // part and supplier fields are taken from the primary BOM part.
                if (wo.Order_Type == "Supervision")
                {
                    string wlSql = $@"  select  a.part_nbr v_p_part_nbr,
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
                                    where a.lot_nbr ='{SqlText(lotNbr)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{SqlText(workorder)}' and a.lot_nbr='{SqlText(lotNbr)}')";
                    var wlRes = _packMaterialLotRepository.GetDataBySql(wlSql);
                    var wlInfo = new BaseService<lotGetMode>().ConvertDynamicToDto(wlRes).FirstOrDefault();
                    if (wlInfo == null)
                    {
                        // Unlike GetLotInfo, a lot with no matching primary-part lot is skipped
                        // silently rather than reported.
                        continue;
                    }
                    string wlGetSql = $@" SELECT a.lot_nbr,a.lot_qty,'{SqlText(wlInfo.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{SqlText(wlInfo.v_p_part_desc)}' part_desc, '{SqlText(wlInfo.v_p_supplier_code)}' supplier_code,'{SqlText(wlInfo.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       inner join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       inner join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '{SqlText(lotNbr)}'";
                    var wlGetRes = _packMaterialLotRepository.GetDataBySql(wlGetSql);
                    // Union with ToList builds a new list each time, adding this lot's rows after
                    // those collected so far.
                    lotRows = lotRows.Union(wlGetRes).ToList();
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
                                             where a.lot_nbr= '{SqlText(lotNbr)}'";
                    var res = _packMaterialLotRepository.GetDataBySql(sql);
                    lotRows = lotRows.Union(res).ToList();
                }
            }

            return lotRows;
        }

        public List<dynamic> GetEqpConfig(string wks_id)
        {
            // Entities are copied one by one into a List<dynamic> so the result has the same shape
            // as the other row-returning methods.
            var list = _dfEquipmentParamRepository.QueryList(s => s.EqpID == wks_id);
            List<dynamic> equipmentParams = new List<dynamic>();
            foreach (var cfgEquipmentAttribute in list)
            {
                equipmentParams.Add(cfgEquipmentAttribute);
            }
            return equipmentParams;
        }

        /// <summary>
        /// Runs the same Q-time check as WksVisitCheck, using a work order, area and last process
        /// type supplied by the caller. It returns null when the serial may pass or no constraint
        /// applies, and otherwise returns a message that includes the serial number.
        /// </summary>
        public string CheckPassQtime(string serialNo, string workorder, string area_code, string wksId, string last_wks_type)
        {
            // CHECK 
            var sql3 = $@"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time,ISNULL(a.time_last,b.time_last) v_time_last
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='{SqlText(workorder)}' and a.wks_type='{SqlText(last_wks_type)}' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='{SqlText(area_code)}' and b.wks_type='{SqlText(last_wks_type)}' and b.active_flag='Y'
	                                where c.serial_nbr='{SqlText(serialNo)}'";

            // Query<ConstraintMode> maps the row directly instead of going through
            // ConvertDynamicToDto. The ISNULL priority of work order over area is the same.
            var info = _assemblyStatusRepository.Query<ConstraintMode>(sql3, false).FirstOrDefault();
            if (info != null && info.v_constraint_time != null && info.v_constraint_type != null)
            {

                string sql4 = $@"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='{SqlText(last_wks_type)}'
			                            WHERE a.serial_nbr='{SqlText(serialNo)}'  ORDER by aiid DESC";

                var time = _traceWorkstationVisitRepository.Query<TimeMode>(sql4, false).FirstOrDefault();
                // A constraint exists but no visit at the last step is recorded, so elapsed
                // minutes cannot be measured.
                if (time == null)
                {
                    return Lang.KH2(130985L, "组件【{0}】过站失败，未检测到【{1}】过站时间", new string[]
                    {
                        serialNo,
                        last_wks_type
                    });
                }
                // Minimum wait. A constraint_time of 45 with 10 elapsed minutes returns the
                // insufficient-time message with 10.
                if (info.v_constraint_time > 0 && time.v_time_span < info.v_constraint_time)
                {
                    return Lang.KH2(132210L, "组件【{0}】QTime时间不足，当前是【{1}】分钟!!!", new string[]
                    {
                       serialNo,
                        time.v_time_span.ToString()
                    });
                }

                // Maximum wait. A time_last of 60 with 75 elapsed minutes writes the defect and
                // qc_visit rows and sets the serial's status to H before returning a message.
                if (info.v_time_last > 0 && time.v_time_span > info.v_time_last)
                {
                    string uniqueId = Guid.NewGuid().ToString();
                    var defect = $@"INSERT INTO [dbo].[defects]( [serial_nbr], [wks_id], [create_date], [remark], [defect_position], [according_std], [operator], [process_code], [process_code_desc], [defect_cell_qty], [Mark], [UniqueId],defect_type_id) VALUES 
                                       ( '{SqlText(serialNo)}', '{SqlText(wksId)}', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', '超时扣留', NULL, NULL, '', '', '超时扣留', 0, NULL, '{uniqueId}',0);";
                    var returnDef = _defectRepository.ExecuteSql(defect);
                    var qc = $@"INSERT INTO [dbo].[qc_visit]( [serial_nbr], [schedule_nbr], [serial_status], [create_date], [visit_type], [operator], [wks_id], [MendingOperator], [exterior_grade], [Mark], [ReworkPorcessCode], [el_grade], [UniqueId]) VALUES 
                                        ( '{SqlText(serialNo)}',  '{SqlText(workorder)}', 'H',  '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', 'H',null, '{SqlText(wksId)}', NULL, NULL, '超时扣留', NULL, NULL, '{uniqueId}');";
                    var returnQc = _qcVisitRepository.ExecuteSql(qc);
                    var as1 = $@"UPDATE [dbo].[assembly_status] SET serial_status='H',last_update='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'  where serial_nbr='{SqlText(serialNo)}'";
                    var returnAs = _assemblyStatusRepository.ExecuteSql(as1);
                    // Any statement that affected no rows gives the hold-failed message. Otherwise
                    // the exceeded-time message is returned. Neither case returns null.
                    if (returnDef < 1 || returnQc < 1 || returnAs < 1)
                    {

                        return Lang.KH2(132193L, "条码组件【{0}】扣留失败,QTime超过最长过站时间，当前是 【{1}】分钟!!!", new string[] {
                        serialNo,time.v_time_span.ToString()
                    });
                    }
                    return Lang.KH2(130984L, "组件【{0}】QTime超过最长过站时间，当前是【{1}】分钟!!!", new string[] {
                    serialNo,time.v_time_span.ToString()});
                }

            }

            return null;
        }

        /// <summary>
        /// 校验是否绑定足够的批次
        /// </summary>
        /// <param name="bomList"></param>
        /// <param name="lotList"></param>
        /// <returns></returns>
        public bool CheckLotIsadequate(List<dynamic> bomList, List<dynamic> lotList)
        {
            // Both lists are mapped to typed DTOs, so only the fields those DTOs declare, such as
            // part_type, are used in the comparison.
            var bomList2 = new BaseService<BomListDto>().ConvertDynamicToDto(bomList);
            var lotList2 = new BaseService<LotListDto>().ConvertDynamicToDto(lotList);
            // Each BOM part type counts once, however many BOM lines share it. The count is
            // computed but not compared with the number of lots.
            var bomPartTypes = bomList2.GroupBy(s => s.part_type).Select(s => new
            {
                name = s.Key,
                count = s.Count()
            });

            // Returns false at the first part type with no lot of that type. For example, BOM
            // types A and B with lots only of type A gives false. An empty BOM list passes.
            foreach (var typeInfo in bomPartTypes)
            {
                var lotListInfo = lotList2.FindAll(s => s.part_type == typeInfo.name);
                if (lotListInfo.Count < 1)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
