/*
 * Serves a framing workstation: it checks whether a module serial may pass the station, lists the
 * work-order BOM lines for a process, binds a material lot to a workstation and lists or checks
 * the lots bound there. Most methods build SQL text with their inputs passed through EscapeSql and
 * read rows through repositories. The check methods report problems as error text in their
 * response objects and do not throw. GetLotInfo is the only method here that writes: inside a
 * unit-of-work transaction it replaces the station's binding for a part type. Work orders of type
 * "Supervision" take a separate path that reports each lot under its primary part and supplier.
 */
using Apewer;
using AutoMapper.Configuration;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using NPOI.OpenXmlFormats.Dml.Diagram;
using OfficeOpenXml.FormulaParsing.Excel.Functions.DateTime;
using RestSharp;
using RestSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Application.Services.Service.System;
using WebMes_L8.Core;
using WebMes_L8.Domain.Entity.L8;
using WebMes_L8.Domain.Entity.Main;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Main;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IQuality;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public class FramingService : IFramingService
    {
        private readonly ILogger<FramingService> _logger;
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
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly IPassingStationService _passingStationService;

        public FramingService(ILogger<FramingService> logger, IUnitOfWork unitOfWork, IAssemblyStatusRepository assemblyStatusRepository, ICfgProcessRepository cfgProcessRepository, ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository, ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IPackMaterialLotRepository packMaterialLotRepository, ICfgBomMfgRepository cfgBomMfgRepository, IWorkOrderRepository workOrderRepository, IDfInstanceAttributeRepository dfInstanceAttributeRepository, IWksComponentRepository wksComponentRepository, IConfigWorkstationAttributeRepository configWorkstationAttributeRepository, ITraceComponnetLotRepository traceComponnetLotRepository, IDefectRepository defectRepository, IQcVisitRepository qcVisitRepository, ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository, IDfShiftTypeRepository dfShiftTypeRepository, IProductSettingService productSettingService, IPressureService pressureService, IConfigWorkStationRepository configWorkStationRepository, IWorkOrderInfoRepository workOrderInfoRepository, IPassingStationService passingStationService)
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
        /// 工站过站验证
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public CheckResponse WksVisitCheck(string serialNo, string wksId)//工站过站验证
        {
            // The response starts empty; each failed check sets only VErrorMsg and returns, so
            // VWo, Color and nextProcess are filled only once their checks pass.
            CheckResponse response = new CheckResponse();
            //获取工单,产品，工艺路线，组件工艺单元数据
            string sql = $@"SELECT 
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
	                    where a.serial_nbr='{EscapeSql(serialNo)}'";
            // An unknown serial yields null. Because the joins are left joins, a serial whose work
            // order has no New_WorkOrder_info row still returns a row, with an empty group id that
            // is caught below.
            CkeckDateMode result = _assemblyStatusRepository.Query<CkeckDateMode>(sql).FirstOrDefault();

            if (result == null)
            {
                response.VErrorMsg = Lang.KH2(20896L, "未找到组件【{0}】数据，请检查!!!", serialNo + "");
                return response;
            }

            if (String.IsNullOrEmpty(result.v_serial_status))
            {
                response.VErrorMsg = Lang.KH2(20897L, "组件序列号组件【{0}】不存在，请检查!!!", serialNo + "");
                return response;
            }
                 
            // Status G passes. Status H passes only when Config.ControlPassH is true; any other
            // status, or H with the flag off, is refused. For example, H with the flag false makes
            // the inner condition true through the flag, so the module is refused.
            if(result.v_serial_status!="G")
            {
                if (result.v_serial_status!="H"|| !Config.ControlPassH)
                {
                    response.VErrorMsg = Lang.KH2(20908L, "组件【{0}】当前状态为: 【{1}】, 不允许过站！",serialNo,result.v_serial_status);
                    return response;
                }
            }
            if (String.IsNullOrEmpty(result.v_process_group_id))
            {
                response.VErrorMsg = Lang.KH2(20898L, "没有找到组件【{0}】工艺路线配置信息，请检查!!!",serialNo);
                return response;
            }
            // Work order and colour are set before the route checks, so a later failure still
            // returns them next to the error text.
            response.VWo = result.v_wo;
            response.Color= result.source_desc;
            //获取当前工艺单元和绑定工站对比
            string sql2 = $@"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
                                         f.descriptions now_process_desc,
		                                 h.process_code v_last_wks_type,
                                         i.process_code front_process
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='{EscapeSql(wksId)}'
	                            left join config_process h on h.process_group_id = {result.v_process_group_id} and  {result.v_current_process_idx} = h.process_idx
	                            left join df_processes f on h.process_code=f.process_code
                                left join config_process i on i.process_group_id = {result.v_process_group_id} and  {result.v_current_process_idx}-1 = i.process_idx
	                            where d.process_group_id = {result.v_process_group_id} and {result.v_current_process_idx} + 1 = d.process_idx";
            // Group id and index are spliced in unquoted as numbers. d is the step at current
            // index + 1; h is the current step, i is the previous one, and g supplies this
            // workstation's process code. The WHERE on d removes null-extended rows, so no row
            // returns when the workstation id is unknown or when no step exists at index + 1.
            ConfigMode configModel = _cfgProcessRepository.Query<ConfigMode>(sql2).FirstOrDefault();
            if (configModel == null)
            {
                response.VErrorMsg=Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo+"");
                return response;
            }
            // A next-step row exists but has no process code; this is reported with the same
            // out-of-route message.
            if (String.IsNullOrEmpty(configModel.v_next_wks_type))
            {
                response.VErrorMsg = Lang.KH2(20899L, "组件序列号【{0}】超出流程配置，请检查!!!", serialNo + "");
                return response;
            }
            // The module's next step must be the process this workstation is set to. For example,
            // a module at index 3 needs the step-4 process code to equal the workstation's
            // process_code.
            if (configModel.v_next_wks_type != configModel.v_visited_wks_type)
            {
                response.VErrorMsg = Lang.KH2(20916L, "此组件未过当前站点，组件【{0}】已不在装框站点，应当在【{1}】】，请检查!!!", serialNo + "", configModel.v_next_wks_type_desc);
                return response;
            }
            response.nextProcess=configModel.v_next_wks_type;
            // The text CheckPassQtime returns becomes VErrorMsg, while VWo, Color and nextProcess
            // are already filled. The current step's code is passed as the last visited process.
            string done= _pressureService.CheckPassQtime(serialNo, result.v_wo, result.v_area_code, wksId, configModel.v_last_wks_type);
            response.VErrorMsg = done;
            //钩子
            Apewer.RuntimeUtility.InBackground(() =>
            {
                // It fires only for the talbefen profile and only when a hook URL is configured.
                // Everywhere else this block does nothing.
                if (Config.Profile == "talbefen" && Config.M45HookOk.NotEmpty())
                {
                    // icb starts empty, so a failed lookup leaves no code and no HTTP call is
                    // made.
                    string icb = "";
                    //查询机台号
                    using (Apewer.Source.SqlClient ddm = Config.MesMain())
                    {
                        // A null cell becomes "", which the NotEmpty test below treats as no code.
                        icb = Apewer.Source.SourceUtility.SimpleCell(ddm, string.Format("select icb_ecode from config_workstation where wks_id = '{0}'", EscapeSql(wksId))) ?? "";
                    }
                    if (icb.NotEmpty())
                    {
                        // The {icbcode} placeholder in the configured URL is replaced with the
                        // workstation's code, and the response text is written to the log.
                        string aaa = Apewer.NetworkUtility.HttpGet(Config.M45HookOk.Replace("{icbcode}", icb), 30000).ResponseData.Text();
                        Apewer.Logger.Write("装框钩子","OK", aaa);
                    }
                }
            });
            return response;
        }

        /// <summary>
        /// 获取工单Bom
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="ProcessCode"></param>
        /// <returns></returns>
        public List<object> GetWoBom(string SerialNo, string ProcessCode)//获取工单Bom
        {
            // Lists the BOM lines of the serial's work order for one process. LH joins, per work
            // order and part, the lot numbers whose remaining quantity still covers one serial
            // requirement; STUFF removes the leading comma from the FOR XML PATH output, so lots
            // L1 and L2 give 'L1,L2'. Because the WHERE filters on c, lines without a BOM row drop
            // out. The GROUP BY collapses repeated lines, and PartialVolume, balance, lot_qty and
            // llfx come back as null or 0.00.
            string sql = $@"SELECT b.workorder,c.bom_part_nbr,d.descriptions part_desc,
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
                                  where e.serial_nbr='{EscapeSql(SerialNo)}' and c.process_code='{EscapeSql(ProcessCode)}'
                                  group by b.workorder,c.bom_part_nbr,d.descriptions,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc,c.real_nbr,c.orig_batch_nbr
                                  ,f.LH";

            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);

            
        }

        /// <summary>
        /// 获取批次物料信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            LotInfoResponse response = new LotInfoResponse();

            // The lot is looked up by lot number and work order together, so a lot registered
            // under another order finds no row and gets the first error below.
            string sql = $@"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   left join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                    WHERE a.lot_nbr='{EscapeSql(model.v_lot_nbr)}' and a.workorder = '{EscapeSql(model.v_wo)}'";
            List<dynamic> lotInfo = _packMaterialLotRepository.GetDataBySql(sql);
            List<LotInfo> rs = new BaseService<LotInfo>().ConvertDynamicToDto(lotInfo);
            LotInfo lotInfoModel = rs.FirstOrDefault();

            if (lotInfoModel == null)
            {
                response.ErrMsg = Lang.KH2(20882L, "未获取到批次基本信息");
                return response;
            }

            
            // A lot row whose part has no part number gets a separate message from the missing-row
            // case.
            if (String.IsNullOrEmpty(lotInfoModel.v_part_nbr))
            {
                response.ErrMsg =Lang.KH2(20883L, "未找到该批次物料, 请检查!!!");
                return response;
            }
            if (lotInfoModel.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = Lang.KH2(20892L, "物料工单【{0}】与组件工单【{1}】不符，请检查!!!", lotInfoModel.v_lot_wo, model.v_wo);
                return response;
            }

            // Only the first returned row's part_type drives the binding and route checks that
            // follow.
            List<object> parttypelist = _packMaterialLotRepository.GetMaterial(model.v_wo, new List<string>() { model.v_lot_nbr });
            if (!parttypelist.Any())
            {
                response.ErrMsg = Lang.KH2(131325L, "原材料信息获取失败");
                return response;
            }
            dynamic parttype = parttypelist.FirstOrDefault();
            //剔除该工站物料类型已经绑定其他批次
            string sql2 = $@"select * from mes_main.dbo.wks_component com where com.wks_id = '{EscapeSql(model.v_wks)}' and com.workorder = '{EscapeSql(model.v_wo)}' and com.lot_status = '1' and part_type ='{EscapeSql(parttype.part_type)}'";
            // Any active binding (lot_status '1') at this station for this work order and part
            // type stops the call, whatever its lot number.
            if (_wksComponentRepository.GetBySQL(sql2).Count > 0)
            {
                response.ErrMsg = Lang.KH2(131326L, "机台已绑定同类型的材料，无需再绑定");
                return response;
            }

            List<dynamic> bomList = _workOrderRepository.GetUsingMaterial(model.v_wo);
            // The work order's in-use material list must contain a line for this process with the
            // lot's part type.
            if (bomList.FindAll(s => (s.process_code == model.process_code && s.part_type == parttype.part_type)).Count == 0)
            {
                response.ErrMsg = Lang.KH2(131327L, "该站点无需绑定此物料，请检查");
                return response;
            }
            // A missing quantity or requirement counts as too little. For example, remaining 5
            // against requirement 6 fails, and 6 against 6 passes.
            if (!lotInfoModel.v_lot_qty_remaining.HasValue || !lotInfoModel.v_serial_requirement.HasValue || lotInfoModel.v_lot_qty_remaining < lotInfoModel.v_serial_requirement) 
            {
                response.ErrMsg = Lang.KH2(20884L, "物料数量不足，请更换批次!!!");
                return response;
            }
            // The lot's part must appear in the manufacturing BOM of its work order for this
            // process.
            if (_cfgBomMfgRepository.GetBomMfgByWo(lotInfoModel.v_lot_wo, lotInfoModel.v_part_nbr, model.process_code).Count == 0)      
            {
                response.ErrMsg = Lang.KH2(20885L, "物料与MBOM不符，请检查!!!");
                return response;
            }

            // The work order is read before the transaction but checked for null only after the
            // binding has been committed.
            wo_mfg woModel = _workOrderRepository.GetWoListByWorkOrder(model.v_wo).FirstOrDefault();

            try
            {
                // Deleting the previous binding for the station, work order and part type and
                // inserting the new one happen in one transaction. If either call reports false or
                // throws, both are rolled back and the same error text is returned.
                _unitOfWork.BeginTran();
                bool bo1 = _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == lotInfoModel.v_part_type);
                wks_component wksComponentModel = new wks_component();
                wksComponentModel.wks_id = model.v_wks;
                wksComponentModel.workorder = model.v_wo;
                wksComponentModel.part_type = lotInfoModel.v_part_type;
                wksComponentModel.part_nbr = lotInfoModel.v_part_nbr;
                wksComponentModel.lot_nbr = model.v_lot_nbr;
                // 1 marks the binding active, which is the value the duplicate check above filters
                // on.
                wksComponentModel.lot_status = 1;
                bool bo2 = _wksComponentRepository.AddSingleBool(wksComponentModel);
                if (bo1 && bo2)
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
                _unitOfWork.RollBackTran();
                response.ErrMsg = Lang.KH2(20889L, "绑定机台工单物料批次失败");
                return response;
            }

            //主+副类型信息获取
            if (woModel == null)
            {
                response.ErrMsg = Lang.KH2(20890L, "未获取到工单数据");
                return response;
            }
            // For Supervision orders, the query finds the primary BOM part (is_primary '1') that
            // has the same part type as the lot and equals the primary_part of the lot's BOM line,
            // and returns its number, description, supplier code and supplier name.
            if (woModel.Order_Type == "Supervision")
            {
                string sql2222 = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{ EscapeSql(model.v_wo) }'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='{ EscapeSql(model.v_lot_nbr) }')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{ EscapeSql(model.v_wo) }' and a.lot_nbr='{ EscapeSql(model.v_lot_nbr)}')";
                List<dynamic> ff = _packMaterialLotRepository.GetDataBySql(sql2222);
                lotGetMode zzz = new BaseService<lotGetMode>().ConvertDynamicToDto(ff).FirstOrDefault();
                if (zzz == null)
                {
                    response.ErrMsg = Lang.KH2(20891L, "主料批次未维护请检查!!!");
                    return response;
                }
                // Those four primary-part values are spliced in as literals in place of the lot's
                // own part and supplier columns; quantities, dates and batch numbers still come
                // from the lot row.
                string sql3 = $@" SELECT a.lot_nbr,a.lot_qty,'{EscapeSql(zzz.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{EscapeSql(zzz.v_p_part_desc)}' part_desc, '{EscapeSql(zzz.v_p_supplier_code) }' supplier_code,'{EscapeSql(zzz.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.workorder='{EscapeSql(model.v_wo)}' and a.lot_nbr = '{EscapeSql(model.v_lot_nbr)}'";
                List<dynamic> wolist = _packMaterialLotRepository.GetDataBySql(sql3);
                response.WoBomlist = wolist;
                return response;
            }
            else
            {
                // Other order types return the lot's own part, part type and supplier
                // descriptions.
                string sql4 = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.workorder='{EscapeSql(model.v_wo)}' and a.lot_nbr= '{EscapeSql(model.v_lot_nbr)}'";
                List<dynamic> wolist = _packMaterialLotRepository.GetDataBySql(sql4);
                response.WoBomlist = wolist;
                return response;
            }
        }

        /// <summary>
        /// 获取组件颜色
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        public string GetColor(string SerialNo)//获取组件颜色
        {
            // isnull turns an unmapped colour value into the fallback text inside the row itself.
            string sql = $@"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                                    FROM[mes_main].[dbo].[assembly_status] a
                                    left join mes_main.dbo.df_source b
                                    on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                                    where a.serial_nbr = '{EscapeSql(SerialNo)}'";

            List<dynamic> list= _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            // A missing colour mapping gives a row with the text '未找到颜色', because of isnull;
            // an unknown serial gives no row and the same text.
            return new BaseService<ColorData>().ConvertDynamicToDto(list).FirstOrDefault()?.source_desc ?? "未找到颜色";
        }

        private int IsWksComponent(string workorder, string wks_id)
        {
            // Counts every binding for the station and work order, whatever its lot_status.
            return _wksComponentRepository.QueryList(s=>s.wks_id ==wks_id&&s.workorder==workorder).Count;
        }

        /// <summary>
        /// The work order is looked up first and its Order_Type picks one of two query paths.
        /// </summary>
        public List<object> GetLotList(string wks_id, string workorder)
        {
            wo_mfg Model = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();
            List<dynamic> result = new List<dynamic>();
            string sql3;
            if (Model.Order_Type != "Supervision")
            {
                // The WHERE on w makes the left join to wks_component act as an inner join, so
                // only lots bound to this station and work order return. lot_status is not
                // filtered, so inactive bindings are listed too.
                sql3 = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             left join mes_main.dbo.wks_component w on a.lot_nbr=w.lot_nbr and a.workorder = w.workorder
						                             where w.wks_id='{EscapeSql(wks_id)}' and w.workorder='{EscapeSql(workorder)}'";
                result = _packMaterialLotRepository.GetDataBySql(sql3);
                return result;
            }
            else
            {
                // Supervision path: each bound lot goes through the same primary-part lookup as
                // GetLotInfo. A lot with no matching primary part is skipped without a message.
                List<wks_component> llot = _wksComponentRepository.QueryList(s=>s.wks_id ==wks_id&&s.workorder == workorder);
                if (llot.Count != 0)
                {
                    foreach (string lot_nbr in llot.Select(s=>s.lot_nbr))
                    {
                        string sql2222 = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{ EscapeSql(workorder) }'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='{ EscapeSql(lot_nbr) }')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{ EscapeSql(workorder) }' and a.lot_nbr='{ EscapeSql(lot_nbr)}')";
                        List<dynamic> ff = _packMaterialLotRepository.GetDataBySql(sql2222);
                        if (ff.Count != 0)
                        {
                            lotGetMode zzz = new BaseService<lotGetMode>().ConvertDynamicToDto(ff).FirstOrDefault();
                            sql3 = $@" SELECT a.lot_nbr,a.lot_qty,'{EscapeSql(zzz.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{EscapeSql(zzz.v_p_part_desc)}' part_desc, '{EscapeSql(zzz.v_p_supplier_code) }' supplier_code,'{EscapeSql(zzz.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.workorder='{ EscapeSql(workorder)}'and a.lot_nbr = '{ EscapeSql(lot_nbr)}'";
                            List<dynamic> ffh = _packMaterialLotRepository.GetDataBySql(sql3);
                            // Each lot's rows are added to the running list with Union, so an
                            // empty station returns an empty list.
                            result = result.Union(ffh).ToList();
                        }
                    }
                }
                return result;
            }

        }

        /// <summary>
        /// Returns true only when every part type in the BOM list has at least one lot of that
        /// type. For example, BOM types A, A and B with lots of type A only return false when B is
        /// reached. Lot quantities are not compared, and an empty BOM list returns true.
        /// </summary>
        public bool CheckLotIsadequate(List<dynamic> bomList, List<dynamic> lotList)
        {
            List<BomListDto> bomlist = new BaseService<BomListDto>().ConvertDynamicToDto(bomList);
            List<LotListDto> lotlist = new BaseService<LotListDto>().ConvertDynamicToDto(lotList);
            foreach (var model in bomlist.GroupBy(s => s.part_type).Select(s => new { name = s.Key, count = s.Count() }))
            {
                if (lotlist.FindAll(s => s.part_type == model.name).Count < 1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b. Null stays null, which interpolates as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
