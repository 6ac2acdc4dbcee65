/*
 * Validates and records a module's pass through a line-side station, and returns the BOM and
 * material-lot lists that the station screen shows. WksVisitCheck checks the module's status and
 * process route before a pass. GetLotInfo binds a scanned lot to a station. PasssStationLot then
 * reads the work-order BOM (GetWoBom) and the station's bound lots (GetLotList), writes the visit,
 * and deducts lot quantities in one unit-of-work transaction. PrintBar derives power and current
 * grades and stores them, and the remaining methods are read-only lookups. Every query is built as
 * SQL text, with quoted text values passed through SqlText first.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Application.Utils;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;
using Apewer.Source;
using Newtonsoft.Json;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// 清洗线边 业务逻辑
    /// </summary>
    public class CleaningService : ICleaningService
    {

        #region 构造

        private readonly ILogger<CleaningService> _logger;
        /// <summary>
        /// 事务
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// 组件状态服务
        /// </summary>
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;

        /// <summary>
        /// 组件工艺流程服务
        /// </summary>
        private readonly ICfgProcessRepository _cfgProcessRepository;

        /// <summary>
        /// 线边出站记录服务
        /// </summary>
        private readonly ITraceWorkstationLaminateAutoRepository _traceWorkstationLaminateAutoRepository;

        /// <summary>
        /// 工作记录服务
        /// </summary>
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;

        /// <summary>
        /// 物料批次服务
        /// </summary>
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;

        /// <summary>
        /// mbom服务
        /// </summary>
        private readonly ICfgBomMfgRepository _cfgBomMfgRepository;

        /// <summary>
        /// wo服务
        /// </summary>
        private readonly IWorkOrderRepository _workOrderRepository;

        /// <summary>
        /// 系统自定义实例属性服务
        /// </summary>
        private readonly IDfInstanceAttributeRepository _dfInstanceAttributeRepository;

        /// <summary>
        /// 工作站属性服务
        /// </summary>
        private readonly IConfigWorkstationAttributeRepository _configWorkstationAttributeRepository;

        /// <summary>
        /// 工作站物料维护
        /// </summary>
        private readonly IWksComponentRepository _wksComponentRepository;

        /// <summary>
        /// 组件物料批次记录
        /// </summary>
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;

        /// <summary>
        /// 组件工艺参数
        /// </summary>
        private readonly ITraceComponnetEqpparaRepository _traceComponnetEqpparaRepository;

        /// <summary>
        /// 不良
        /// </summary>
        private readonly IDefectRepository _defectRepository;

        /// <summary>
        /// 
        /// 不良记录
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;

        /// <summary>
        /// 班别
        /// </summary>
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;

        private readonly IProductSettingService _productSettingService;
        /// <summary>
        /// Pressure service supplies the queue-time check in WksVisitCheck and the lot-adequacy
        /// check in PasssStationLot.
        /// </summary>
        private readonly IPressureService _pressureService;
        /// <summary>
        /// Only stores the injected repositories and services; the database work happens in the
        /// methods below, which share _unitOfWork for their transactions.
        /// </summary>
        public CleaningService(ILogger<CleaningService> logger,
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
                                IPressureService pressureService
                               )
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
        /// SQL 字符串字面量转义
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal: O'Neil
            // becomes O''Neil. A null input returns null, which string concatenation turns into an
            // empty literal, so a null serial produces serial_nbr=''.
            return value?.Replace("'", "''");
        }

        public CheckResponse WksVisitCheck(string serialNo, string wksId) 
        {
            // Each check below sets VErrorMsg and returns at the first failure. On success, VWo
            // and Color are filled and VErrorMsg holds whatever the queue-time check returns.
            CheckResponse res = new CheckResponse();
            // Left joins keep the module row even when work-order, customer or color data is
            // missing. A missing route then shows up as an empty v_process_group_id, and a missing
            // color as the fallback text from isnull.
            string strSqlCheck = @"SELECT 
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
	                    where a.serial_nbr='" + SqlText(serialNo) + "'";

            // Only the first row is used. No row at all means the serial is not in
            // assembly_status.
            CkeckDateMode entityCheck = _assemblyStatusRepository.Query<CkeckDateMode>(strSqlCheck).FirstOrDefault();
            if (entityCheck == null)
            {
                res.VErrorMsg = Lang.KH2(20896L, "未找到组件【{0}】数据，请检查!!!", new string[]{serialNo});
                return res;
            }

            // A row can exist with an empty serial_status; that case gets its own message,
            // distinct from a missing row.
            if (string.IsNullOrEmpty(entityCheck.v_serial_status))
            {
                res.VErrorMsg = Lang.KH2(20897L, "组件序列号组件【{0}】不存在，请检查!!!", new string[]{serialNo});
                return res;
            }

            // Only status "G" may pass. Status "H" may also pass when Config.ControlPassH is true,
            // which is why the inner branch is left empty and execution falls through. Any other
            // status, for example "S", returns the not-allowed message with the status shown.
            if (entityCheck.v_serial_status != "G")
            {
                if (entityCheck.v_serial_status == "H" && Config.ControlPassH)
                {
                }
                else
                {
                    res.VErrorMsg = Lang.KH2(20908L, "组件【{0}】当前状态为: 【{1}】, 不允许过站！", new string[]{serialNo, entityCheck.v_serial_status});
                    return res;
                }
            }

            // The process group id is concatenated unquoted into the next query as a number, so it
            // must be present before that query is built.
            if (string.IsNullOrEmpty(entityCheck.v_process_group_id))
            {
                res.VErrorMsg = Lang.KH2(20917L, "工单【{0}】没有找到工艺路线配置信息，请检查!!!", new string[]{entityCheck.v_wo});
                return res;
            }

            // Set before the route lookup, so a later route or queue-time error still returns with
            // the work order and color filled in.
            res.VWo = entityCheck.v_wo;
            res.Color = entityCheck.source_desc;

            // Reads the route step one index after the module's current one, plus the step at the
            // current index. Example: current index 3 in group 12 reads d at process_idx 4 as the
            // next step and h at index 3 as the last step. The WHERE on d drops the row when no
            // step 4 exists. Both numbers are spliced in without quotes.
            string strSqlNextWksType = @"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
		                                 h.process_code v_last_wks_type
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='" + SqlText(wksId) + @"'
	                            left join config_process h on h.process_group_id = "+entityCheck.v_process_group_id+" and  "+entityCheck.v_current_process_idx+@" = h.process_idx
	                            where d.process_group_id = " + entityCheck.v_process_group_id + " and " + entityCheck.v_current_process_idx + " + 1 = d.process_idx";

            // No row and an empty next step type both mean the module has already passed the last
            // configured step, so both give the same message.
            var entityNextWksType = _cfgProcessRepository.Query<ConfigMode>(strSqlNextWksType).FirstOrDefault();
            if (entityNextWksType == null)
            {
                res.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", new string[]{serialNo});
                return res;
            }
            if (string.IsNullOrEmpty(entityNextWksType.v_next_wks_type))
            {
                res.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", new string[] { serialNo });
                return res;
            }

            // The queue-time check receives the process code at the module's current index
            // (v_last_wks_type), not the next step. Its result replaces VErrorMsg even on success.
            string checkQtimeResult = _pressureService.CheckPassQtime(serialNo, entityCheck.v_wo, entityCheck.v_area_code, wksId, entityNextWksType.v_last_wks_type);
            res.VErrorMsg = checkQtimeResult;

            return res;
           
        }

        public List<object> GetWoBom(string SerialNo,string ProcessCode)
        {
            // Lists BOM lines for the module's work order at one process code. LH holds a
            // comma-joined list of that part's lots in the same work order whose remaining
            // quantity still covers serial_requirement; FOR XML PATH builds ",L1,L2" and STUFF
            // removes the first character to leave "L1,L2". PartialVolume, balance, lot_qty and
            // llfx are constant placeholder columns. Because of the inner join, a BOM line whose
            // part is missing from master_part is dropped.
            string sql = @"SELECT b.workorder,c.bom_part_nbr,d.descriptions part_desc,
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
                                  where e.serial_nbr='" + SqlText(SerialNo) + "' and c.process_code='"+ SqlText(ProcessCode) + "'" + @"
                                  group by b.workorder,c.bom_part_nbr,d.descriptions,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc,c.real_nbr,c.orig_batch_nbr
                                  ,f.LH";
            var list= _assemblyStatusRepository.GetAssemblyStatusBySql(sql);

            return list;
        }

        /// <summary>
        /// 根据批次号获取物料信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            // Validates the scanned lot, replaces the station's binding for the lot's part type,
            // then returns lot details in WoBomlist. Any failure sets ErrMsg and returns early,
            // leaving WoBomlist unset.
            LotInfoResponse res = new LotInfoResponse();

            // The inner join means a lot whose part is absent from master_part yields no row, and
            // so the first error.
            string lotSql = @"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   inner join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                    WHERE a.lot_nbr='" + SqlText(model.v_lot_nbr) + "'";

            var lotInfoData = _packMaterialLotRepository.GetDataBySql(lotSql);
            List<LotInfo> listLotinfo = new BaseService<LotInfo>().ConvertDynamicToDto(lotInfoData);
            LotInfo entitylotinfo = listLotinfo.FirstOrDefault();
            if (entitylotinfo == null)
            {
                res.ErrMsg = "未获取到批次基本信息";
                return res;
            }

            if (string.IsNullOrEmpty(entitylotinfo.v_part_nbr))
            {
                res.ErrMsg = "未找到该批次物料, 请检查!!!";
                return res;
            }

            // Ordinal string comparison: the lot must belong to exactly the same work order as the
            // module.
            if (entitylotinfo.v_lot_wo != model.v_wo)
            {
                res.ErrMsg = "物料工单[" + entitylotinfo.v_lot_wo + "]与组件工单[" + model.v_wo + "]不符，请检查!!!";
                return res;
            }
            // A lot with remaining quantity equal to the requirement passes. For example,
            // remaining 2 with requirement 2 is accepted; remaining 1 with requirement 2 is
            // rejected.
            if (!(entitylotinfo.v_lot_qty_remaining >= entitylotinfo.v_serial_requirement))
            {
                res.ErrMsg = "物料数量不足，请更换批次!!!";
                return res;
            }

            // The part must appear in the manufacturing BOM of the lot's work order at the
            // requested process code.
            var wobom = _cfgBomMfgRepository.GetBomMfgByWo(entitylotinfo.v_lot_wo, entitylotinfo.v_part_nbr, model.process_code);// 获取mbom数据
            if (wobom.Count == 0)
            {
                res.ErrMsg = "物料与MBOM不符，请检查!!!";
                return res;

            }

            // The work order is read before the binding transaction, but its null check runs only
            // after the commit, so the binding is stored even when the work order then cannot be
            // found.
            wo_mfg w = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();
            try
            {
                _unitOfWork.BeginTran();
                // Removes any lot already bound for this station, work order and part type. After
                // a commit, the scanned lot is therefore the single bound lot for that part type.
                var result = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == entitylotinfo.v_part_type);
                wks_component entity = new wks_component();
                entity.wks_id = model.v_wks;
                entity.workorder = model.v_wo;
                entity.part_type = entitylotinfo.v_part_type;
                entity.part_nbr = entitylotinfo.v_part_nbr;
                entity.lot_nbr = model.v_lot_nbr;
                entity.lot_status = 1;
                var result1 = _wksComponentRepository.AddSingleBool(entity);
                // The commit needs both the delete and the insert to report true; either false
                // rolls back and returns the binding error.
                if (result && result1)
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
            catch (Exception)
            {
                // Any exception during binding is rolled back and reported with the same message;
                // the exception itself is not surfaced.
                _unitOfWork.RollBackTran();
                res.ErrMsg = "绑定机台工单物料批次失败";
                return res;
            }
            if (w == null)
            {
                res.ErrMsg = "未获取到工单数据";
                return res;
            }
            // For work orders of type "Supervision", the returned row shows the primary part
            // instead of the scanned lot's own part, as the code comment says.
            if (w.Order_Type == "Supervision")//返回 list<腔体>
            {
                // Finds a primary (is_primary '1') lot row of the same work order whose part type
                // matches the scanned lot's part type, and whose part equals the primary_part that
                // config_bom_mfg lists for the scanned lot's part.
                string sql = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + SqlText(model.v_wo) + "'"+ @"
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='" + SqlText(model.v_lot_nbr) + "')  and a.part_nbr=("+ @"
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + SqlText(model.v_wo)+"' and a.lot_nbr='"+ SqlText(model.v_lot_nbr) + "')";
                
                var lot_p = _packMaterialLotRepository.GetDataBySql(sql);
                List<lotGetMode> lot_p_List = new BaseService<lotGetMode>().ConvertDynamicToDto(lot_p);
                lotGetMode entity_p = lot_p_List.FirstOrDefault();
                // Without a matching primary-part lot, the Supervision path returns an error even
                // though the binding above was already committed.
                if (entity_p == null)
                {
                    res.ErrMsg = "主料批次未维护请检查!!!";
                    return res;
                }
                else
                {
                    // Quantities and dates still come from the scanned lot; only the part number,
                    // description, supplier code and supplier name are overwritten with the
                    // primary part's values as literal columns.
                    string sql_lot = @" SELECT a.lot_nbr,a.lot_qty,'" + SqlText(entity_p.v_p_part_nbr) + "' part_nbr,c.part_type,"+
                                        "'"+ SqlText(entity_p.v_p_part_desc) + "' part_desc, "+
                                        "'" + SqlText(entity_p.v_p_supplier_code) + "' supplier_code,"+
                                        "'" + SqlText(entity_p.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       inner join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       inner join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + SqlText(model.v_lot_nbr) + "'" ;

                    var dt = _packMaterialLotRepository.GetDataBySql(sql_lot);

                    res.WoBomlist = dt;
                    return res;
                }
            }
            else
            {
                // Returns the scanned lot's own details. The inner joins drop the row when its
                // supplier, part or part type record is missing, which leaves WoBomlist as an
                // empty list.
                string sql = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             inner join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             inner join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '"+ SqlText(model.v_lot_nbr) + "'";

                var dt = _packMaterialLotRepository.GetDataBySql(sql);

                res.WoBomlist = dt;
                return res;
            }

        }

        public string GetColor(string SerialNo)
        {
            // isnull covers a module with no matching color entry; the check below covers a serial
            // with no row at all, and both return the same fallback text.
            string sql = @"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                                    FROM[mes_main].[dbo].[assembly_status] a
                                    left join mes_main.dbo.df_source b
                                    on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                                    where a.serial_nbr = '" + SqlText(SerialNo) + "'";
            List<object> color = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            ColorData colorModel = new BaseService<ColorData>().ConvertDynamicToDto(color).FirstOrDefault();
            if (colorModel == null)
            {
                return "未找到颜色";
            }
            else
            {
                return colorModel.source_desc;
            }
        }

        /// <summary>
        /// Number of lot bindings at this station for the work order; zero means nothing is bound.
        /// </summary>
        private int IsWksComponent(string workorder, string wks_id)
        {
            // 获取 wkscomponenttable
            return _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Count;
        }

        /// <summary>
        /// 过站
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        public LotInfoResponse PasssStationLot(
            string v_wo,
            string process_code,
            string wks_id,
            string SerialNo,
            string v_shift_type,
            string Operator,
            string v_classTime,
            string UserName,
            string ClassTypeName
           )
        {
            // Stops at several gates. Without an error message, it returns the BOM list when lots
            // are inadequate or the module already visited an N50 station. With an error message,
            // it returns when a bound lot has too little left. Otherwise it writes the visit,
            // moves the module to the route's N50 step when one exists, records the lots used and
            // deducts their quantities, all in one transaction.
            LotInfoResponse res = new LotInfoResponse();
            List<object> WoBomList = GetWoBom(SerialNo,process_code); //获取wo-Bom数据
            List<object> LotList = GetLotList(wks_id, v_wo);
            // Compares the BOM lines against the lots bound at the station. The result decides
            // both the early return and whether lots are consumed later.
            bool isTrue = _pressureService.CheckLotIsadequate(WoBomList,LotList);
            // Inadequate lots return the BOM list without ErrMsg so the caller can show what is
            // missing. When the BOM for this process is empty, the pass continues and no lot
            // quantities are touched.
            if (!isTrue && WoBomList.Count > 0)
            {
                res.WoBomlist = WoBomList;
                return res;
            }

            //判断产品是不是包装物料  如果是包装物料  只允许过一次线边码垛站
            string str_0 = @"select a.aiid from trace_workstation_visit a
                                       left join config_workstation b on a.wks_id=b.wks_id
                                       where b.process_code ='N50' and a.serial_nbr='" + SqlText(SerialNo) + "'";
            // Any earlier visit by this serial at a workstation whose process code is N50 ends the
            // call with no new record and no error message.
            if (_traceWorkstationVisitRepository.GetBySQL(str_0).Count > 0)
            {
                res.WoBomlist = WoBomList;
                return res;
            }
            //开始工艺检查
            if (isTrue && WoBomList.Count>0) ///判断线上批次是否足够
            {
                // Selects bound lots of this work order that would go negative after one more
                // deduction. For example, remaining 1 with requirement 2 gives qty -1 and is
                // reported; remaining 2 with requirement 2 gives 0 and passes.
                string sql_com = @"	select 	lot_qty_remaining-serial_requirement as qty,lot_nbr  from pack_material_lot 
		                             WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component
			                            WHERE wks_id='" + SqlText(wks_id) + "' AND workorder='" + SqlText(v_wo) + "' )" + 
                                    @"  and lot_qty_remaining-serial_requirement<0  and workorder='" + SqlText(v_wo) + "'";
                var result_temp = _packMaterialLotRepository.GetDataBySql(sql_com);
                if (result_temp.Count > 0) //物料批次减去组件物料数量 判断是否小于0 如果小于0 则认为物料不足
                {
                    // Only the first short lot is converted for the message, even when several
                    // lots are short.
                    var data = new BaseService<LotNoEnough>().ConvertDynamicToDto(result_temp).FirstOrDefault();
                    res.ErrMsg = Lang.KH2(20911L, "材料不足,请更换材料,子批:【{0}】", new string[]
                    {
                        string.Join(",", data.lot_nbr.ToArray())
                    });
                    return res;
                }
            }

            // Built before the transaction. Convert.ToByte throws on shift text that is not a
            // number between 0 and 255, so such input fails before anything is written.
            trace_workstation_visit entity = new trace_workstation_visit();
            entity.serial_nbr = SerialNo;
            entity.schedule_nbr = v_wo;
            entity.wks_id = wks_id;
            entity.wks_visit_date = System.DateTime.Now;
            entity.visit_type = "P";
            entity.shift_type = Convert.ToByte(v_shift_type);
            // The UserName argument becomes Operator and the Operator argument becomes other_user.
            entity.Operator = UserName;
            entity.other_user = Operator;
            // An empty class time becomes today's date at midnight, via a round-trip through the
            // long date string; otherwise v_classTime is parsed as given.
            entity.ClassTime = (Extensions.IsEmpty(v_classTime) ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime));
            entity.ClassTypeName = ClassTypeName;
            entity.ProcessCode = process_code;
            // The transaction opens only after all checks, so early returns above never need a
            // rollback.
            _unitOfWork.BeginTran();

            // The returned id links the lot trace rows inserted below to this visit.
            int visitId =_traceWorkstationVisitRepository.SaveTraceWorkstationVisit(entity);
            // Looks up the N50 step in the module's route. If the route has one, the module's
            // process_idx and process_code are set to it; if not, assembly_status is left
            // unchanged.
            string sql_process = @"select c.process_idx, c.process_code from assembly_status a
                               left join New_WorkOrder_info b on a.workorder = b.workorder
                               left join config_process c on c.process_group_id = b.ProcessGroupId 
                                where serial_nbr = '"+ SqlText(SerialNo) + "' and c.process_code = 'N50'";
            List<object> process_code_list = _assemblyStatusRepository.GetBySQL(sql_process);
            string update_assemble = string.Empty;
            if (process_code_list != null && process_code_list.Count > 0)//部分工艺有已添加的工序
            {
                dynamic process = process_code_list.FirstOrDefault();
                String pc = "UPDATE assembly_status "+@" SET process_idx=" + process.process_idx + ", process_code='" + process.process_code + "' WHERE serial_nbr='" + SqlText(SerialNo) + "'";
                update_assemble = pc;
            }
            // The update runs only when one was built. Zero affected rows then rolls back the
            // visit and returns the failure message.
            if (Extensions.NotEmpty(update_assemble) && _assemblyStatusRepository.ExecuteSql(update_assemble) < 1)
            {
                _unitOfWork.RollBackTran();
                res.ErrMsg = Lang.KH2(20901L, "过站数据录入失败", new string[0]);
                return res;
            }
            // Lots are consumed only when the BOM for this process is non-empty and the bound lots
            // were judged adequate.
            if (isTrue && WoBomList.Count>0)
            {
                // Copies one row per lot binding at this station and work order into
                // trace_componnet_lot, stamped with the visit id, serial and current time. The
                // trailing select @@identity returns the last generated identity.
                string sql_temp_1 = @"  INSERT INTO dbo.trace_componnet_lot(wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,part_type,part_nbr,supplier_code,lot_nbr )
	    SELECT " + visitId + ",'" + SqlText(SerialNo) + @"',a.wks_id,'" + DateTime.Now.Lucid() + @"',a.part_type,a.part_nbr,b.supplier_code,a.lot_nbr
		FROM dbo.wks_component a
		left JOIN dbo.pack_material_lot b ON a.lot_nbr=b.lot_nbr
		WHERE a.wks_id='" + SqlText(wks_id) + "' AND a.workorder='" + SqlText(v_wo) + "';select @@identity";

                var result_1 = _traceComponnetLotRepository.InsetBySql(sql_temp_1);  //新增组件对应物料批次信息  

                // Deducts serial_requirement once from every lot bound at this station for the
                // work order. For example, remaining 10 with requirement 2 becomes 8.
                String str_sql_update = @"	UPDATE pack_material_lot  SET lot_qty_remaining=lot_qty_remaining-serial_requirement
		WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component WHERE wks_id='" + SqlText(wks_id) + "' AND workorder='" + SqlText(v_wo) + "' )" + @"
		  AND workorder='" + SqlText(v_wo) + "' ";
                var resule2 = _packMaterialLotRepository.UpdateBySql(str_sql_update);  //更新批次余量
              
                // When lots are consumed, the visit id, the trace insert and the quantity update
                // must each report at least one, otherwise the whole pass rolls back.
                if (visitId < 1 || result_1 < 1 || resule2 < 1)
                {
                    _unitOfWork.RollBackTran();
                    res.ErrMsg = Lang.KH2(20901L, "过站数据录入失败", new string[0]);
                    return res;
                }
            }
            _unitOfWork.CommitTran();
            return res;
        }

        public List<object> GetLotList(string wks_id, string workorder)
        {
            // The work order's Order_Type decides whether lots are listed as bound or with
            // primary-part details substituted.
            wo_mfg w = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();
            List<object> lot_List = new List<object>() ;
            if (w.Order_Type != "Supervision")
            {
                // Filtering on w.wks_id and w.workorder in the WHERE makes the wks_component left
                // join behave like an inner join: only lots bound at this station for this work
                // order are returned.
                string sql_lot = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             left join mes_main.dbo.wks_component w on a.lot_nbr=w.lot_nbr 
											 where w.wks_id='" + SqlText(wks_id) + "' and w.workorder='" + SqlText(workorder) + "' and a.workorder='" + SqlText(workorder) + "'";

                lot_List = _packMaterialLotRepository.GetDataBySql(sql_lot);
                return lot_List;
            }
            else
            {
                // For Supervision orders, each bound lot number is processed separately; the loop
                // variable holds a lot number, not SQL text.
                List<string> sql_lotlist = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Select(s => s.lot_nbr).ToList();
                foreach (string sql in sql_lotlist)
                {
                    string sql_lot_p = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + SqlText(workorder) + "'" + @"
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='" + SqlText(sql) + "')" + "  and a.part_nbr=(" + @"
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + SqlText(workorder) + "' and a.lot_nbr='" + SqlText(sql) + "')";

                    var lot_p = _packMaterialLotRepository.GetDataBySql(sql_lot_p);
                    List<lotGetMode> lot_p_List = new BaseService<lotGetMode>().ConvertDynamicToDto(lot_p);
                    lotGetMode entity_p = lot_p_List.FirstOrDefault();
                    if (entity_p == null)
                    {
                        // A bound lot with no matching primary-part lot is left out of the list
                        // rather than reported.
                        continue;
                    }

                    string sql_lot = @" SELECT a.lot_nbr,a.lot_qty,'" + SqlText(entity_p.v_p_part_nbr) + "' part_nbr,c.part_type,"+
                                        "'" + SqlText(entity_p.v_p_part_desc) + "' part_desc, "+
                                        "'"+SqlText(entity_p.v_p_supplier_code)+"' supplier_code,"+
                                        "'"+SqlText(entity_p.v_p_supplier)+@"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + SqlText(sql) + "' and a.workorder='" + SqlText(workorder) + "'" ;

                    var dt = _packMaterialLotRepository.GetDataBySql(sql_lot);
                    // Each lot's rows are appended to the accumulated list with Union.
                    lot_List =lot_List.Union(dt).ToList();
                   
                   
                }
            }
            return lot_List;
           
        }

        public PrintBarce PrintBar(string serial_nbr)
        {
            PrintBarce model = new PrintBarce();
            // The Config.MesMain client is used only by GradeGrouper; the row lookup and the
            // update go through the repositories.
            using (IDbClient db = Config.MesMain())
            {
                // Takes the module's most recent iv row by wks_visit_date. With no iv row, pmax
                // and the other values are null and an empty model is returned.
                string sql = @"SELECT top 1 a.workorder,b.pmax,b.isc,b.ipm FROM assembly_status a
                LEFT JOIN mes_level2_iface.dbo.iv b ON a.serial_nbr = b.serial_nbr
                WHERE a.serial_nbr = '" + SqlText(serial_nbr) + @"'
                ORDER BY b.wks_visit_date DESC";
                var customers = _assemblyStatusRepository.GetAssemblyStatusBySql(sql).ToList().FirstOrDefault();
                // Grading needs the work order, pmax, isc and ipm all present; otherwise the model
                // comes back with both grades unset.
                if (customers != null && customers.workorder != null && customers.pmax != null && customers.isc != null && customers.ipm != null)
                {
                    var grader = new GradeGrouper(db);
                    // The current grade is computed from isc and ipm together with the power grade
                    // just found, so the power grade must come first.
                    var power_grade = grader.Power(customers.workorder, customers.pmax);
                    var current_grade = grader.Current(customers.workorder, customers.isc, customers.ipm, power_grade);
                    // An empty current grade returns the text "NULL" for both grades and leaves
                    // assembly_status unchanged, even when a power grade was found.
                    if (string.IsNullOrEmpty(current_grade))
                    {
                        model.power_grade = "NULL";
                        model.current_grade = "NULL";
                        return model;
                    }
                    // Both grades are written in one update on the module's assembly_status row,
                    // executed through the material-lot repository.
                    string update_str = $"UPDATE assembly_status SET power_grade = '{power_grade}', current_grade = '{current_grade}' WHERE serial_nbr = '{SqlText(serial_nbr)}'";
                    if (_packMaterialLotRepository.UpdateBySql(update_str) > 0)
                    {
                        model.power_grade = power_grade;
                        model.current_grade = current_grade;
                        return model;
                    }
                    else
                    {
                        // Zero affected rows is treated as an error and thrown rather than
                        // returned in the model.
                        throw new Exception($"更新组件【{serial_nbr}】的功率等级【{power_grade}】和电流等级【{current_grade}】失败。");
                    }
                }
            }
            return model;
        }

        public List<object> GetRecordBySerial(string serial_nbr)
        {
            // Lists every station visit of the serial with workstation description and process
            // type.
            string sql = @"SELECT a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,f.wks_desc,a.wks_visit_date,a.operator,g.process_code
                                  FROM mes_main.dbo.trace_workstation_visit a
                                  left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id
                                  left join mes_main.dbo.df_processes g on f.process_code=g.process_code
                                  where serial_nbr='" + SqlText(serial_nbr) + "' ";
            List<dynamic> list = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);

            // The rows are sorted by visit aiid ascending in memory after the query.
            return list.OrderBy(s => s.aiid).ToList();
        }

        public bool SerialIsPAllet(string serialNo)
        {
            // True when the serial has a pallet_nbr that is neither null nor empty.
            string sql = @"select serial_nbr from assembly_status where serial_nbr = '"+ SqlText(serialNo) + "'and (pallet_nbr is not null and pallet_nbr != '')";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql).Count>0;
        }


    }
}
