/*
 * Runs the cleaning-station flow for one module serial number against SQL Server: it checks
 * whether the serial may pass, binds material lots to a workstation and work order, and records
 * the pass. Most methods build T-SQL by string interpolation, route every text value through
 * SqlText, and map the dynamic rows to small DTOs with BaseService.ConvertDynamicToDto.
 * PasssStationLot calls GetWoBom and GetLotList itself and compares their results. GetLotInfo
 * binds lots into wks_component, which PasssStationLot later reads to write trace rows and consume
 * lot quantities. Both write sequences run inside the shared unit-of-work transaction.
 */
using Apewer.Source;
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Utils;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Application.Services.IService.IMaterial;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// Stateless apart from its injected collaborators. Every public method takes its keys as
    /// strings or a request model and returns a response object, a list of dynamic rows, or a plain
    /// value.
    /// </summary>
    public class CleaningService : ICleaningService
    {
        #region Repository-DI

        /// <summary>
        /// Collaborators set once in the constructor and shared by all methods. _unitOfWork
        /// brackets the multi-step writes with BeginTran, CommitTran and RollBackTran.
        /// </summary>
        private readonly ILogger<CleaningService> _logger;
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
        private readonly IPressureService _pressureService;

        public CleaningService(ILogger<CleaningService> logger, IUnitOfWork unitOfWork,
            IAssemblyStatusRepository assemblyStatusRepository, ICfgProcessRepository cfgProcessRepository,
            ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository, ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            IPackMaterialLotRepository packMaterialLotRepository, ICfgBomMfgRepository cfgBomMfgRepository,
            IWorkOrderRepository workOrderRepository, IDfInstanceAttributeRepository dfInstanceAttributeRepository,
            IWksComponentRepository wksComponentRepository, IConfigWorkstationAttributeRepository configWorkstationAttributeRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository, IDefectRepository defectRepository, IQcVisitRepository qcVisitRepository,
            ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository, IDfShiftTypeRepository dfShiftTypeRepository,
            IProductSettingService productSettingService, IPressureService pressureService)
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
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal; for
            // example "a'b" becomes "a''b". A null input returns null, which string interpolation
            // turns into an empty literal ''.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 清洗机过站管控、工艺是否合理等检查
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public CheckResponse WksVisitCheck(string serialNo, string wksId)
        {
            // The response starts with no error. Each failed check sets VErrorMsg and returns at
            // once, so later checks and queries are skipped.
            CheckResponse pck = new CheckResponse();
            // Reads the serial's work order, product, current route index, status, pallet, route
            // group, freezing time, area and module colour. All joins are left joins, so a row
            // comes back whenever the serial exists in assembly_status, even if its work order or
            // colour is missing.
            string sql = @$"SELECT 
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
	                    where a.serial_nbr='{SqlText(serialNo)}'";
            // A null row means the serial number is not in assembly_status at all.
            CkeckDateMode ckeckDateMode = _assemblyStatusRepository.Query<CkeckDateMode>(sql).FirstOrDefault();
            if (ckeckDateMode == null)
            {
                pck.VErrorMsg = Lang.KH2(20896L, "未找到组件【{0}】数据，请检查!!!", serialNo);
                return pck;
            }
            // The row can exist with an empty status; that case gets its own message.
            if (string.IsNullOrEmpty(ckeckDateMode.v_serial_status))
            {
                pck.VErrorMsg = Lang.KH2(20897L, "组件序列号组件【{0}】不存在，请检查!!!", serialNo);
                return pck;
            }
            // Only status "G" passes by default. Status "H" also passes, but only when
            // Config.ControlPassH is true. Any other status, or "H" with the flag off, is rejected
            // along with the status code.
            if (ckeckDateMode.v_serial_status != "G")
            {
                if (!(ckeckDateMode.v_serial_status == "H" && Config.ControlPassH))
                {
                    pck.VErrorMsg = Lang.KH2(20908L, "组件【{0}】当前状态为: 【{1}】, 不允许过站！", serialNo, ckeckDateMode.v_serial_status);
                    return pck;
                }
            }
            // The route group comes from New_WorkOrder_info through a left join, so it is empty
            // when the work order has no routing row. The next query cannot run without it.
            if (string.IsNullOrEmpty(ckeckDateMode.v_process_group_id))
            {
                pck.VErrorMsg = Lang.KH2(20917L, "工单【{0}】没有找到工艺路线配置信息，请检查!!!", ckeckDateMode.v_wo);
                return pck;
            }
            // The work order and colour are filled in before the routing checks, so they are
            // returned even when a later check fails.
            pck.VWo = ckeckDateMode.v_wo;
            pck.Color = ckeckDateMode.source_desc;


            // d is the next step (process_idx = current + 1) and h is the current step. For
            // example, with current index 3, d is the step with idx 4 and h the one with idx 3,
            // which becomes v_last_wks_type. The right join on config_workstation keeps only rows
            // for an existing wksId, so no row returns if the workstation is unknown or the route
            // has no step after the current one. The index is interpolated unquoted because it is
            // numeric.
            string sql1 = $@"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
		                                 h.process_code v_last_wks_type
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='{SqlText(wksId)}'
	                            left join config_process h on h.process_group_id = '{SqlText(ckeckDateMode.v_process_group_id)}' and  {ckeckDateMode.v_current_process_idx} = h.process_idx
	                            where d.process_group_id = '{SqlText(ckeckDateMode.v_process_group_id)}' and {ckeckDateMode.v_current_process_idx} + 1 = d.process_idx";
            // A null row means either there is no next step in the route group or no workstation
            // matches wksId.
            ConfigMode configMode = _cfgProcessRepository.Query<ConfigMode>(sql1).FirstOrDefault();
            if (configMode == null)
            {
                pck.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo);
                return pck;
            }
            // A row can still come back with an empty next process code, and it is treated the
            // same as running past the end of the route.
            if (string.IsNullOrEmpty(configMode.v_next_wks_type))
            {
                pck.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo);
                return pck;
            }
            // The final decision belongs to CheckPassQtime, which gets the serial, work order,
            // area, workstation and the process code of the last step done. Whatever string it
            // returns becomes the error message, so an empty result means the serial passes.
            string result = _pressureService.CheckPassQtime(serialNo, ckeckDateMode.v_wo, ckeckDateMode.v_area_code,wksId,configMode.v_last_wks_type);
            pck.VErrorMsg = result;
            return pck;
        }
        /// <summary>
        /// 获取工单bom
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="ProcessCode"></param>
        /// <returns></returns>
        public List<object> GetWoBom(string SerialNo, string ProcessCode)
        {
            // Lists the work-order BOM lines for the serial's work order at one process code. LH
            // is a comma-separated list of that part's lots on the work order that still hold at
            // least one serial's requirement. STUFF removes the leading comma from the FOR XML
            // PATH result, so lots L1 and L2 give ",L1,L2" and then "L1,L2". PartialVolume,
            // balance, lot_qty and llfx are fixed placeholder columns. GROUP BY collapses
            // duplicate rows from the joins.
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
            // An empty list means the serial is unknown or the work order has no BOM line at this
            // process code. PasssStationLot then skips all material checks.
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }
        /// <summary>
        /// 根据批次获取信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            // Validates one scanned lot in a fixed order: it exists, its part is known, it belongs
            // to the serial's work order, it has enough quantity, and it is in the work-order BOM
            // for the process. Only then is the lot bound to the workstation, and finally its
            // display rows are returned in WoBomlist.
            LotInfoResponse res = new LotInfoResponse();
            // 获取物料部分信息
            string sqlGetLotInfo = $@"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                    WHERE a.lot_nbr='{SqlText(model.v_lot_nbr)}'";
            // The lot query uses an inner join to master_part, so a lot whose part is missing from
            // master_part looks the same as a lot that does not exist.
            var result = _packMaterialLotRepository.GetDataBySql(sqlGetLotInfo);
            var dto_t = new BaseService<LotInfo>();
            // Only the first mapped row is used. lot_nbr is assumed to pick out one
            // pack_material_lot row.
            var dtoList = dto_t.ConvertDynamicToDto(result);
            var info = dtoList.FirstOrDefault();
            // 如果批次不存在
            if (info == null)
            {
                res.ErrMsg = "未获取到批次基本信息";
                return res;
            }
            if (string.IsNullOrEmpty(info.v_part_nbr))
            {
                res.ErrMsg = "未找到该批次物料, 请检查!!!";
                return res;
            }
            // 批次工单校验
            if (info.v_lot_wo != model.v_wo)
            {
                // A lot from another work order is rejected even when the part number matches.
                res.ErrMsg = "物料工单[" + info.v_lot_wo + "]与组件工单[" + model.v_wo + "]不符，请检查!!!";
                return res;
            }
            // 批次数量检查
            if (!info.v_lot_qty_remaining.HasValue || !info.v_serial_requirement.HasValue || info.v_lot_qty_remaining < info.v_serial_requirement)
            {
                // A lot fails when either quantity is null or it holds less than one serial's
                // requirement. For example, remaining 0.5 with requirement 1 fails, and remaining
                // 1 with requirement 1 passes.
                res.ErrMsg = "物料数量不足，请更换批次!!!";
                return res;
            }
            // 获取工单BOM配置
            var bomlist = _cfgBomMfgRepository.GetBomMfgByWo(info.v_lot_wo, info.v_part_nbr, model.process_code);
            // The part must appear in config_bom_mfg for this work order and process code.
            if (bomlist.Count == 0)
            {
                res.ErrMsg = "物料与MBOM不符，请检查!!!";
                return res;
            }
            // Read before the transaction but checked only after it, so the binding below is
            // already committed when a missing work order is reported.
            var workorderconfiginfo = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();
            // Replaces the lot for this part type on the workstation and work order. The delete
            // and insert must both report success or both are rolled back.
            try
            {
                _unitOfWork.BeginTran();
                //修改组产品时 若之前组装线扣料数据存在，需先删除
                bool dele = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == info.v_part_type);

                //添加wks_componet表记录 
                wks_component wks = new wks_component();
                // One wks_component row per workstation, work order and part type. This is the row
                // set PasssStationLot reads to build trace records and consume quantities.
                wks.wks_id = model.v_wks;
                wks.workorder = model.v_wo;
                wks.part_type = info.v_part_type;
                wks.part_nbr = info.v_part_nbr;
                wks.lot_nbr = model.v_lot_nbr;
                // The bound lot is marked with status 1.
                wks.lot_status = 1;
                bool insertComp = _wksComponentRepository.AddSingleBool(wks);
                // Commit needs both results to be true. If the delete reports false, for example
                // when nothing was bound before, the insert is rolled back as well.
                if (dele && insertComp)
                {
                    _unitOfWork.CommitTran();
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    res.ErrMsg = "绑定机台工单物料批次失败";
                    return res;
                }
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                res.ErrMsg = "绑定机台工单物料批次失败";
                return res;
            }
            // Only the display rows below depend on the work-order record, and its Order_Type
            // chooses the branch.
            if (workorderconfiginfo == null)
            {
                res.ErrMsg = "未获取到工单数据";
                return res;
            }
            // For "Supervision" work orders the lot is shown under its primary part rather than
            // its own part number. The primary part's number, description and supplier are looked
            // up first.
            if (workorderconfiginfo.Order_Type == "Supervision")  //admin 全选累积批次
            {
                //主料批次信息
                string sql = $@"  select  a.part_nbr v_p_part_nbr,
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
                // The nested subqueries find the lot's part type and the primary_part the BOM
                // gives for the lot's part. Then they pick the primary (is_primary = '1') lot rows
                // of that part and type on this work order. Only the first match is used.
                var dataUnion = _packMaterialLotRepository.GetDataBySql(sql);
                // No match means the primary part has no lot on this work order. The lot binding
                // stays committed even though an error is returned.
                var primaryMaterial = new BaseService<lotGetMode>().ConvertDynamicToDto(dataUnion).FirstOrDefault();
                if (primaryMaterial == null)
                {
                    res.ErrMsg = "主料批次未维护请检查!!!";
                    return res;
                }
                // Returns the scanned lot's own quantities and dates, but with the primary part's
                // number, description, supplier code and supplier name put in as literal columns.
                string woAllBom = $@" SELECT a.lot_nbr,a.lot_qty,'{SqlText(primaryMaterial.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{SqlText(primaryMaterial.v_p_part_desc)}' part_desc, '{SqlText(primaryMaterial.v_p_supplier_code)}' supplier_code,'{SqlText(primaryMaterial.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       inner join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       inner join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '{SqlText(model.v_lot_nbr)}'";
                // Inner joins on supplier, part and part type mean a lot missing from any of those
                // masters yields an empty WoBomlist rather than an error.
                var result1 = _packMaterialLotRepository.GetDataBySql(woAllBom);
                res.WoBomlist = result1;
            }
            else
            {
                //批次信息
                string woBom = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             inner join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '{SqlText(model.v_lot_nbr)}'";
                // Same columns as the Supervision branch, but with the lot's own part and supplier
                // and the same inner joins.
                var result1 = _packMaterialLotRepository.GetDataBySql(woBom);
                res.WoBomlist = result1;
            }
            return res;
        }
        /// <summary>
        /// 获取颜色
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        public string GetColor(string SerialNo)
        {
            // The left join means a known serial with an unmapped colour returns the fixed text
            // for "colour not found" from isnull. An unknown serial returns no row.
            string colorSql = $@"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                                    FROM[mes_main].[dbo].[assembly_status] a
                                    left join mes_main.dbo.df_source b
                                    on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                                    where a.serial_nbr = '{SqlText(SerialNo)}'";
            // Both an unknown serial and a known serial without a colour end up as the same
            // fallback text.
            var colorRows = _assemblyStatusRepository.GetAssemblyStatusBySql(colorSql);
            ColorData color = new BaseService<ColorData>().ConvertDynamicToDto(colorRows).FirstOrDefault();

            // The null case handles a serial that is missing from assembly_status.
            if (color == null)
            {
                return "未找到颜色";
            }
            return color.source_desc;
        }
        /// <summary>
        /// 判断工单线别是否已配置实绩防呆线别
        /// </summary>
        /// <param name="workorder"></param>
        /// <returns></returns>
        private int IsWksComponent(string workorder, string wks_id)
        {
            // Counts the wks_component bindings for the pair, so a result of 0 means no lot is
            // bound on that workstation for that work order.
            var wksComponentlist = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder);
            return wksComponentlist.Count;
        }
        /// <summary>
        /// 清洗机过站
        /// </summary>
        /// <param name="v_wo"></param>
        /// <param name="wks_id"></param>
        /// <param name="SerialNo"></param>
        /// <param name="v_shift_type"></param>
        /// <param name="Operator"></param>
        /// <param name="v_classTime"></param>
        /// <param name="UserName"></param>
        /// <param name="ClassTypeName"></param>
        /// <returns></returns>
        public LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime,
            string UserName, string ClassTypeName)
        {
            // A response with neither ErrMsg nor WoBomlist set means the pass was recorded.
            // Returning with only WoBomlist set means it was refused because material is lacking
            // or the serial has already passed.
            LotInfoResponse pck = new LotInfoResponse();
            // 检查批次是否足够
            var bomList = GetWoBom(SerialNo, process_code);//获取工单工艺BOM
            // The lots currently bound to this workstation and work order. GetLotList expects the
            // work order to exist in the work-order table.
            var lotcomponentList = GetLotList(wks_id, v_wo);// 获取工单【机台】扣的物料     
            // Compares the BOM lines with the bound lots. Its result also decides later whether
            // trace rows are written and quantities consumed.
            var lotIsadequate = _pressureService.CheckLotIsadequate(bomList, lotcomponentList);
            // Missing material blocks the pass only when the BOM has lines. With an empty BOM the
            // pass goes ahead and no material is consumed.
            if (!lotIsadequate && bomList.Count > 0)
            {
                pck.WoBomlist = bomList;
                return pck;
            }
            //OA工序检查  是否过站  工序是N50  过站了   就不能再次过站了
            string sql = "select a.aiid from trace_workstation_visit a\r\n                                       left join config_workstation b on a.wks_id=b.wks_id\r\n                                       where b.process_code ='N50' and a.serial_nbr='" + SqlText(SerialNo) + "'";
            // Any earlier visit by this serial to a workstation whose process code is 'N50' blocks
            // a second pass. The BOM list is returned without an error message.
            if (_traceWorkstationVisitRepository.GetBySQL(sql).Count > 0)
            {
                pck.WoBomlist = bomList;
                return pck;
            }

            // Catches bound lots that would go negative after this serial takes its share. For
            // example, remaining 0.5 and requirement 1 gives -0.5, so that lot is listed.
            if (lotIsadequate && bomList.Count > 0)
            {
                //计算出批次的剩余数量
                string sql1 = @$"	select 	lot_qty_remaining-serial_requirement as qty,lot_nbr  from pack_material_lot 
		                             WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component
			                            WHERE wks_id='{SqlText(wks_id)}' AND workorder='{SqlText(v_wo)}' )  and lot_qty_remaining-serial_requirement<0  and workorder='{SqlText(v_wo)}'";
                // Only lots bound on this workstation for this work order, and belonging to that
                // work order, are checked.
                var result1 = _packMaterialLotRepository.GetDataBySql(sql1);
                if (result1.Count() > 0)
                {
                    var dto_t = new BaseService<LotNoEnough>();
                    var dtoList = dto_t.ConvertDynamicToDto(result1);
                    // Lists every short lot number joined by commas so the operator can replace
                    // all of them at once.
                    pck.ErrMsg = Lang.KH2(20911L, "材料不足,请更换材料,子批:【{0}】", string.Join(",", dtoList.Select(s => s.lot_nbr)));
                    return pck;
                }

            }
            //工单实绩数据                
            trace_workstation_visit traceWorkstationVisit = new trace_workstation_visit();
            // Visit type "P" is written for every pass recorded here. The schedule number holds
            // the work order.
            traceWorkstationVisit.serial_nbr = SerialNo;
            traceWorkstationVisit.schedule_nbr = v_wo;
            traceWorkstationVisit.wks_id = wks_id;
            traceWorkstationVisit.wks_visit_date = DateTime.Now;
            traceWorkstationVisit.visit_type = "P";
            // Convert.ToByte throws on text that is not a number from 0 to 255. This happens
            // before the transaction starts.
            traceWorkstationVisit.shift_type = Convert.ToByte(v_shift_type);
            traceWorkstationVisit.Operator = UserName;
            traceWorkstationVisit.other_user = Operator;
            // An empty class time falls back to today at midnight, because round-tripping through
            // ToLongDateString drops the time part. Otherwise the given text is parsed, and bad
            // text throws before the transaction.
            traceWorkstationVisit.ClassTime = v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime);
            traceWorkstationVisit.ClassTypeName = ClassTypeName;
            traceWorkstationVisit.ProcessCode = process_code;
            // Everything from here to CommitTran forms one transaction: the visit row, the route
            // update, the trace rows and the lot consumption.
            _unitOfWork.BeginTran();

            // Returns the new visit's aiid, which links the trace_componnet_lot rows inserted
            // below.
            int visitAiid = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(traceWorkstationVisit);
            // 更新组件序列号数据
            string sqlWoTypeCom = "select c.process_idx, c.process_code from assembly_status a\r\n                               left join New_WorkOrder_info b on a.workorder = b.workorder\r\n                               left join config_process c on c.process_group_id = b.ProcessGroupId \r\n                                where serial_nbr = '" + SqlText(SerialNo) + "' and c.process_code = 'N50'";
            // Finds the 'N50' step in the serial's route group. The route is matched by process
            // code, not by the current index plus one.
            var processRows = _assemblyStatusRepository.GetBySQL(sqlWoTypeCom);
            string updateTestingSql = string.Empty;
            // When the route has no 'N50' step the SQL stays empty and assembly_status is left as
            // it is. The pass is still recorded.
            if (processRows != null && processRows.Count > 0)
            {
                // Only the first 'N50' step is used if the route group lists it more than once.
                dynamic processRow = processRows.FirstOrDefault();
                // Moves the serial straight to the 'N50' index and code. The index is written
                // unquoted because it is numeric.
                updateTestingSql = $@"UPDATE assembly_status
                                        SET process_idx={processRow.process_idx}, process_code='{SqlText(Convert.ToString(processRow.process_code))}' WHERE serial_nbr='{SqlText(SerialNo)}'";
            }
            if (updateTestingSql.NotEmpty())
            {
                int updatedRows = _assemblyStatusRepository.ExecuteSql(updateTestingSql);
                // Zero updated rows rolls back the visit already saved in this transaction.
                if (updatedRows < 1)
                {
                    _unitOfWork.RollBackTran();
                    pck.ErrMsg = Lang.KH2(20901L, "过站数据录入失败");
                    return pck;
                }
            }
            //增加追溯表  判断材料是否齐全
            if (lotIsadequate && bomList.Count > 0)
            {
                // Copies every wks_component binding for this workstation and work order into
                // trace_componnet_lot under the new visit id. The supplier comes from
                // pack_material_lot through a left join. The trailing select @@identity returns
                // the identity of the last row inserted.
                string sql2 = $@"  INSERT INTO dbo.trace_componnet_lot(wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,part_type,part_nbr,supplier_code,lot_nbr )
	    SELECT {visitAiid},'{SqlText(SerialNo)}',a.wks_id,'{DateTime.Now.Lucid(true, true, true, true)}',a.part_type,a.part_nbr,b.supplier_code,a.lot_nbr
		FROM dbo.wks_component a
		left JOIN dbo.pack_material_lot b ON a.lot_nbr=b.lot_nbr
		WHERE a.wks_id='{SqlText(wks_id)}' AND a.workorder='{SqlText(v_wo)}';select @@identity";
                // Treated as a success flag: below 1 means no trace row was created.
                int insertedLots = _traceComponnetLotRepository.InsetBySql(sql2);
                // Takes one serial's requirement from each bound lot of this work order. For
                // example, remaining 5 and requirement 1 leaves 4.
                string consumeSql = @$"	UPDATE pack_material_lot  SET lot_qty_remaining=lot_qty_remaining-serial_requirement
		WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component WHERE wks_id='{SqlText(wks_id)}' AND workorder='{SqlText(v_wo)}' )  AND workorder='{SqlText(v_wo)}' ";
                // The number of lot rows changed; 0 means nothing was consumed.
                int consumedLots = _packMaterialLotRepository.UpdateBySql(consumeSql);
                // The visit id is checked only on this material path. With an empty BOM or not
                // enough material the visit is committed without this check.
                if (visitAiid < 1 || consumedLots < 1 || insertedLots < 1)
                {
                    _unitOfWork.RollBackTran();
                    pck.ErrMsg = Lang.KH2(20901L, "过站数据录入失败");
                    return pck;
                }
            }
            // Reached on the no-material path as well, so the visit and route update are committed
            // without trace rows.
            _unitOfWork.CommitTran();
            return pck;
        }
        /// <summary>
        /// 组装线批次数据
        /// </summary>
        /// <param name="wks_id"></param>
        /// <param name="workorder"></param>
        /// <returns></returns>
        public List<object> GetLotList(string wks_id, string workorder)
        {
            // Supplies the Order_Type that chooses between the two queries. The code reads it
            // without a null check.
            var workorderinfo = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();
            List<object> woBomlist = new List<object>();
            // Ordinary work orders return each bound lot under its own part and supplier in a
            // single query.
            if (workorderinfo.Order_Type != "Supervision")
            {
                // The filters on w turn the left join to wks_component into a match, so only lots
                // bound to this workstation and work order are returned.
                string lotSql = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             left join mes_main.dbo.wks_component w on a.lot_nbr=w.lot_nbr 
											 where w.wks_id='{SqlText(wks_id)}' and w.workorder='{SqlText(workorder)}' and a.workorder='{SqlText(workorder)}'";
                woBomlist = _packMaterialLotRepository.GetDataBySql(lotSql);
            }
            else
            {
                //获取累积批次
                var wksComponentlot = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder)
                    .Select(s => s.lot_nbr);
                // For "Supervision" work orders each bound lot is looked up on its own and shown
                // under its primary part, using the same lookup as in GetLotInfo.
                foreach (var itemlot_nbr in wksComponentlot)
                {
                    // Same primary-part lookup as GetLotInfo, except that the part-type subquery
                    // uses a left join to master_part. Only the first matching row is used.
                    string sql = $@"  select  a.part_nbr v_p_part_nbr,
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
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='{SqlText(itemlot_nbr)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{SqlText(workorder)}' and a.lot_nbr='{SqlText(itemlot_nbr)}')";
                    var dataUnion = _packMaterialLotRepository.GetDataBySql(sql);
                    var primaryMaterial = new BaseService<lotGetMode>().ConvertDynamicToDto(dataUnion).FirstOrDefault();
                    // A bound lot with no primary-part match is left out of the result instead of
                    // causing an error.
                    if (primaryMaterial == null)
                    {
                        continue;
                    }
                    // Builds the lot's row with the primary part's number, description and
                    // supplier put in as literals. It is also filtered to this work order.
                    string woAllBom = $@" SELECT a.lot_nbr,a.lot_qty,'{SqlText(primaryMaterial.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{SqlText(primaryMaterial.v_p_part_desc)}' part_desc, '{SqlText(primaryMaterial.v_p_supplier_code)}' supplier_code,'{SqlText(primaryMaterial.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '{SqlText(itemlot_nbr)}' and a.workorder='{SqlText(workorder)}'";
                    var result1 = _packMaterialLotRepository.GetDataBySql(woAllBom);
                    // Rows are added to the result as each lot is processed. Union drops items its
                    // default equality treats as duplicates.
                    woBomlist = woBomlist.Union(result1).ToList();
                }
            }
            return woBomlist;
        }
        /// <summary>
        /// 获取打印时所需数据
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        public PrintBarce PrintBar(string serial_nbr)
        {
            // Returned with empty grades when the serial or its measurement values are missing.
            PrintBarce printBarce = new PrintBarce();

            // The connection is only handed to GradeGrouper and is disposed when the block ends.
            // The queries below go through the repositories.
            using (var iv2_conn = Config.MesMain())
            {
                // Takes the latest iv measurement row for the serial by wks_visit_date, joined to
                // its work order.
                string sql = $@"SELECT top 1 a.workorder,b.pmax,b.isc,b.ipm FROM assembly_status a
                LEFT JOIN mes_level2_iface.dbo.iv b ON a.serial_nbr = b.serial_nbr
                WHERE a.serial_nbr = '{SqlText(serial_nbr)}'
                ORDER BY b.wks_visit_date DESC";
                // Only the first row is read, which is the newest measurement because of the ORDER
                // BY.
                dynamic res0 = _assemblyStatusRepository.GetAssemblyStatusBySql(sql).ToList().FirstOrDefault();
                // Grading runs only when the work order and all three measurements (pmax, isc,
                // ipm) are present. Otherwise the empty response is returned.
                if (res0?.workorder != null && res0.pmax != null && res0.isc != null && res0.ipm != null)
                {
                    // The power grade is computed from pmax first. The current grade then takes
                    // isc, ipm and that power grade.
                    var grouper = new GradeGrouper(iv2_conn);
                    dynamic power_grade = grouper.Power(res0.workorder, res0.pmax);
                    dynamic current_grade = grouper.Current(res0.workorder, res0.isc, res0.ipm, power_grade);
                    // An empty current grade sets both grades to the text "NULL" and skips the
                    // database update.
                    if (string.IsNullOrEmpty(current_grade))
                    {
                        printBarce.power_grade = "NULL";
                        printBarce.current_grade = "NULL";
                        return printBarce;
                    }
                    // Saves both grades on the serial's assembly_status row. It goes through the
                    // pack-material repository's UpdateBySql even though it updates
                    // assembly_status.
                    string sqlupdate = $"UPDATE assembly_status SET power_grade = '{SqlText(Convert.ToString(power_grade))}', current_grade = '{SqlText(Convert.ToString(current_grade))}' WHERE serial_nbr = '{SqlText(serial_nbr)}'";
                    var res1 = _packMaterialLotRepository.UpdateBySql(sqlupdate);
                    // The grades are returned only after at least one row was updated.
                    if (res1 > 0)
                    {
                        printBarce.power_grade = power_grade;
                        printBarce.current_grade = current_grade;
                        return printBarce;
                    }
                    else
                    {
                        // Zero updated rows throws with the serial number and both grades rather
                        // than returning a partial response.
                        throw new Exception(string.Format("更新组件【{0}】的功率等级【{1}】和电流等级【{2}】失败。", serial_nbr, power_grade, current_grade));
                    }
                }
            }
            return printBarce;
        }
        public List<object> GetRecordBySerial(string serial_nbr)
        {
            // Lists every workstation visit of the serial, with workstation and process
            // descriptions from left joins, so visits with unknown workstations still appear.
            string sql2 = $@"SELECT a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,f.wks_desc,a.wks_visit_date,a.operator,g.process_code
                                  FROM mes_main.dbo.trace_workstation_visit a
                                  left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id
                                  left join mes_main.dbo.df_processes g on f.process_code=g.process_code
                                  where serial_nbr='{SqlText(serial_nbr)}' ";
            List<dynamic> result = _assemblyStatusRepository.GetAssemblyStatusBySql(sql2);
            // Sorted in memory by aiid, so the SQL needs no ORDER BY.
            return result.OrderBy(s => s.aiid).ToList();
        }
        /// <summary>
        /// 判断是否走栈板
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        public bool SerialIsPAllet(string serialNo)
        {
            // A serial counts as palletised only when pallet_nbr is neither NULL nor empty.
            string sql = @$"select serial_nbr from assembly_status where serial_nbr = '{SqlText(serialNo)}'
and (pallet_nbr is not null and pallet_nbr != '')";
            // An unknown serial returns no row, so it gives false just like a serial without a
            // pallet.
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql).ToList().Count > 0 ? true : false;
        }
    }
}
