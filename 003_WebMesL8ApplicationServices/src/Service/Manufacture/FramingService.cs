/*
 * Checks whether a module serial may pass the framing station, binds material lots to a
 * workstation for a work order, and records the pass by writing trace rows, deducting lot
 * quantities and moving the serial to the M45 step of its route. WksVisitCheck validates the
 * serial's status and confirms the scanned station is the next step, then starts an optional
 * background HTTP hook. GetLotInfo validates a scanned lot and, in a transaction, replaces the
 * station's binding for that part type. PasssStationLot uses GetWoBom to list the required part
 * types, fills gaps from auto-fed lots, swaps out short lots, and then runs its writes through one
 * unit-of-work call. FramingVisit is a second pass path built on entity queries, with optional lot
 * merging, that picks one sufficient lot per part type. All hand-built SQL splices user text
 * through EscapeLiteral, and both pass paths can post to a configured hook after success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WebMes_L8.Infrastructure;
using System.Linq;
using AutoMapper;
using Apewer.Source;

using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using Microsoft.Extensions.Logging;
using SqlConnection = Apewer.Source.SqlClient;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// Application service behind IFramingService; it holds no per-call state, so every method
    /// works only from its arguments and the database.
    /// </summary>
    public class FramingService : IFramingService
    {
        /// <summary>
        /// Writes the start and end of each PasssStationLot transaction and the generated trace
        /// SQL.
        /// </summary>
        private readonly ILogger<FramingService> _logger;
        /// <summary>
        /// Provides the transaction calls: BeginTran, CommitTran and RollBackTran in GetLotInfo,
        /// and InTran, which wraps a bool-returning lambda, in both pass paths.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        /// <summary>
        /// Injected and stored but not read by any method shown here.
        /// </summary>
        private readonly ITraceWorkstationLaminateAutoRepository _traceWorkstationLaminateAutoRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly ICfgBomMfgRepository _cfgBomMfgRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IDfInstanceAttributeRepository _dfInstanceAttributeRepository;
        private readonly IWksComponentRepository _wksComponentRepository;
        private readonly IConfigWorkstationAttributeRepository _configWorkstationAttributeRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly ITraceComponnetEqpparaRepository _traceComponnetEqpparaRepository;
        private readonly IDefectRepository _defectRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        /// <summary>
        /// Injected and stored but not read by any method shown here.
        /// </summary>
        private readonly IProductSettingService _productSettingService;
        /// <summary>
        /// Used only by WksVisitCheck, for the Q-time check against the module's current process.
        /// </summary>
        private readonly IPressureService _pressureService;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        /// <summary>
        /// Used by FramingVisit in auto-trace mode to add missing intermediate passes before the
        /// step check is repeated.
        /// </summary>
        private readonly IPassingStationService _passingStationService;

        /// <summary>
        /// Stores each injected dependency as given; there are no null checks, so a missing
        /// registration only fails when that member is first used.
        /// </summary>
        public FramingService(ILogger<FramingService> logger,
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
            ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            IProductSettingService productSettingService,
            IPressureService pressureService,
            IConfigWorkStationRepository configWorkStationRepository,
            IWorkOrderInfoRepository workOrderInfoRepository,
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
            _traceComponnetEqpparaRepository = traceComponnetEqpparaRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _productSettingService = productSettingService;
            _pressureService = pressureService;
            _configWorkStationRepository = configWorkStationRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
            _passingStationService = passingStationService;
        }

        /// <summary>
        /// Returns a CheckResponse whose VErrorMsg carries the first failed rule. When every rule
        /// passes, VWo, Color and nextProcess are filled and VErrorMsg holds whatever text the
        /// Q-time check returned.
        /// </summary>
        public CheckResponse WksVisitCheck(string serialNo, string wksId)
        {
            // Each early return sends back this object with only VErrorMsg set.
            var model = new CheckResponse() { };
            //查询工单，组件品号等信息
            var sql = $@"SELECT 
                            a.workorder v_wo,
                            a.product_code v_product_code,
                            a.process_idx v_current_process_idx,
		                        a.serial_status v_serial_status,
		                        a.pallet_nbr v_pallet_nbr,
		                        d.ProcessGroupId v_process_group_id,
		                        e.freezing_time v_freezing_time,
		                        d.area_code v_area_code,
								isnull(b.source_desc,'未找到颜色') source_desc
	                    FROM assembly_status a
	                    left join New_WorkOrder_info d on d.workorder = a.workorder
	                    left join config_products f on f.product_code=d.product_code
	                    left join mes_level4_iface.dbo.customers e on d.customer=e.cust_id
						left join mes_main.dbo.df_source b on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
	                    where a.serial_nbr='{EscapeLiteral(serialNo)}'";
            // Only the first row is used. Because every join is a left join, a row exists whenever
            // assembly_status has the serial, even if the work order, customer or colour lookups
            // find nothing.
            var obj = _assemblyStatusRepository.Query<CkeckDateMode>(sql).FirstOrDefault();
            if (obj == null)
            {
                model.VErrorMsg = Lang.KH2(20896, "未找到组件【{0}】数据，请检查!!!", serialNo);
                return model;
            }
            // Covers a row whose serial_status is null or empty, which is reported apart from a
            // missing row.
            if (string.IsNullOrEmpty(obj.v_serial_status))
            {
                model.VErrorMsg = Lang.KH2(20897, "组件序列号组件【{0}】不存在，请检查!!!", serialNo);
                return model;
            }
            // Status "G" always passes. Status "H" passes only when Config.ControlPassH is true;
            // for example, "H" with the flag off, or any other status such as "N", returns error
            // 20908 showing that status.
            if (obj.v_serial_status != "G")
            {
                if (obj.v_serial_status != "H" || !Config.ControlPassH)
                {
                    model.VErrorMsg = Lang.KH2(20908, "组件【{0}】当前状态为: 【{1}】, 不允许过站！", serialNo, obj.v_serial_status);
                    return model;
                }
            }
            // The process group comes from the left-joined New_WorkOrder_info, so it is empty when
            // the work order has no info row. It must be present because the next query inserts it
            // as a bare number.
            if (string.IsNullOrEmpty(obj.v_process_group_id))
            {
                model.VErrorMsg = Lang.KH2(20898, "没有找到组件【{0}】工艺路线配置信息，请检查!!!", serialNo);
                return model;
            }
            // The colour falls back to the SQL default text when the serial's Module_Color has no
            // MOD_COLOR entry.
            model.VWo = obj.v_wo;
            model.Color = obj.source_desc;

            // Alias d is the route step at current index + 1 (the next step), h is the current
            // step and i is the previous one. For example, with current index 3, d is step 4, h is
            // step 3 and i is step 2. g is the scanned workstation, and its process_code is
            // compared with d's. The group id and index go in as raw numbers without quotes.
            var q = $@"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
                                         f.descriptions now_process_desc,
		                                 h.process_code v_last_wks_type,
                                         i.process_code front_process
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='{EscapeLiteral(wksId)}'
	                            left join config_process h on h.process_group_id = {obj.v_process_group_id} and  {obj.v_current_process_idx} = h.process_idx
	                            left join df_processes f on h.process_code=f.process_code
                                left join config_process i on i.process_group_id = {obj.v_process_group_id} and  {obj.v_current_process_idx}-1 = i.process_idx
	                            where d.process_group_id = {obj.v_process_group_id} and {obj.v_current_process_idx} + 1 = d.process_idx";
            // No row comes back when the route has no step at current index + 1, because the WHERE
            // clause filters on d.
            var processData = _cfgProcessRepository.Query<ConfigMode>(q).FirstOrDefault();
            if (processData == null)
            {
                model.VErrorMsg = Lang.KH2(20899, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo);
                return model;
            }
            // A next-step row with an empty process code gets the same "beyond route" message as
            // no row at all.
            if (string.IsNullOrEmpty(processData.v_next_wks_type))
            {
                model.VErrorMsg = Lang.KH2(20899, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo);
                return model;
            }
            // The station's process code must equal the next step's code. For example, if the next
            // step is M45 and the station is configured for another code, the call stops and names
            // the step the module should be at.
            if (processData.v_next_wks_type != processData.v_visited_wks_type)
            {
                model.VErrorMsg = Lang.KH2(20916, "此组件未过当前站点，组件【{0}】已不在装框站点，应当在【{1}】】，请检查!!!", serialNo, processData.v_next_wks_type_desc);
                return model;
            }
            model.nextProcess = processData.v_next_wks_type;
            // Passes the current step's code (h), not the next one. The returned string is stored
            // as VErrorMsg, and the method then succeeds or fails only by that text.
            var qtime = _pressureService.CheckPassQtime(serialNo, obj.v_wo, obj.v_area_code, wksId, processData.v_last_wks_type);
            model.VErrorMsg = qtime;

            // Queued after every check has passed, whatever the Q-time result was. It runs after
            // the response is returned, so its outcome never changes the response.
            Apewer.RuntimeUtility.InBackground(() =>
            {
                // Runs only under the "talbefen" profile with a hook URL configured. The pass
                // path's hook below uses the opposite profile condition, so at most one of the two
                // hook styles is active for a given profile.
                if (Config.Profile == "talbefen" && Config.M45HookOk.NotEmpty())
                {
                    string icbcode = "";
                    // Opens its own MesMain connection instead of the repositories. A null cell
                    // becomes "", which skips the call.
                    using (var db = Config.MesMain())
                        icbcode = db.Cell("select icb_ecode from config_workstation where wks_id = '" + EscapeLiteral(wksId) + "'") ?? "";
                    if (icbcode.NotEmpty())
                    {
                        // Substitutes the station's icb code into the {icbcode} placeholder and
                        // sends a GET with a 30 000 ms timeout. The response body is logged
                        // without checking the status.
                        string url = Config.M45HookOk.Replace("{icbcode}", icbcode);
                        var response = Apewer.NetworkUtility.HttpGet(url, 30 * 1000);

                        var result = response.ResponseData.Text();
                        Apewer.Logger.Write("装框钩子", "OK", result);
                    }
                }
            });
            return model;
        }

        /// <summary>
        /// 装框过站，获取工单BOM数据
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="ProcessCode"></param>
        /// <returns></returns>
        public List<object> GetWoBom(string SerialNo, string ProcessCode)
        {
            // Returns one row per BOM part of the serial's work order at the given process code;
            // if no BOM rows match, the list is empty. LH is a comma list of that work order's
            // lots for the part that still hold at least one unit's requirement. FOR XML PATH
            // builds ",L1,L2" and STUFF removes the first character, leaving "L1,L2".
            // PartialVolume, balance, lot_qty and llfx are fixed placeholder columns that callers
            // fill in.
            var q = $@"SELECT b.workorder,c.bom_part_nbr,d.descriptions part_desc,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc
                                  ,isnull(c.real_nbr,0) real_nbr,isnull(c.orig_batch_nbr,'') orig_batch_nbr,isnull(f.LH,'') LH
                                  ,null as PartialVolume,null as balance,null as lot_qty,0.00 as llfx
                                  FROM assembly_status e
                                  left join wo_mfg b
                                  on e.workorder=b.workorder
                                  left join mes_main.dbo.config_bom_mfg c
                                  on c.workorder=b.workorder
                                  and c.product_code=b.product_code
                                  left join mes_level4_iface.dbo.master_part d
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
                                  where e.serial_nbr='{EscapeLiteral(SerialNo)}' and c.process_code='{EscapeLiteral(ProcessCode)}'
                                  group by b.workorder,c.bom_part_nbr,d.descriptions,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc,c.real_nbr,c.orig_batch_nbr
                                  ,f.LH";
            // PasssStationLot relies on this result to decide which part types a pass must cover.
            return _assemblyStatusRepository.GetAssemblyStatusBySql(q);
        }

        /// <summary>
        /// 获取工单批次信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            // On failure only ErrMsg is set. On success WoBomlist holds the lot's detail rows. The
            // station binding is written before the work-order check and before those rows are
            // built.
            var res = new LotInfoResponse();
            // Matches the lot by both lot number and the module's work order, so a lot belonging
            // to another work order returns no row and fails the first check.
            var sql = $@"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   left join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                    WHERE a.lot_nbr='{EscapeLiteral(model.v_lot_nbr)}' and a.workorder = '{EscapeLiteral(model.v_wo)}'";
            var result = _packMaterialLotRepository.GetDataBySql(sql);
            // Maps the dynamic rows to LotInfo so the quantity fields can be compared as typed
            // values.
            var lots = new BaseService<LotInfo>().ConvertDynamicToDto(result);
            var lot = lots.FirstOrDefault();
            if (lot == null)
            {
                res.ErrMsg = Lang.KH2(20882, "未获取到批次基本信息");
                return res;
            }
            if (string.IsNullOrEmpty(lot.v_part_nbr))
            {
                res.ErrMsg = Lang.KH2(20883, "未找到该批次物料, 请检查!!!");
                return res;
            }
            if (lot.v_lot_wo != model.v_wo)
            {
                res.ErrMsg = Lang.KH2(20892, "物料工单【{0}】与组件工单【{1}】不符，请检查!!!", lot.v_lot_wo, model.v_wo);
                return res;
            }
            //判断这个批次是不是自己的类型
            List<object> materials = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string>() { model.v_lot_nbr });
            if (!materials.Any())
            {
                res.ErrMsg = Lang.KH2(131325, "原材料信息获取失败");
                return res;
            }
            dynamic parttype = materials.FirstOrDefault();
            // An active (lot_status 1) binding of the same part type for this station and work
            // order stops the call. Any binding of that type still present afterwards has some
            // other status.
            string querySql = string.Format(@"select * from mes_main.dbo.wks_component com where com.wks_id = '{0}' and com.workorder = '{1}' and com.lot_status = '1' and part_type ='{2}'",
                EscapeLiteral(model.v_wks), EscapeLiteral(model.v_wo), parttype.part_type);
            if (_wksComponentRepository.GetBySQL(querySql).Count > 0)
            {
                res.ErrMsg = Lang.KH2(131326, "机台已绑定同类型的材料，无需再绑定");
                return res;
            }
            // The work order's material list must contain a row for this process code with the
            // lot's part type; otherwise this station does not consume the material.
            List<dynamic> requireMaterial = _workOrderRepository.GetUsingMaterial(model.v_wo);
            if (requireMaterial.FindAll(S => S.process_code == model.process_code && S.part_type == parttype.part_type).Count == 0)
            {
                res.ErrMsg = Lang.KH2(131327, "该站点无需绑定此物料，请检查");
                return res;
            }
            //判断改站点是否需要该类型的该批次，检查物料数量是否足够，检查是否存在mbom
            if (lot.v_lot_qty_remaining == null || lot.v_serial_requirement == null || lot.v_lot_qty_remaining < lot.v_serial_requirement)
            {
                res.ErrMsg = Lang.KH2(20884, "物料数量不足，请更换批次!!!");
                return res;
            }
            // The part must appear in the manufacturing BOM of the work order at this process
            // code.
            var mbomRows = _cfgBomMfgRepository.GetBomMfgByWo(lot.v_lot_wo, lot.v_part_nbr, model.process_code);
            if (mbomRows.Count == 0)
            {
                res.ErrMsg = Lang.KH2(20885, "物料与MBOM不符，请检查!!!");
                return res;
            }
            // Fetched here but checked only after the binding below has been committed.
            var wo = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();

            try
            {
                // The delete and the add run in one transaction, so the station ends with exactly
                // the new lot as its binding for this part type and work order, or keeps its old
                // binding.
                _unitOfWork.BeginTran();
                var deleted = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == lot.v_part_type);
                var wksComponent = new wks_component();
                wksComponent.wks_id = model.v_wks;
                wksComponent.workorder = model.v_wo;
                wksComponent.part_type = lot.v_part_type;
                wksComponent.part_nbr = lot.v_part_nbr;
                wksComponent.lot_nbr = model.v_lot_nbr;
                wksComponent.lot_status = 1;
                var added = _wksComponentRepository.AddSingleBool(wksComponent);
                // Commits only when both the delete and the insert report success; in every other
                // case it rolls back and reports failure 20889.
                if (deleted && added)
                    _unitOfWork.CommitTran();
                else
                {
                    _unitOfWork.RollBackTran();
                    res.ErrMsg = Lang.KH2(20889, "绑定机台工单物料批次失败");
                    return res;
                }
            }
            catch (Exception ex)
            {
                // An exception is turned into the same 20889 message as a false result.
                _unitOfWork.RollBackTran();
                res.ErrMsg = Lang.KH2(20889, "绑定机台工单物料批次失败");
                return res;
            }

            if (wo == null)
            {
                res.ErrMsg = Lang.KH2(20890, "未获取到工单数据");
                return res;
            }

            #region 供应商代工判断

            // For work orders of type "Supervision", the returned row shows the primary part's
            // number, description and supplier in place of the scanned lot's own part.
            if (wo.Order_Type == "Supervision")
            {
                // Finds a lot row of the work order whose part is marked primary ('1') in the BOM,
                // has the scanned lot's part type, and equals the primary_part set on the scanned
                // lot's BOM row.
                var primarySql = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{EscapeLiteral(model.v_wo)}'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='{EscapeLiteral(model.v_lot_nbr)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{EscapeLiteral(model.v_wo)}' and a.lot_nbr='{EscapeLiteral(model.v_lot_nbr)}')";
                var primaryRows = _packMaterialLotRepository.GetDataBySql(primarySql);
                var primaryMaterial = new BaseService<lotGetMode>().ConvertDynamicToDto(primaryRows).FirstOrDefault();
                if (primaryMaterial == null)
                {
                    res.ErrMsg = Lang.KH2(20891, "主料批次未维护请检查!!!");
                    return res;
                }
                // Splices the primary material's values in as constant columns, so lot numbers and
                // quantities come from the scanned lot while part and supplier fields come from
                // the primary part.
                string bomSql = @" SELECT a.lot_nbr,a.lot_qty,'" + EscapeLiteral(primaryMaterial.v_p_part_nbr) + @"' part_nbr,c.part_type,
                                        '" + EscapeLiteral(primaryMaterial.v_p_part_desc) + @"' part_desc, '" + EscapeLiteral(primaryMaterial.v_p_supplier_code) + @"' supplier_code,'" + EscapeLiteral(primaryMaterial.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.workorder='" + EscapeLiteral(model.v_wo) + @"' and a.lot_nbr = '" + EscapeLiteral(model.v_lot_nbr) + @"'";
                var bomlist = _packMaterialLotRepository.GetDataBySql(bomSql);
                res.WoBomlist = bomlist;
            }
            else
            {
                // Other order types report the scanned lot with its own part, description and
                // supplier.
                var bomSql = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.workorder='{EscapeLiteral(model.v_wo)}' and a.lot_nbr= '{EscapeLiteral(model.v_lot_nbr)}'";
                var bomlist = _packMaterialLotRepository.GetDataBySql(bomSql);
                res.WoBomlist = bomlist;
            }

            #endregion

            return res;
        }

        /// <summary>
        /// 获取颜色
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        public string GetColor(string SerialNo)
        {
            // If the serial is missing, or its colour has no MOD_COLOR entry, the method returns
            // the same fallback text as WksVisitCheck.
            var sql = @"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                                    FROM[mes_main].[dbo].[assembly_status] a
                                    left join mes_main.dbo.df_source b
                                    on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                                    where a.serial_nbr = '" + EscapeLiteral(SerialNo) + "'";
            var colorRows = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            var vaule = new BaseService<ColorData>().ConvertDynamicToDto(colorRows).FirstOrDefault();
            // Falls back in C# as well, for the case where no row comes back at all.
            return vaule?.source_desc ?? "未找到颜色";
        }

        /// <summary>
        /// 判断是否已经绑定过此物料
        /// 返回绑定数量，0为没有绑定过
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        private int IsWksComponent(string workorder, string wks_id)
        {
            // Counts every binding row for the station and work order whatever its lot_status; 0
            // means nothing is bound.
            var wks_component = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder);
            return wks_component.Count;
        }

        /// <summary>
        /// 过站
        /// </summary>
        /// <param name="v_wo"></param>
        /// <param name="process_code"></param>
        /// <param name="wks_id"></param>
        /// <param name="SerialNo"></param>
        /// <param name="v_shift_type"></param>
        /// <param name="Operator"></param>
        /// <param name="v_classTime"></param>
        /// <param name="UserName"></param>
        /// <param name="nextProcess"></param>
        /// <param name="ClassTypeName"></param>
        /// <returns></returns>
        public LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type,string Operator,string v_classTime, string UserName,string nextProcess, string ClassTypeName)
        {
            // ErrMsg is left unset on success. Any failure, including one inside the transaction,
            // is reported through ErrMsg, and on a missing material WoBomlist carries the BOM.
            LotInfoResponse response = new LotInfoResponse();
            // Set to false when a BOM part type has neither an active binding nor a usable
            // auto-fed lot, or when copying an auto-fed lot into the bindings fails.
            bool materialLegal = true;
            // The BOM rows are limited to the given process code; an empty result means nothing is
            // configured to consume here.
            List<dynamic> bomlist = GetWoBom(SerialNo, process_code);
            if (bomlist.Count == 0)
            {
                response.ErrMsg = Lang.KH2(20903, "工单mbom值未绑定bom材料");
                return response;
            }
            // Reduces the BOM to its distinct part types, since one bound lot per type is what the
            // pass checks.
            var q = bomlist.GroupBy(s => s.part_type).Select(s => new { name = s.Key, qty = s.Count() });

            //1、没绑当前组件
            var wkscq = $@"select com.* from mes_main.dbo.wks_component com
                             left join mes_main.dbo.assembly_status a on a.workorder=com.workorder 
                             where com.wks_id = '{EscapeLiteral(wks_id)}' and a.serial_nbr ='{EscapeLiteral(SerialNo)}' and com.lot_status = '1'";
            List<dynamic> wksComponent = _packMaterialLotRepository.GetDataBySql(wkscq);

            // Auto-fed lots for the station that can cover more than one unit. For example,
            // remaining 5 with requirement 5 gives 0 and is excluded, while 6 and 5 is kept.
            var wkscq_auto = $@"select
                                        com.*
                                    from
                                        mes_main.dbo.wks_component_auto com
                                        left join mes_main.dbo.assembly_status a on a.workorder = com.workorder
                                        LEFT JOIN mes_main.dbo.pack_material_lot b ON com.lot_nbr = b.lot_nbr
                                    where
                                        com.wks_id = '{EscapeLiteral(wks_id)}'
                                        and a.serial_nbr = '{EscapeLiteral(SerialNo)}'
                                        AND (b.lot_qty_remaining - b.serial_requirement) > 0";
            List<dynamic> resultInfo_auto = _packMaterialLotRepository.GetDataBySql(wkscq_auto);

            // For each part type: an existing active binding is enough. Otherwise the newest
            // auto-fed lot of that type is inserted as a binding, and if there is none the type is
            // marked missing.
            foreach (var s in q)
            {
                //1
                if (wksComponent.FindAll(S => S.part_type == s.name).Count == 0)
                {
                    //2
                    if (resultInfo_auto.FindAll(S => S.part_type == s.name).Count == 0)
                    {
                        materialLegal = false;
                        continue;
                    }
                    //3
                    var autoLot = resultInfo_auto.FindAll(S => S.part_type == s.name).OrderByDescending(x => x.created).FirstOrDefault();
                    var wksC = new wks_component();
                    wksC.wks_id = wks_id;
                    wksC.workorder = v_wo;
                    wksC.part_type = autoLot?.part_type;
                    wksC.part_nbr = autoLot?.part_nbr;
                    wksC.lot_nbr = autoLot?.lot_nbr;
                    wksC.lot_status = 1;
                    // Insert returns error text, and an empty result means the row was written.
                    // These bindings are written outside the transaction below.
                    var insertError = _wksComponentRepository.Insert(wksC);
                    if (!insertError.IsEmpty())
                    {
                        materialLegal = false;
                        Apewer.Logger.Write("PasssStationLot", "叠层扣料", "叠层扣料", $"同步子批{autoLot?.lot_nbr}上料信息失败:{insertError}");
                        continue;
                    }
                    else
                    {
                        Apewer.Logger.Write("PasssStationLot", "叠层扣料", "叠层扣料", $"同步子批{autoLot?.lot_nbr}上料信息成功");
                    }
                }
            }
            //没找到全部物品
            if (!materialLegal && bomlist.Count > 0)
            {
                response.WoBomlist = bomlist;
                response.ErrMsg = Lang.KH2(41005, "过站材料缺失，请补充");
                return response;
            }
            //机台绑定的子批数量不足时，改绑自动上料的子批
            if (materialLegal)
            {
                // Bound lots of this work order whose remaining quantity is below one unit's
                // requirement. For example, remaining 1 with requirement 2 gives qty -1 and the
                // lot is listed. Part type comes from the join to batches_OriginBatches.
                var notEnoughSql = $@"	select 	a.lot_qty_remaining-a.serial_requirement as qty,a.lot_nbr,a.part_nbr,a.workorder,b.part_type  from pack_material_lot a
                                     left join mes_main.dbo.batches_OriginBatches b
                                     on a.workorder = b.workorder and a.orig_batch_nbr = b.orig_batch_nbr and a.part_nbr = b.part_nbr
		                             WHERE a.lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component
			                            WHERE wks_id='{EscapeLiteral(wks_id)}' AND workorder='{EscapeLiteral(v_wo)}' )  and a.lot_qty_remaining-a.serial_requirement<0 and a.workorder='{EscapeLiteral(v_wo)}'";
                var notEnoughList = _packMaterialLotRepository.GetDataBySql(notEnoughSql);
                if (notEnoughList.Count > 0)
                {
                    foreach (var item in new BaseService<LotNoEnough>().ConvertDynamicToDto(notEnoughList))
                    {
                        // The replacement must be an auto-fed lot of the same part type and work
                        // order on this station, and the newest one is chosen. If none exists, the
                        // call stops and names the short lot.
                        var newMaterial = resultInfo_auto.FindAll(s => s.part_type == item.part_type && s.workorder == item.workorder && s.wks_id == wks_id).OrderByDescending(x => x.created).FirstOrDefault();
                        if (newMaterial == null)
                        {
                            response.ErrMsg = Lang.KH2(20902, "材料不足,请补充材料,子批:【{0}】", item.lot_nbr);
                            return response;
                        }
                        // The replacement binding is inserted only when deleting the short lot's
                        // binding reports success; otherwise that lot is left as it is.
                        if (_wksComponentRepository.Delete(x => x.lot_nbr == item.lot_nbr && x.part_type == item.part_type && x.wks_id == wks_id && x.workorder == item.workorder))
                        {
                            var component = new wks_component();
                            component.wks_id = wks_id;
                            component.workorder = v_wo;
                            component.part_type = newMaterial?.part_type;
                            component.part_nbr = newMaterial?.part_nbr;
                            component.lot_nbr = newMaterial?.lot_nbr;
                            component.lot_status = 1;
                            var insertMsg = _wksComponentRepository.Insert(component);
                            if (!insertMsg.IsEmpty())
                            {
                                Apewer.Logger.Write("PasssStationLot", "装框扣料", "装框扣料", $"同步子批{newMaterial?.lot_nbr}上料信息失败:{insertMsg}");
                                response.ErrMsg = Lang.KH2(20902, "材料不足,请补充材料,子批:【{0}】", newMaterial?.lot_nbr);
                                return response;
                            }
                            Apewer.Logger.Write("PasssStationLot", "装框扣料", "装框扣料", $"同步子批{newMaterial?.lot_nbr}上料信息成功");
                        }
                    }
                }
            }
            var shiftType = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
            // UserName is stored as Operator and the Operator argument as other_user. An empty
            // class time becomes today's date at midnight, parsed back from ToLongDateString. A
            // non-numeric shift type makes Convert.ToByte throw before any write.
            var trace = new trace_workstation_visit(){
                serial_nbr = SerialNo,
                schedule_nbr = v_wo,
                wks_id = wks_id,
                wks_visit_date = DateTime.Now,
                visit_type = "P",
                shift_type = Convert.ToByte(v_shift_type),
                Operator = UserName,
                other_user = Operator,
                ClassTime = v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime),
                ClassTypeName = ClassTypeName,
                ProcessCode = "M45"
            };

            _logger.LogInformation(DateTime.Now.Lucid() + SerialNo + "装框过站事务提交");
            // Groups the visit, trace, deduction and process writes. Each failing step sets ErrMsg
            // and returns false, which becomes isSucc and skips the remaining steps.
            var isSucc = _unitOfWork.InTran(() =>
            {
                //1、插入trace
                var visitAiid = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(trace);
                if (materialLegal && bomlist.Count > 0)
                {
                    //2、材料组件关系
                    #region 批量插入

                    StringBuilder builder = new StringBuilder();
                    // Copies every lot bound to this station for the work order into
                    // trace_componnet_lot. Each row gets the visit id, the serial and a timestamp
                    // formatted as yyyy-MM-dd HH:mm:ss, and the supplier comes from the lot. The
                    // trailing select @@identity gives InsetBySql a value to return.
                    builder.Append(@"  INSERT INTO dbo.trace_componnet_lot(wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,part_type,part_nbr,supplier_code,lot_nbr )
	    SELECT " + visitAiid.ToString() + ",'" + EscapeLiteral(SerialNo) + "',a.wks_id,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',a.part_type,a.part_nbr,b.supplier_code,a.lot_nbr");
                    builder.Append(@"
		FROM dbo.wks_component a
		left JOIN dbo.pack_material_lot b ON a.lot_nbr=b.lot_nbr");
                    builder.Append(@"
		WHERE a.wks_id='" + EscapeLiteral(wks_id) + @"' AND a.workorder='" + EscapeLiteral(v_wo) + @"'  AND b.workorder='" + EscapeLiteral(v_wo) + @"';select @@identity");

                    var insertedLots = _traceComponnetLotRepository.InsetBySql(builder.ToString());
                    #endregion

                    //3、扣除物料数
                    var consumeSql = $@"	UPDATE pack_material_lot 
	SET lot_qty_remaining=lot_qty_remaining-serial_requirement
	WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component
		WHERE wks_id='{EscapeLiteral(wks_id)}' AND workorder='{EscapeLiteral(v_wo)}' ) AND workorder='{EscapeLiteral(v_wo)}'";
                    var consumedLots = _packMaterialLotRepository.UpdateBySql(consumeSql);
                    // The visit id, the trace insert result and the updated-lot count must each be
                    // at least 1, or the pass fails with 20901.
                    if (visitAiid < 1 || insertedLots < 1 || consumedLots < 1)
                    {
                        response.ErrMsg = Lang.KH2(20901, "过站数据录入失败");
                        return false;
                    }
                    _logger.LogInformation(DateTime.Now.ToString() + "装框过站sql:" + builder.ToString());
                }
                //4、修改process
                var processSql = @"UPDATE assembly_status 
	                                     SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='M45' 
                                      where serial_nbr = '" + EscapeLiteral(SerialNo) + @"'  and c.process_idx is not NULL";

                var num = _assemblyStatusRepository.ExecuteSql(processSql);
                if (num < 1)
                {
                    response.ErrMsg = Lang.KH2(131067, "修改生码流程失败！！");
                    return false;
                }

                return true;
            });
            _logger.LogInformation(DateTime.Now.Lucid() + SerialNo + "装框过站事务结束");

            if (isSucc)
            {
                // Runs after a successful transaction, outside the response. It applies to every
                // profile except "talbefen" and only when a hook URL and a station id are present.
                Apewer.RuntimeUtility.InBackground(() =>
                {
                    if (Config.Profile != "talbefen" && Config.M45HookOk.NotEmpty() && !wks_id.IsEmpty())
                    {
                        // 通知站点状态
                        string url = Config.M45HookOk;
                        // Sets a library-wide flag on the Json helper before serializing the
                        // payload.
                        Apewer.Json.ForceAll = true;
                        var data = Apewer.Json.From(new
                        {
                            wks = wks_id.ToString(),
                            status = "1"
                        }).ToString().Bytes();

                        // Posts {"wks": station, "status": "1"} as bytes with a 10 000 ms timeout.
                        var res2 = Apewer.NetworkUtility.HttpPost(url, data, 10 * 1000);
                        // Any status other than "200" logs the exception and ends the task without
                        // reading the body.
                        if (res2.ResponseStatus != "200")
                        {
                            res2.Exception.ToString();
                            Apewer.Logger.Write("装框过站钩子", "NG", res2.Exception);
                            return;
                        }
                        var result = res2.ResponseData.Text();
                        // Reads the succeeded, data and errors fields of the reply; in every case
                        // the raw body is then logged as "OK".
                        var jobj = Apewer.Json.From(result);
                        var data1 = Apewer.Json.From(jobj["data"]);
                        if (jobj["succeeded"].ToString() == "true")
                        {
                            if (data1["success"] != "true" && !string.IsNullOrEmpty(jobj["data"]))
                            {
                                var msg = data1["msg"].ToString();
                            }
                        }
                        else
                        {
                            var msg = jobj["errors"].ToString();
                        }

                        Apewer.Logger.Write("装框过站钩子", "OK", result);
                    }
                });
            }

            return response;
        }

        /// <summary>
        /// 获取子批列表
        /// </summary>
        /// <param name="wks_id"></param>
        /// <param name="workorder"></param>
        /// <returns></returns>
        public List<object> GetLotList(string wks_id, string workorder)
        {
            // The work order's Order_Type decides between the two result shapes, as in GetLotInfo.
            var wos = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();
            List<object> result = new List<object>();
            if (wos.Order_Type != "Supervision")
            {
                // Lists each lot bound to the station for the work order, whatever the binding's
                // status, with its own part and supplier.
                string sql = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             left join mes_main.dbo.wks_component w on a.lot_nbr=w.lot_nbr and a.workorder = w.workorder
			 				 where w.wks_id='" + EscapeLiteral(wks_id) + "' and w.workorder='" + EscapeLiteral(workorder) + "'";
                result = _packMaterialLotRepository.GetDataBySql(sql);
                return result;
            }
            else
            {
                // For "Supervision" orders each bound lot is reported under its primary part,
                // using the same lookup as GetLotInfo.
                var list = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder);
                if (list.Count == 0)
                {
                    return result;
                }
                var lotnums = list.Select(s => s.lot_nbr);

                foreach (var lotNbr in lotnums)
                {
                    var primarySql = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{EscapeLiteral(workorder)}'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='{EscapeLiteral(lotNbr)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{EscapeLiteral(workorder)}' and a.lot_nbr='{EscapeLiteral(lotNbr)}')";
                    var primaryRows = _packMaterialLotRepository.GetDataBySql(primarySql);
                    // A bound lot with no primary-part row is left out of the result.
                    if (primaryRows.Count != 0)
                    {
                        var primaryMaterial = new BaseService<lotGetMode>().ConvertDynamicToDto(primaryRows).FirstOrDefault();
                        string sql = @" SELECT a.lot_nbr,a.lot_qty,'" + EscapeLiteral(primaryMaterial.v_p_part_nbr) + @"' part_nbr,c.part_type,
                                        '" + EscapeLiteral(primaryMaterial.v_p_part_desc) + @"' part_desc, '" + EscapeLiteral(primaryMaterial.v_p_supplier_code) + @"' supplier_code,'" + EscapeLiteral(primaryMaterial.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.workorder='" + EscapeLiteral(workorder) + @"'and a.lot_nbr = '" + EscapeLiteral(lotNbr) + @"'";
                        var bomlist = _packMaterialLotRepository.GetDataBySql(sql);
                        // Adds this lot's rows to the rows gathered from earlier lots.
                        result = result.Union(bomlist).ToList();
                    }
                }

                return result;
            }

        }

        /// <summary>
        /// 判断子批是不是满足所有物料
        /// </summary>
        /// <param name="bomList"></param>
        /// <param name="lotList"></param>
        /// <returns></returns>
        public bool CheckLotIsadequate(List<object> bomList, List<object> lotList)
        {
            // Returns true when every part type in the BOM has at least one lot of that type. For
            // example, BOM types A and B with lots of type A only gives false. An empty BOM gives
            // true.
            var bom = new BaseService<BomListDto>().ConvertDynamicToDto(bomList);
            var lot = new BaseService<LotListDto>().ConvertDynamicToDto(lotList);
            var q = bom.GroupBy(s => s.part_type).Select(s => new { name = s.Key, qty = s.Count() });
            foreach (var s in q)
            {
                if (lot.FindAll(S => S.part_type == s.name).Count < 1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 机台过站
        /// </summary>
        /// <param name="Sn">组件序列号</param>
        /// <param name="wks_id">机台号</param>
        /// <returns></returns>
        public string FramingVisit(string Sn, string wks_id)
        {
            // Returns an empty string on success and a localized message on the first failed check
            // or write.
            if (Sn.IsEmpty())
            {
                return Lang.KH2(130948, "序列号输入为空");
            }
            //01 判断扫描站点是否正确，获取站点信息
            var wksCode = string.Empty;
            // The station must exist and be configured for process M45; wksCode is its stored id.
            var queryWks = _configWorkStationRepository.QuerySingle(s => s.wks_id == wks_id && s.process_code == "M45");
            if (queryWks == null)
            {
                return Lang.KH2(1, "未获取到【{0}】对应的叠层机台数据", wks_id);
            }
            wksCode = queryWks.wks_id;
            //02 获取组件序列号信息
            var snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);
            if (snInfo == null)
            {
                return Lang.KH2(130949, "组件序列号未生码，无法过站");
            }
            //03 判断组件是不是良品可以过站
            if (snInfo.serial_status != "G")
            {
                return Lang.KH2(130103, "组件：【{0}】当前状态不为Good，过站失败", Sn);
            }
            //04 判断工单的状态和正误 获取当前组件所在工序
            var passinfoSql = $@" select a.serial_nbr,b.wo_status,c.workorder,c.ProcessGroupId,d.process_idx from assembly_status a
 left join wo_mfg b on b.workorder =a.workorder
 left join New_WorkOrder_info c on c.workorder =a.workorder
 left join config_process d on d.process_group_id =c.ProcessGroupId and d.process_code = 'M45'
 where a.serial_nbr ='{EscapeLiteral(Sn)}'";
            var passinfo = _assemblyStatusRepository.Query<SerialData>(passinfoSql).FirstOrDefault(); ;
            if (passinfo == null)
            {
                return Lang.KH2(130949, "组件序列号未生码，无法过站");
            }
            // The work order must have status "O" in wo_mfg; a missing wo_mfg row also fails here.
            if (passinfo.wo_status != "O")
            {
                return Lang.KH2(130106, "工单号：【{0}】无效或者已关闭，无法过站", snInfo.workorder);
            }
            if (passinfo.workorder.IsEmpty())
            {
                return Lang.KH2(130107, "工单号：【{0}】无效，无法过站", snInfo.workorder);
            }
            #region 获取全部的站点类型
            // Loaded only to show the description of the step the serial should be at.
            var sqlq = @"select * from mes_main.dbo.df_processes where active_flag = 1";
            var processesList = _assemblyStatusRepository.Query<df_processes>(sqlq).ToList();
            #endregion
            //前站过站后站判断
            if (snInfo.process_idx + 1 != passinfo.process_idx)
            {
                var crocesses = _cfgProcessRepository.QueryList(x => x.process_group_id.ToString() == passinfo.ProcessGroupId);
                var process = crocesses.Find(s => s.process_idx == snInfo.process_idx + 1);

                var descripti = processesList.Find(s => s.process_code == process?.process_code);
                // In auto-trace mode the passing-station service is asked to add the missing
                // passes. The serial is then re-read, and only if it is still not just before M45
                // does the call fail.
                if (Config.AutoTraceMode)
                {
                    if(_passingStationService.CheckAndSupplyPassStation(snInfo.serial_nbr, snInfo.workorder, snInfo.process_idx.ToString(), "M45", wksCode, "") != "")
                    {
                        _logger.LogInformation(DateTime.Now.ToString() + "装框站点补充过站信息:" + passinfo?.ToString());
                    }
                    if (_assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn).process_idx + 1 != passinfo.process_idx)
                    {
                        return Lang.KH2(21282, "组件:【{0}】当前站点在【{1}】不在装框，过站失败", Sn, descripti?.descriptions);
                    }
                }
                else
                {
                    return Lang.KH2(21282, "组件:【{0}】当前站点在【{1}】不在装框，过站失败", Sn, descripti?.descriptions);
                }
            }
            //05 获取当前工序需要的物料
            var boMfgs = _cfgBomMfgRepository.QueryList(x => x.workorder == snInfo.workorder && x.process_code == "M45");
            if (boMfgs == null)
            {
                return Lang.KH2(21283, "工单:【{0}】未维护装框站点的物料，请先维护物料后再进行过站", snInfo.workorder);
            }
            //06 获取机台绑定的子批
            var autoBondingList = _workOrderInfoRepository.GetBindList(snInfo.workorder, wksCode);
            if (autoBondingList.Count == 0)
            {
                return Lang.KH2(130958, "机台号:【{0}】未绑定工单:【{1}】的子批号，请绑定物料子批号", wksCode, snInfo.workorder);
            }
            var groupByInfo = autoBondingList.GroupBy(s => s.part_type);
            var bomsByPartType = boMfgs.GroupBy(x => x.part_type);
            var materialVisit = new List<trace_componnet_lot>();
            var lotNbrs = new List<string>();

            // For each required part type, optionally merge partial lots, then choose one lot that
            // can cover a unit.
            foreach (var mbom in bomsByPartType)
            {
                //是否启用了合批扣料先对数据进行预处理
                if (Config.MaterialLotAutoMerge)
                {
                    //拿出来在叠层机台绑定的物料在给定的部件类型部件碱式小于物料需求子批数量>0的物料
                    var mergeableLots = autoBondingList.FindAll(s => s.part_type == mbom.Key && s.lot_qty_remaining < s.serial_requirement && s.lot_qty_remaining > 0);
                    //从机台绑定的同类型物料中找到剩余数量最多的物料(如果没有就是IsDefault为true就是什么都没有)
                    var fullestLot = autoBondingList.FindAll(x => x.part_type == mbom.Key).OrderByDescending(x => x.lot_qty_remaining).FirstOrDefault();
                    if (mergeableLots.Count() > 0 && !fullestLot.IsDefault())
                    {
                        foreach (var item in mergeableLots)
                        {
                            if (item.lot_nbr == fullestLot.lot_nbr)
                                continue;
                            // One UPDATE moves the partial lot's remainder into the fullest lot.
                            // For example, fullest 7 and partial 2 become 9 and 0.
                            var mergeSql = $@" UPDATE mes_main.dbo.pack_material_lot  
                                            SET lot_qty_remaining = CASE 
                                                WHEN lot_nbr = '{EscapeLiteral(item.lot_nbr)}' THEN 0
                                                WHEN lot_nbr = '{EscapeLiteral(fullestLot.lot_nbr)}' THEN {fullestLot.lot_qty_remaining + item.lot_qty_remaining}
                                                ELSE lot_qty_remaining
                                            END
                                            WHERE lot_nbr in ( '{EscapeLiteral(item.lot_nbr)}', '{EscapeLiteral(fullestLot.lot_nbr)}') AND workorder = '{EscapeLiteral(snInfo.workorder)}'";
                            var mergedRows = _packMaterialLotRepository.UpdateBySql(mergeSql);
                            if (mergedRows > 0)
                            {
                                // Keeps the in-memory total current so the next merge adds onto 9
                                // rather than the stale 7.
                                fullestLot.lot_qty_remaining += item.lot_qty_remaining;
                                Apewer.Logger.Write("子批【" + item.lot_nbr + "】、【" + fullestLot.lot_nbr + "】，并批成功");
                            }
                        }
                    }
                    //批完数据重新获取item重新判断物料够不够
                    autoBondingList = _workOrderInfoRepository.GetBindList(snInfo.workorder, wksCode);
                }
                // A lot qualifies when it can cover at least one unit and has a positive
                // remainder.
                var list = autoBondingList.FindAll(s => s.part_type == mbom.Key && s.lot_qty_remaining >= s.serial_requirement && s.lot_qty_remaining > 0);

                if (list.Count() == 0)
                {
                    return Lang.KH2(132171, "机台号:【{0}】在工单:【{1}】绑定的物料子批号不足，请换料", wksCode, snInfo.workorder);
                }

                // Takes the most recently created qualifying lot, so exactly one lot per part type
                // is consumed.
                var lot = list.OrderByDescending(s => s.created).FirstOrDefault();
                var info = new trace_componnet_lot
                {
                    serial_nbr = Sn,
                    wks_id = wksCode,
                    wks_visit_date = DateTime.Now,
                    part_type = lot.part_type,
                    part_nbr = lot.part_nbr
                };
                info.lot_nbr = lot.lot_nbr;
                info.supplier_code = lot.supplier_code;

                lotNbrs.Add(lot.lot_nbr);
                materialVisit.Add(info);
            }
            // Built here and run inside the transaction. It deducts one unit's requirement from
            // each chosen lot of this work order.
            var consumeSql = $@"	UPDATE pack_material_lot 
	SET lot_qty_remaining=lot_qty_remaining-serial_requirement
	WHERE lot_nbr IN ('{string.Join("','", lotNbrs.Select(x => EscapeLiteral(x)))}') 
	AND workorder='{EscapeLiteral(snInfo.workorder)}' ";
            //07、修改process_code
            snInfo.process_idx = (byte)passinfo.process_idx;
            snInfo.process_code = "M45";
            snInfo.last_update = DateTime.Now;
            var visit = new trace_workstation_visit
            {
                serial_nbr = snInfo.serial_nbr,
                schedule_nbr = snInfo.workorder,
                wks_id = wksCode,
                wks_visit_date = DateTime.Now,
                visit_type = "P",
                shift_type = 1,
                ProcessCode = "M45",
                Operator = Config.AutoTraceMode ? "auto" : "system",
            };
            var msg = string.Empty;
            // Order matters: the serial update, then the visit row, whose id is stamped onto every
            // trace row, then the trace rows, then the deduction. The first step that fails stores
            // its message in msg, which becomes the return value.
            _unitOfWork.InTran(() =>
            {
                if (!_assemblyStatusRepository.UpdateSingle(snInfo))
                {
                    msg = Lang.KH2(132047, "生码表更新失败！！");
                    return false;
                }
                var visitAiid = _traceWorkstationVisitRepository.AddSingle(visit);
                if (visitAiid == 0)
                {
                    msg = Lang.KH2(20894, "录入生码过站时间失败");
                    return false;
                }

                foreach (var item in materialVisit)
                {
                    item.wks_visit_aiid = visitAiid;
                }

                if (!_traceComponnetLotRepository.AddList(materialVisit))
                {
                    msg = Lang.KH2(20895, "录入物料过站数据失败");
                    return false;
                }
                // When Config.DoNotCost is set, the trace rows are still written but lot
                // quantities stay unchanged.
                if (!Config.DoNotCost)
                {
                    _traceComponnetLotRepository.ExecuteSql(consumeSql);
                }

                return true;
            });
            return msg;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// ab'c becomes ab''c. A null input returns null, which interpolation turns into empty
        /// text.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

    }
}
