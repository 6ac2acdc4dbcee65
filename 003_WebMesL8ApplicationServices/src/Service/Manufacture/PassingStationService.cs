using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;
using System.Data.Common;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// 过站操作服务实现
    /// 包含组件过站、物料批次维护、组件补站等业务逻辑
    /// </summary>
    public partial class PassingStationService : IPassingStationService
    {
        private readonly ILogger<PassingStationService> _logger;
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

        private readonly IDfUserRepository _dfUserRepository;

        private readonly IDefectRepository _defectRepository;
        private readonly IQcVisitRepository _qcVisitRepository;

        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        
        private readonly IConfigWorkStationRepository _configWorkStationRepository;

        public PassingStationService(
            ILogger<PassingStationService> logger,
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
            ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository,
            IDefectRepository defectRepository,
            IQcVisitRepository qcVisitRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            IDfUserRepository dfUserRepository,
            IConfigWorkStationRepository configWorkStationRepository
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
            _traceComponnetEqpparaRepository = traceComponnetEqpparaRepository;
            _defectRepository = defectRepository;
            _qcVisitRepository = qcVisitRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _dfUserRepository = dfUserRepository;
            _configWorkStationRepository = configWorkStationRepository;
        }



        /// <summary>
        /// 校验序列号是否可以过站
        /// 1. 序列状态是否为G或H
        /// 2. 当前站点是否是再次过站（有工艺流程配置）
        /// 3. 要过站的站点类型是否有问题
        /// 4. 有没有超出QTime限制
        /// </summary>
        public CheckResponse WksVisitCheck(string serialNo, string wksId)
        {
            var model = new CheckResponse();

            string getWoCheckDataSql = @"SELECT 
                                a.workorder v_wo,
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
	                    where a.serial_nbr='" + SqlText(serialNo) + "'";
            var woData = _assemblyStatusRepository.GetAssemblyStatusBySql(getWoCheckDataSql);
            var woCheckModel = new BaseService<CkeckDateMode>().ConvertDynamicToDto(woData).FirstOrDefault();
            if (woCheckModel != null)
            {
                if (string.IsNullOrEmpty(woCheckModel.v_serial_status))
                {
                    model.VErrorMsg = "组件序列号不存在，请检查!!!";
                    return model;
                }
                if (woCheckModel.v_serial_status != "G")
                {
                    if (woCheckModel.v_serial_status == "H" && Config.ControlPassH)
                    {
                        //pass
                    }
                    else
                    {
                        model.VErrorMsg = "组件当前状态为: ' " + woCheckModel.v_serial_status + " ', 不允许过站！";
                        return model;
                    }
                }
                if (string.IsNullOrEmpty(woCheckModel.v_process_group_id))
                {
                    model.VErrorMsg = "没有找到工艺路线配置信息，请检查!!!";
                    return model;
                }
                model.VWo = woCheckModel.v_wo;
            }
            else
            {
                model.VErrorMsg = "未找到组件数据，请检查!!!";
                return model;
            }

            var getSqlW = @"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
		                                 h.process_code v_last_wks_type
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='" + wksId + @"'
	                            left join config_process h on h.process_group_id = "
                                + woCheckModel.v_process_group_id + " and  " + woCheckModel.v_current_process_idx + @" = h.process_idx
	                            where d.process_group_id = "
                                + woCheckModel.v_process_group_id + " and " + woCheckModel.v_current_process_idx + " + 1 = d.process_idx";

            var data = _cfgProcessRepository.GetDataBySql(getSqlW);
            var currentModel = new BaseService<ConfigMode>().ConvertDynamicToDto(data).FirstOrDefault();
            if (currentModel != null)
            {
                if (string.IsNullOrEmpty(currentModel.v_next_wks_type))
                {
                    model.VErrorMsg = "超出流程配置，请检查!!!";
                    return model;
                }
                if (currentModel.v_next_wks_type != currentModel.v_visited_wks_type)
                {
                    if (currentModel.v_next_wks_type == "N30") //层压
                    {
                        if (_traceWorkstationLaminateAutoRepository.GetCheckDataBySer(serialNo).aiid <= 0)
                        {
                            model.VErrorMsg = "此组件当前站点为: '" + currentModel.v_next_wks_type_desc + "', 请检查!!!";
                            return model;
                        }
                        else
                        {
                            //当前站点
                            var nowProcessSql = @" SELECT  process_idx process_idx  FROM mes_main.dbo.assembly_status	 WHERE serial_nbr = '" + serialNo + "'";
                            var nowProcessdata = _assemblyStatusRepository.GetAssemblyStatusBySql(nowProcessSql);
                            var nowProcessModel = new BaseService<ProcessMode>().ConvertDynamicToDto(nowProcessdata).FirstOrDefault();

                            var checkProcessSql = @"SELECT  c.process_idx process_idx
						                                 FROM mes_main.dbo.assembly_status a
						                                 LEFT JOIN mes_main.dbo.config_products b ON a.product_code = b.product_code
						                                 LEFT JOIN mes_main.dbo.config_process c ON b.process_group_id = c.process_group_id
						                                 WHERE a.serial_nbr = '" + serialNo + "' AND c.process_code = '" + currentModel.v_visited_wks_type + "'";
                            var checkProcessdata = _assemblyStatusRepository.GetAssemblyStatusBySql(checkProcessSql);
                            var checkProcessModel = new BaseService<ProcessMode>().ConvertDynamicToDto(checkProcessdata).FirstOrDefault();
                            if (checkProcessModel != null && checkProcessModel.process_idx != null && nowProcessModel!=null && nowProcessModel.process_idx != null)
                            {
                                if (nowProcessModel.process_idx + 1 != checkProcessModel.process_idx)
                                {
                                    model.VErrorMsg = "此组件当前站点为: 层压, 请检查!!!";
                                    return model;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (currentModel.v_visited_wks_type == "N30" || currentModel.v_visited_wks_type == "N05")     //层压、电池自动站
                    {
                        var getProcessIdx = @"SELECT COUNT(c.process_idx) v_has_inspection_process
						FROM dbo.assembly_status a
						left join dbo.config_products b on a.product_code=b.product_code
						left join dbo.config_process c on b.process_group_id=c.process_group_id and c.process_code='" + currentModel.v_visited_wks_type + @"' WHERE a.serial_nbr='" + serialNo + @"'";

                        if (new BaseService<GetInspectionProcess>().ConvertDynamicToDto(_assemblyStatusRepository.GetAssemblyStatusBySql(getProcessIdx)).FirstOrDefault()?.v_has_inspection_process > 0)
                        {

                            model.VErrorMsg = "此组件当前站点为: '" + currentModel.v_next_wks_type_desc + "', 请检查!!!";
                            return model;
                        }
                    }
                }
            }

            if (currentModel != null)
            {
                var getTimeCnstrntSql = @"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time,ISNULL(a.time_last,b.time_last) v_time_last
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='" + woCheckModel.v_wo + "' and a.wks_type='" + currentModel.v_last_wks_type + @"' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='" + woCheckModel.v_area_code + "' and b.wks_type='" + currentModel.v_last_wks_type + @"' and b.active_flag='Y'
	                                where c.serial_nbr='" + serialNo + "'";

                var tcdata = _assemblyStatusRepository.GetAssemblyStatusBySql(getTimeCnstrntSql);
                var tcModel = new BaseService<ConstraintMode>().ConvertDynamicToDto(tcdata).FirstOrDefault();
                if (tcModel != null && tcModel.v_constraint_time != null && tcModel.v_constraint_type != null)
                {
                    //QTime检查
                    var getVisitTimeSql = @"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='" + currentModel.v_last_wks_type + @"'
			                            WHERE a.serial_nbr='" + serialNo + @"'  ORDER by aiid DESC";
                    var timeSql = _traceWorkstationVisitRepository.GetDataBySql(getVisitTimeSql);
                    var tmModel = new BaseService<TimeMode>().ConvertDynamicToDto(timeSql).FirstOrDefault();
                    if (tmModel == null)
                    {
                        model.VErrorMsg = serialNo + "过站失败，未检测到 '" + currentModel.v_last_wks_type + "'过站时间";
                        return model;
                    }
                    if (tcModel.v_constraint_time > 0)
                    {
                        if (tmModel.v_time_span < tcModel.v_constraint_time)
                        {
                            model.VErrorMsg = "QTime时间不足，当前是 '" + tmModel.v_time_span + "'分钟!!!";
                            return model;
                        }                     
                    }

                    if (tcModel.v_time_last > 0)
                    {
                        if (tmModel.v_time_span > tcModel.v_time_last)
                        {
                            //数据扣留  
                            var uqId = Guid.NewGuid().ToString();
                            var extSql = @"INSERT INTO [dbo].[defects]( [serial_nbr], [wks_id], [create_date], [remark], [defect_position], [according_std], [operator], [process_code], [process_code_desc], [defect_cell_qty], [Mark], [UniqueId],defect_type_id) VALUES 
                                       ( '" + serialNo + "', '" + wksId + "', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', '超时扣留', NULL, NULL, '', '', '超时扣留', 0, NULL, '" + uqId + "',0);";
                            var extCount = _defectRepository.ExecuteSql(extSql);

                            var excSql = @"INSERT INTO [dbo].[qc_visit]( [serial_nbr], [schedule_nbr], [serial_status], [create_date], [visit_type], [operator], [wks_id], [MendingOperator], [exterior_grade], [Mark], [ReworkPorcessCode], [el_grade], [UniqueId]) VALUES 
                                        ( '" + serialNo + "',  '" + woCheckModel.v_wo + "', 'H',  '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"', 'H',null, '" + wksId + @"', NULL, NULL, '超时扣留', NULL, NULL, '" + uqId + @"');";
                            var excCount = _qcVisitRepository.ExecuteSql(excSql);
                            var psSql = @"UPDATE [dbo].[assembly_status] SET serial_status='H',last_update='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"'  where serial_nbr='" + serialNo + "'";
                            var psCount = _assemblyStatusRepository.ExecuteSql(psSql);
                            if (extCount < 1 || excCount < 1 || psCount < 1)
                            {
                                model.VErrorMsg = "条码扣留失败,QTime超过最长过站时间，当前是 '" + tmModel.v_time_span + "'分钟!!!";
                                return model;
                            }
                            model.VErrorMsg = "QTime超过最长过站时间，当前是 '" + tmModel.v_time_span + "'分钟!!!";
                            return model;
                        }
                    }

                }
            }
            return model;
        }

        /// <summary>
        /// 获取工单BOM信息
        /// </summary>
        /// <param name="SerialNo">序列号</param>
        /// <param name="ProcessCode">工序代码</param>
        /// <returns>BOM物料列表</returns>
        public List<object> GetWoBom(string SerialNo, string ProcessCode)
        {
            var sql = @"SELECT b.workorder,c.bom_part_nbr,d.descriptions part_desc,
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
                                  where e.serial_nbr='" + SerialNo + "' and c.process_code='" + ProcessCode + @"'
                                  group by b.workorder,c.bom_part_nbr,d.descriptions,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc,c.real_nbr,c.orig_batch_nbr
                                  ,f.LH";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        /// <summary>
        /// 获取物料批次详细信息并验证
        /// </summary>
        /// <param name="model">批次查询参数</param>
        /// <returns>批次信息响应</returns>
        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            LotInfoResponse response = new LotInfoResponse();

            //2. 根据批次号查询批次信息
            string sql = @"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   left join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                    WHERE a.lot_nbr='" + SqlText(model.v_lot_nbr) + "'";
            var data=_packMaterialLotRepository.GetDataBySql(sql);
            var InfoModel= new BaseService<LotInfo>().ConvertDynamicToDto(data);
            var info = InfoModel.FirstOrDefault();
            if (info == null)
            {
                response.ErrMsg = "未获取到批次基本信息";
                return response;
            }

            if (string.IsNullOrEmpty(info.v_part_nbr))
            {
                response.ErrMsg = "未找到该批次物料, 请检查!!!";
                return response;
            }
            if (info.v_lot_wo != model.v_wo)
            {
                response.ErrMsg = "物料工单[" + info.v_lot_wo + "]与组件工单[" +model.v_wo+ "]不符，请检查!!!";
                return response;
            }
            if (!(info.v_lot_qty_remaining != null && info.v_serial_requirement != null && info.v_lot_qty_remaining >= info.v_serial_requirement))
            {
                response.ErrMsg = "物料数量不足，请更换批次!!!";
                return response;
            }
            if (_cfgBomMfgRepository.GetBomMfgByWo(info.v_lot_wo, info.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = "物料与MBOM不符，请检查!!!";
                return response;
            }

            //校验组件入EVA是否超过天数
            var wo = _workOrderRepository.GetWoListByWorkOrder(model.v_wo)?.FirstOrDefault();
            if(wo !=null && model.process_code == "M15" && wo.customer == "JK")
            {
                var evaCheckSetting= _dfInstanceAttributeRepository.GetAttribute("CHECK_EVA_VALID_PERIOD");
                if(evaCheckSetting != null && evaCheckSetting.string_value =="1")
                {
                    if(info.v_part_type == "EVA" || info.v_part_type == "EVA2")
                    {
                        var evaTimeConfig= _configWorkstationAttributeRepository.GetAttributeConfig("M15", "EVA_VALID_PERIOD");
                        if (evaTimeConfig != null && evaTimeConfig.int_value != null)
                        {
                            var timeSql = @"SELECT   DATEDIFF(minute, b.create_date,GETDATE()) v_time_span FROM dbo.pack_material_lot b
			                                  WHERE b.lot_nbr='" + SqlText(model.v_lot_nbr) + @"'";
                            var tmResult = _packMaterialLotRepository.GetDataBySql(timeSql);
                            var tmModel = new BaseService<TimeMode>().ConvertDynamicToDto(tmResult).FirstOrDefault();
                            if(tmModel != null)
                            {
                                if(tmModel.v_time_span > evaTimeConfig.int_value)
                                {
                                    response.ErrMsg = "超过EVA有效期，距离分批时间:'" + tmModel.v_time_span + "'分钟!!!";
                                    return response;
                                }
                            }
                            else
                            {
                                response.ErrMsg = "未获取到分批时间";
                                return response;
                            }
                        }
                        else
                        {
                            response.ErrMsg = "未找到EVA有效期时间, 请检查配置!!!";
                            return response;
                        }
                    }
                }
            }

            _wksComponentRepository.Delete(s=>s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == info.v_part_type);
            var result =new wks_component();
            result.wks_id = model.v_wks;
            result.workorder = model.v_wo;
            result.part_type = info.v_part_type;
            result.part_nbr = info.v_part_nbr;
            result.lot_nbr = model.v_lot_nbr;
            result.lot_status = 1;
            _wksComponentRepository.AddSingleBool(result);

            //6. 返回物料批次详情
            var woInfo = wo;
            if (woInfo == null)
            {
                response.ErrMsg = "未获取到工单数据";
                return response;
            }
            if (woInfo.Order_Type == "Supervision")
            {
                var sql1 = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + model.v_wo + @"'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr='" + SqlText(model.v_lot_nbr) + @"')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + model.v_wo + "' and a.lot_nbr='" + SqlText(model.v_lot_nbr) + "')";
                var data1=_packMaterialLotRepository.GetDataBySql(sql1);
                var partInfoModel = new BaseService<lotGetMode>().ConvertDynamicToDto(data1);
                var partInfo = partInfoModel.FirstOrDefault();

                if(partInfo == null)
                {
                    response.ErrMsg = "主料批次未维护请检查!!!";
                    return response;
                }
                var sql2 = @" SELECT a.lot_nbr,a.lot_qty,'" + partInfo.v_p_part_nbr + @"' part_nbr,c.part_type,
                                        '" + partInfo.v_p_part_desc + @"' part_desc, '" + partInfo.v_p_supplier_code + @"' supplier_code,'" + partInfo.v_p_supplier + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + SqlText(model.v_lot_nbr) + "'";
                var data2 = _packMaterialLotRepository.GetDataBySql(sql2);

                response.WoBomlist = data2;
                return response;
            }
            var sql3 = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + SqlText(model.v_lot_nbr) + "'";
            var data3 = _packMaterialLotRepository.GetDataBySql(sql3);

            response.WoBomlist = data3;
            return response;
        }

        /// <summary>
        /// 获取物料批次信息（仅返回基本信息）
        /// </summary>
        /// <param name="lotNbr">物料批次号</param>
        /// <param name="workorder">工单号</param>
        /// <returns>物料批次信息</returns>
        public object GetMaterialLotInfo(string lotNbr, string workorder)
        {
            if (string.IsNullOrEmpty(lotNbr))
                return null;
            return _packMaterialLotRepository.GetMaterialLotByLotNbrOnly(lotNbr.Trim(), workorder);
        }

        /// <summary>
        /// 批量获取物料批次信息（仅返回基本信息）
        /// </summary>
        public List<object> GetMaterialLotInfo(List<string> lotNbrs, string workorder)
        {
            if (lotNbrs == null || lotNbrs.Count == 0)
                return new List<object>();
            return _packMaterialLotRepository.GetMaterialLotByLotNbrs(lotNbrs.Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Trim()).ToList(), workorder);
        }

        /// <summary>
        /// 补料：为组件登记过站记录和所用物料批次，未扣料时按单耗扣减批次余量
        /// </summary>
        public ReplenishWithMaterialResponse ReplenishWithMaterial(ReplenishWithMaterialRequest model)
        {
            var response = new ReplenishWithMaterialResponse { FailList = new List<ReplenishFailItem>() };
            var serials = model?.Serials ?? new List<string>();
            var lots = new List<pack_material_lot>();
            string lotError = null;
            if (model == null || string.IsNullOrEmpty(model.WorkOrder))
            {
                lotError = "工单号不能为空";
            }
            else
            {
                foreach (var item in model.Materials ?? new List<MaterialLotItem>())
                {
                    var lotNbr = item?.lot_nbr?.Trim();
                    var lot = string.IsNullOrEmpty(lotNbr) ? null : _packMaterialLotRepository.QuerySingle(s => s.lot_nbr == lotNbr && s.workorder == model.WorkOrder);
                    if (lot == null)
                    {
                        lotError = "物料批次【" + lotNbr + "】不属于工单【" + model.WorkOrder + "】";
                        break;
                    }
                    lots.Add(lot);
                }
            }

            foreach (var serial in serials)
            {
                var message = lotError;
                if (message == null)
                {
                    var assembly = _assemblyStatusRepository.QuerySingle(s => s.serial_nbr == serial);
                    if (assembly == null) message = "条码【" + serial + "】未生码";
                    else if (assembly.workorder != model.WorkOrder) message = "条码【" + serial + "】不属于工单【" + model.WorkOrder + "】";
                }
                if (message == null)
                {
                    message = ReplenishSerial(model, serial, lots);
                }
                if (message == null)
                {
                    response.SuccessCount++;
                }
                else
                {
                    response.FailCount++;
                    response.FailList.Add(new ReplenishFailItem { SerialNo = serial, Message = message });
                }
            }
            return response;
        }

        private string ReplenishSerial(ReplenishWithMaterialRequest model, string serial, List<pack_material_lot> lots)
        {
            var now = DateTime.Now;
            try
            {
                _unitOfWork.BeginTran();
                var visit = new trace_workstation_visit
                {
                    serial_nbr = serial,
                    schedule_nbr = model.WorkOrder,
                    wks_id = model.WksId,
                    wks_visit_date = now,
                    visit_type = "P",
                    shift_type = GetCurrentShiftType(now),
                    Operator = model.Operator,
                    ProcessCode = model.Process,
                    ClassTime = model.ClassTime ?? now.Date
                };
                var aiid = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(visit);
                if (aiid < 1)
                {
                    _unitOfWork.RollBackTran();
                    return "过站数据录入失败";
                }
                foreach (var lot in lots)
                {
                    dynamic info = _packMaterialLotRepository.GetMaterialLotByLotNbrOnly(lot.lot_nbr, model.WorkOrder);
                    _traceComponnetLotRepository.AddSingle(new trace_componnet_lot
                    {
                        wks_visit_aiid = aiid,
                        serial_nbr = serial,
                        wks_id = model.WksId,
                        wks_visit_date = now,
                        part_type = info?.part_type == null ? null : (string)info.part_type,
                        part_nbr = lot.part_nbr,
                        supplier_code = lot.supplier_code,
                        lot_nbr = lot.lot_nbr
                    });
                    if (model.Deduct == "0")
                    {
                        _packMaterialLotRepository.UpdateBySql($@"UPDATE pack_material_lot SET lot_qty_remaining = CASE WHEN lot_qty_remaining - serial_requirement < 0 THEN 0 ELSE lot_qty_remaining - serial_requirement END
                            WHERE lot_nbr = '{lot.lot_nbr.Replace("'", "''")}' AND workorder = '{model.WorkOrder.Replace("'", "''")}'");
                    }
                }
                _unitOfWork.CommitTran();
                return null;
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError("补料:" + ex.ToString());
                return ex.Message;
            }
        }

        /// <summary>
        /// 根据当前时间获取班次类型
        /// </summary>
        /// <param name="time">查询时间</param>
        /// <returns>班次类型</returns>
        private byte GetCurrentShiftType(DateTime time)
        {
            var shifts = _dfShiftTypeRepository.GetShiftList();
            if (shifts == null || shifts.Count == 0)
            {
                return 1; // 默认返回早班
            }

            var currentTime = time;
            
            // 遍历所有班次，找到当前时间所在的班次
            foreach (var shift in shifts)
            {
                if (TimeSpan.TryParse(shift.shift_time, out TimeSpan shiftStartTime) && 
                    TimeSpan.TryParse(shift.end_time, out TimeSpan shiftEndTime))
                {
                    // 构建班次开始时间和结束时间（当天的时间）
                    DateTime shiftStart = currentTime.Date.Add(shiftStartTime);
                    DateTime shiftEnd = shift.is_nextday == true 
                        ? currentTime.Date.AddDays(1).Add(shiftEndTime)
                        : currentTime.Date.Add(shiftEndTime);

                    // 如果当前时间在班次时间范围内
                    if (currentTime >= shiftStart && currentTime < shiftEnd)
                    {
                        return shift.shift_type;
                    }
                }
            }

            // 如果没有找到匹配的班次，返回第一个班次
            return shifts[0].shift_type;
        }

        /// <summary>
        /// 获取颜色信息
        /// </summary>
        /// <param name="SerialNo">序列号</param>
        /// <returns>颜色描述</returns>
        public string GetColor(string SerialNo)
        {
            var sql = @"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                                    FROM[mes_main].[dbo].[assembly_status] a
                                    left join mes_main.dbo.df_source b
                                    on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                                    where a.serial_nbr = '" + SerialNo + "'";
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            var result = new BaseService<ColorData>().ConvertDynamicToDto(data).FirstOrDefault();
            return result?.source_desc ?? "未找到颜色";
        }

        /// <summary>
        /// 过站操作 - 组件物料批次注册
        /// </summary>
        public LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime, string UserName)
        {
            LotInfoResponse model = new LotInfoResponse();

            // EVA过期校验
            var woInfo = _workOrderRepository.GetWoListByWorkOrder(v_wo)?.FirstOrDefault();
            if (woInfo != null && process_code == "M15" && woInfo.customer == "JK")
            {
                var evaCheckSetting = _dfInstanceAttributeRepository.GetAttribute("CHECK_EVA_VALID_PERIOD");
                if (evaCheckSetting != null && evaCheckSetting.string_value == "1")
                {
                    var evaTimeConfig = _configWorkstationAttributeRepository.GetAttributeConfig("M15", "EVA_VALID_PERIOD");
                    if (evaTimeConfig != null && evaTimeConfig.int_value != null)
                    {
                        var timeSql = @"SELECT top 1  DATEDIFF(minute, b.create_date,GETDATE()) v_time_span
		                                FROM dbo.wks_component a
		                                left join dbo.pack_material_lot b on a.lot_nbr=b.lot_nbr
		                                WHERE a.wks_id='" + wks_id + "' AND a.workorder = '" + v_wo + @"' AND a.part_type IN ('EVA','EVA2')
		                                ORDER by b.create_date";
                        var result = _packMaterialLotRepository.GetDataBySql(timeSql);
                        var tmModel = new BaseService<TimeMode>().ConvertDynamicToDto(result).FirstOrDefault();
                        if (tmModel != null)
                        {
                            if (tmModel.v_time_span > evaTimeConfig.int_value)
                            {
                                model.ErrMsg = "超过EVA有效期，距离分批时间:'" + tmModel.v_time_span + "'分钟!!!";
                                return model;
                            }
                        }
                        else
                        {
                            model.ErrMsg = "未获取到分批时间";
                            return model;
                        }
                    }
                    else
                    {
                        model.ErrMsg = "未找到EVA有效期时间, 请检查配置!!!";
                        return model;
                    }
                }
            }

            List<dynamic> data = GetWoBom(SerialNo, process_code);
            var num = IsWksComponent(v_wo, wks_id);

            if (!(data.FindAll(S => S.is_primary == 1).Count == num))
            {
                // 主料未全部维护，返回BOM
                if (data.Count > 0)
                {
                    model.WoBomlist = data;
                    return model;
                }

                var classTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
                _unitOfWork.BeginTran();
                trace_workstation_visit result = new trace_workstation_visit();
                result.serial_nbr = SerialNo;
                result.schedule_nbr = v_wo;
                result.wks_id = wks_id;
                result.wks_visit_date = DateTime.Now;
                result.visit_type = "P";
                result.shift_type = Convert.ToByte(v_shift_type);
                result.Operator = UserName;
                result.other_user = Operator;
                result.ClassTime = v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime);

                _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(result);
                string UpdAssembStatSql = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + process_code
                                      + @"' 
                                      where serial_nbr = '" + SerialNo + @"'  and c.process_idx is not NULL";

                if (_assemblyStatusRepository.ExecuteSql(UpdAssembStatSql) < 1)
                {
                    model.ErrMsg = "过站数据录入失败";
                    _unitOfWork.RollBackTran();
                    return model;
                }
                _unitOfWork.CommitTran();
            }
            else
            {
                // 先检查库存
                var sqlcheck = @"	select 	lot_qty_remaining-serial_requirement as qty,lot_nbr  from pack_material_lot 
		                             WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component
			                            WHERE wks_id='" + wks_id + "' AND workorder='" + v_wo + @"' )  and lot_qty_remaining-serial_requirement<0";

                var datacheck = _packMaterialLotRepository.GetDataBySql(sqlcheck);
                if (datacheck.Count > 0)
                {
                    var dataModel = new BaseService<LotNoEnough>().ConvertDynamicToDto(datacheck);
                    model.ErrMsg = "材料不足,请更换材料,子批:" + string.Join(",", dataModel.Select(s => s.lot_nbr));
                    return model;
                }

                try
                {
                    var classTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
                    _unitOfWork.BeginTran();
                    trace_workstation_visit result = new trace_workstation_visit();
                    result.serial_nbr = SerialNo;
                    result.schedule_nbr = v_wo;
                    result.wks_id = wks_id;
                    result.wks_visit_date = DateTime.Now;
                    result.visit_type = "P";
                    result.shift_type = Convert.ToByte(v_shift_type);
                    result.Operator = Operator;
                    result.other_user = "";
                    result.ClassTime = v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime);

                    var visitAiid = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(result);

                    // 插入trace_componnet_lot
                    var insetSql = @"  INSERT INTO dbo.trace_componnet_lot(serial_nbr,wks_id,wks_visit_date,part_type,part_nbr,supplier_code,lot_nbr )
	    SELECT '" + SerialNo + @"',a.wks_id,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"',a.part_type,a.part_nbr,b.supplier_code,a.lot_nbr
		FROM dbo.wks_component a
		left JOIN dbo.pack_material_lot b ON a.lot_nbr=b.lot_nbr
		WHERE a.wks_id='" + wks_id + @"' AND a.workorder='" + v_wo + @"';select @@identity";

                    var insetId = _traceComponnetLotRepository.InsetBySql(insetSql);

                    string updLotSql = @"	UPDATE pack_material_lot  SET lot_qty_remaining=lot_qty_remaining-serial_requirement
		WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component WHERE wks_id='" + wks_id + @"' AND workorder='" + v_wo + @"' )";
                    var updCount = _packMaterialLotRepository.UpdateBySql(updLotSql);

                    if (visitAiid < 1 || insetId < 1 || updCount < 1)
                    {
                        model.ErrMsg = "过站数据录入失败";
                        _unitOfWork.RollBackTran();
                        return model;
                    }

                    // 层压站点处理
                    int flag = 1;
                    if (process_code == "N30")
                    {
                        // 插入层压设备参数
                        var insertSql = @"insert into [trace_componnet_eqppara]
                                              (wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,
			                                    ParaName,StandardValues,CurrentValues)
                                              SELECT  '" + visitAiid + @"' [wks_visit_aiid]
                                                    ,'" + SerialNo + @"'   serial_nbr
                                                    ,[EqpID] 
                                                    ,'" + DateTime.Now.ToString() + @"'  [wks_visit_date]
                                                    ,[ParaName]
                                                    ,[StandardValues]
                                                    ,[CurrentValues]
                                              FROM [mes_main].[dbo].[df_eqp_paraconfig]  where eqpid='" + wks_id + "'";

                        if (_traceComponnetEqpparaRepository.InsertBySql(insertSql) < 1)
                        {
                            model.ErrMsg = "过站数据录入失败";
                            _unitOfWork.RollBackTran();
                            return model;
                        }

                        string n30RouteSql = @" SELECT  a.* FROM dbo.assembly_status a
	                                        left JOIN dbo.config_products b ON a.product_code=b.product_code
	                                        left JOIN dbo.config_process c ON b.process_group_id=c.process_group_id AND c.process_code='N30'
	                                        WHERE a.serial_nbr='" + SerialNo + "'";

                        flag = _assemblyStatusRepository.GetAssemblyStatusBySql(n30RouteSql).Count;
                    }
                    if (process_code == "N05")
                    {
                        flag = 0;
                    }
                    if (flag != 0)
                    {
                        //更新assembly_status
                        string UpdAssembStatSql = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + process_code
                                        + @"' 
                                      where serial_nbr = '" + SerialNo + @"'";
                        if (_assemblyStatusRepository.ExecuteSql(UpdAssembStatSql) < 1)
                        {
                            model.ErrMsg = "过站数据录入失败";
                            _unitOfWork.RollBackTran();
                            return model;
                        }
                    }

                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    _logger.LogError("组件过站:" + ex.ToString());
                    _unitOfWork.RollBackTran();
                    throw;
                }
            }
            return model;
        }

        /// <summary>
        /// 获取站点已使用的物料批次列表
        /// </summary>
        /// <param name="wks_id">站点ID</param>
        /// <param name="workorder">工单号</param>
        /// <returns>物料批次列表</returns>
        public List<object> GetLotList(string wks_id, string workorder)
        {
            //wks_component是一个一个插入的,所以先这样获取站点对应组件
            var model = _workOrderRepository.GetWoListByWorkOrder(workorder)?.FirstOrDefault();
            var wk_lot = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Select(s => s.lot_nbr);
            var results = new List<object>();
            foreach (var lotnbr in wk_lot)
            {
                if (model.Order_Type == "Supervision")
                {
                    var sql1 = @"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + workorder + @"'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='" + lotnbr + @"')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + workorder + "' and a.lot_nbr='" + lotnbr + "')";
                    var data1 = _packMaterialLotRepository.GetDataBySql(sql1);
                    var partInfo = new BaseService<lotGetMode>().ConvertDynamicToDto(data1).FirstOrDefault();
                    if (partInfo == null) continue;

                    var sql2 = @" SELECT a.lot_nbr,a.lot_qty,'" + partInfo.v_p_part_nbr + @"' part_nbr,c.part_type,
                                        '" + partInfo.v_p_part_desc + @"' part_desc, '" + partInfo.v_p_supplier_code + @"' supplier_code,'" + partInfo.v_p_supplier + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + lotnbr + "'";
                    var data2 = _packMaterialLotRepository.GetDataBySql(sql2);
                    results = results.Union(data2).ToList();

                }
                else
                {
                    var sql3 = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + lotnbr + "'";
                    var data3 = _packMaterialLotRepository.GetDataBySql(sql3);
                    results = results.Union(data3).ToList();
                }
            }
            return results;
        }

        /// <summary>
        /// 查询组件功率档与电流档
        /// </summary>
        /// <param name="serial_nbr">组件序列号</param>
        /// <returns>null</returns>
        public string PrintBar(string serial_nbr)
        {
            // 获取组件功率档与电流档
            string sql = @"SELECT isnull(d.power_grade,'0') power_grade,ISNULL(e.current_grade,'0') current_grade
                                FROM mes_main.DBO.assembly_status B
                                LEFT JOIN [mes_level2_iface].[dbo].[iv] A
                                on a.serial_nbr = b.serial_nbr
                                left join mes_main.dbo.wo_mfg c
                                on b.workorder = c.workorder
                                left join [mes_main].[dbo].[config_power] d
                                on d.power_grade_group_id = c.power_grade_group_id
                                and a.pmax>=d.lower_power and a.pmax <d.upper_power
                                left join [mes_main].[dbo].[config_power_current] e
                                on e.power_grade_group_id =c.power_grade_group_id and e.power_grade = d.power_grade
                                and a.ipm >= e.lower_current and a.ipm <e.upper_current
                                 where b.serial_nbr = '" + serial_nbr + "'";

            var data= _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            var dModel = new BaseService<lotGetMode>().ConvertDynamicToDto(data).FirstOrDefault();
            return null;
        }

        /// <summary>
        /// 根据序列号获取过站记录
        /// </summary>
        /// <param name="serial_nbr">组件序列号</param>
        /// <returns>过站记录列表（按aiid排序）</returns>
        public List<object> GetRecordBySerial(string serial_nbr)
        {
            var sql = @"SELECT a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,f.wks_desc,a.wks_visit_date,a.operator,g.process_code
                                  FROM mes_main.dbo.trace_workstation_visit a
                                  left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id
                                  left join mes_main.dbo.df_processes g on f.process_code=g.process_code
                                  where serial_nbr='" + serial_nbr + @"' ";
            return (_assemblyStatusRepository.GetAssemblyStatusBySql(sql) as List<dynamic>).OrderBy(s => s.aiid).ToList();
        }

        /// <summary>
        /// 获取班次内的过站组件数量
        /// </summary>
        /// <param name="WksId">站点ID</param>
        /// <param name="ShiftType">班次类型</param>
        /// <param name="ClassTime">班次时间</param>
        /// <returns>过站组件数量</returns>
        public int GetPassWorkstationVisit(string WksId, byte ShiftType, DateTime ClassTime)
        {
            var sql = string.Format(@"select serial_nbr from trace_workstation_visit " +
                                    @" where wks_id = '{0}' and shift_type ='{1}' and ClassTime ='{2}' GROUP BY serial_nbr", WksId, ShiftType, ClassTime.Lucid());
            return _traceWorkstationVisitRepository.GetBySQL(sql).Count;
        }

        /// <summary>
        /// 获取站点已维护的物料数量
        /// </summary>
        /// <param name="workorder">工单号</param>
        /// <param name="wks_id">站点ID</param>
        /// <returns>物料记录数量</returns>
        public int IsWksComponent(string workorder, string wks_id)
        {
            var components = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder);
            return components.Count;
        }


        public List<object> GetClearQc(string serialNo)
        {
            string sql = @"SELECT   a.serial_nbr,  b.defect_type_desc ,a.defect_position , ISNULL(qc.exterior_grade, '') exterior_grade,ISNULL(qc.el_grade, '') el_grade
                               FROM defects a
                               left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                               left join config_defect_group c  on b.defect_group_id=c.defect_group_id
                               left join config_workstation e on a.wks_id=e.wks_id
							 left join qc_visit qc on qc.UniqueId=a.UniqueId and qc.serial_nbr =a.serial_nbr and visit_type ='RL'
                               where a.serial_nbr='" + serialNo + "'  and  e.process_code='N50' ";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        public List<object> GetInfoBySerial(string serialNo)
        {
            string sql = @"select sts.serial_nbr,pro.crys_type_value,pro.cell_qty,pro.cell_qty_desc,pro.mod_spec_value,pro.process_type_value,sts.product_code,sts.workorder, sts.vid
                        from assembly_status sts
                        left join config_products pro on sts.product_code=pro.product_code
                        where serial_nbr='" + serialNo + "'";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }


        /// <summary>
        /// 根据站点获取站点所属的生产区域
        /// </summary>
        /// <param name="wks"></param>
        /// <returns></returns>
        public List<object> GetAreaByWks(string wks)
        {
            if (wks.IsEmpty())
            {
                return new List<object>();
            }
            var sql = @"
select b.*
from mes_main.dbo.config_workstation a
left join mes_main.dbo.df_areas b on a.area_code = b.area_code
where b.active_flag = 1 and a.wks_id = '"+wks+@"'
";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }


        public df_user GetUserInfo(string UserName)
        {
            if (UserName.IsEmpty())
            {
                return null;
            }
            var data = _dfUserRepository.GetAllList();
            var UserN = UserName.ToLower();
            df_user USER = null;
            foreach (var item in data)
            {
                if (item.IsActive == true)
                {
                    if (item.username.Lower() == UserN)
                    {
                        USER = item;
                        break;
                    }
                }
            }
            if (USER == null)
            {
                foreach (var item in data)
                {
                    if (item.IsActive == true)
                    {
                        if (item.nickname.Lower() == UserN)
                        {
                            USER = item;
                            break;
                        }
                    }
                }
            }
            if (USER != null)
            {
                USER.pwd = "";
            }
            return USER;
        }

        /// <summary>
        /// 组件补站
        /// </summary>
        /// <returns></returns>
        public string CheckAndSupplyPassStation(string serial_nbr, string workorder, string current_process_idx, string process_code, string wks_id, string v_shift_type)
        {
            string message = "";
            var configWorkstation = _configWorkStationRepository.GetAllList();
            var areacode = configWorkstation.FindAll(x=>x.wks_id == wks_id)?.FirstOrDefault()?.area_code;
            var lineid = configWorkstation.FindAll(x => x.wks_id == wks_id)?.FirstOrDefault()?.line_id;
            var processGroupSql = @"SELECT a.* FROM config_process a 
                        LEFT JOIN New_WorkOrder_info b ON b.ProcessGroupId = a.process_group_id
                        WHERE workorder = '" + workorder + "'";
            var processGroup = _assemblyStatusRepository.GetProcessGroup(processGroupSql).OrderBy(x => x.process_idx).ToList();
            var processList = processGroup.Select(x => x.process_idx).ToList();
            var processIdx = processGroup.Where(x => x.process_code == process_code)?.FirstOrDefault()?.process_idx;
            if (!int.TryParse(current_process_idx, out int processIndex))
            {
                var currProcessIdx = processGroup.Where(x=>x.process_code == current_process_idx.ToString())?.FirstOrDefault()?.process_idx.ToString();
                var currentIndex = int.Parse(currProcessIdx);
            }
            else
            {
                var currentIndex =int.Parse(current_process_idx);
            }
            var nowProcessSql = @"SELECT b.* FROM mes_main.dbo.trace_workstation_visit a 
                                LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id = b.wks_id
                                WHERE serial_nbr = '" + serial_nbr + "'";
            var prosessList = _configWorkStationRepository.Query<config_workstation>(nowProcessSql).Select(x=>x.process_code).ToList();
            foreach (config_process process in processGroup)
            {
                if(process.process_code == process_code)
                {
                    break;
                }
                if (!prosessList.Contains(process.process_code))
                {
                    if(process.process_code != "P01")
                    {
                        _unitOfWork.BeginTran();
                        try
                        {
                            switch (process.process_code)
                            {
                                case "M10":
                                    var flag1Result = traceWorkstationVisit(serial_nbr, workorder, process.process_code, areacode, lineid, configWorkstation, v_shift_type);
                                    var flag5Result = trace_componnet_lot(serial_nbr, workorder, process.process_code, areacode, lineid, configWorkstation);
                                    var flag9Result = trace_componnet_status(serial_nbr, int.Parse(process.process_idx.ToString()), process.process_code);
                                    if (!flag1Result || !flag5Result || !flag9Result)
                                    {
                                        message = message + serial_nbr + "焊接补过站失败";
                                        _unitOfWork.RollBackTran();
                                    }
                                    else
                                    {
                                        message = message + serial_nbr + "焊接补过站成功";
                                    }

                                    break;
                                case "M15":
                                    var flag2Result = traceWorkstationVisit(serial_nbr, workorder, process.process_code, areacode, lineid, configWorkstation, v_shift_type);
                                    var flag6Result = trace_componnet_lot(serial_nbr, workorder, process.process_code, areacode, lineid, configWorkstation);
                                    var flag10Result = trace_componnet_status(serial_nbr, int.Parse(process.process_idx.ToString()), process.process_code);
                                    if (!flag2Result || !flag6Result || !flag10Result)
                                    {
                                        message = message + serial_nbr + "叠层补过站失败";
                                        _unitOfWork.RollBackTran();
                                    }
                                    else
                                    {
                                        message = message + serial_nbr + "叠层补过站成功";
                                    }

                                    break;
                                case "N40":     //层后检
                                    var flag7Result = traceWorkstationVisit(serial_nbr, workorder, process.process_code, areacode, lineid, configWorkstation, v_shift_type);
                                    var flag11Result = trace_componnet_status(serial_nbr, int.Parse(process.process_idx.ToString()), process.process_code);
                                    if (!flag7Result || !flag11Result)
                                    {
                                        message = message + serial_nbr + "层后检补过站失败";
                                        _unitOfWork.RollBackTran();
                                    }
                                    else
                                    {
                                        message = message + serial_nbr + "层后检补过站成功";
                                    }

                                    break;
                                case "M45":
                                    var flag8Result = traceWorkstationVisit(serial_nbr, workorder, process.process_code, areacode, lineid, configWorkstation, v_shift_type);
                                    var flag12Result = trace_componnet_lot(serial_nbr, workorder, process.process_code, areacode, lineid, configWorkstation);
                                    var flag13Result = trace_componnet_status(serial_nbr, int.Parse(process.process_idx.ToString()), process.process_code);
                                    if (!flag8Result || !flag12Result || !flag13Result)
                                    {
                                        message = message + serial_nbr + "装框补过站失败";
                                        _unitOfWork.RollBackTran();
                                    }
                                    else
                                    {
                                        message = message + serial_nbr + "装框补过站成功";
                                    }

                                    break;
                                case "N50":
                                    var flag3Result = traceWorkstationVisit(serial_nbr, workorder, process.process_code, areacode, lineid, configWorkstation, v_shift_type);
                                    var flag4Result = trace_componnet_status(serial_nbr, int.Parse(process.process_idx.ToString()), process.process_code);
                                    if (!flag3Result || !flag4Result)
                                    {
                                        message = message + serial_nbr + "清洗补过站失败";
                                        _unitOfWork.RollBackTran();
                                    }
                                    else
                                    {
                                        message = message + serial_nbr + "清洗补过站成功";
                                    }
                                    break;
                                default:
                                    break;
                            }

                        }
                        catch (global::System.Exception ex)
                        {
                            _logger.LogError("补过站:" + ex.ToString());
                            _unitOfWork.RollBackTran();
                            message = message + serial_nbr + "补过站失败";
                            return message;
                        }
                        _unitOfWork.CommitTran();
                    }
                }
            }
            return message;
            
        }

        public bool traceWorkstationVisit(string serial_nbr, string workorder, string process_code, string area_code, string line_id, List<config_workstation> wkslist, string v_shift_type)
        {
            var v_wks_id = wkslist.FindAll((x) => { return x.area_code == area_code && x.line_id == line_id && x.process_code == process_code; })?.FirstOrDefault();
            if (v_wks_id == null)
            {
                return false;
            }
            var model = new trace_workstation_visit();
            model.ProcessCode = process_code;
            model.serial_nbr = serial_nbr;
            model.schedule_nbr = workorder;
            model.wks_visit_date = DateTime.Now;
            model.wks_id = v_wks_id.wks_id;
            model.Operator = "auto";
            model.visit_type = "P";
            if (byte.TryParse(v_shift_type, out byte a))
            {
                model.shift_type = a;
            }
            else
            {
                model.shift_type = 1;
            }
            return _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(model) > 0;
        }

        public bool trace_componnet_lot(string serial_nbr, string workorder, string process_code, string area_code, string line_id, List<config_workstation> wkslist)
        {
            var wksId = wkslist.FindAll((x) => { return x.area_code == area_code && x.line_id == line_id && x.process_code == process_code; })?.FirstOrDefault();
            if (wksId == null)
            {
                return false;
            }
            var Sql1 = @"SELECT DISTINCT part_type FROM mes_main.dbo.config_bom_mfg
                WHERE workorder = '" + workorder + "' AND process_code = '" + process_code + "'";
            var data1 = _cfgBomMfgRepository.Query(Sql1);
            var partTypes = new List<string>();
            
            for (int i = 0; i < data1.Rows; i++)
            {
                if (!string.IsNullOrEmpty(data1.Text(i, 0)))
                {
                    partTypes.Add(data1.Text(i, 0));
                }
            }

            // 查询组件原材料配置
            var configSql = @"SELECT * FROM mes_main.dbo.wks_component_auto
                WHERE workorder = '" + workorder + "' AND wks_id = '" + wksId.wks_id + "'";
            var configs = _wksComponentRepository.Query<wks_component_auto>(configSql).ToList();

            // 检查是否所有类型都已配置
            foreach (var type in partTypes)
            {
                if (!configs.Any(x => x.part_type == type))
                {
                    return false;
                }
            }

            int processed = 0;
            // 处理每个类型
            foreach (var item in configs)
            {
                // 获取物料批次信息
                var lot = _packMaterialLotRepository.GetAllList()
                    .Where(x => x.lot_nbr == item.lot_nbr && x.workorder == workorder)
                    .FirstOrDefault();

                // 插入trace记录
                var insertSql = $@"INSERT INTO mes_main.dbo.trace_componnet_lot  (wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,part_type,part_nbr,supplier_code,lot_nbr)  
                VALUES ({1},'{serial_nbr}','{wksId.wks_id}','{DateTime.Now}','{item.part_type}','{item.part_nbr}','{lot.supplier_code}','{item.lot_nbr}')";
                processed += _traceComponnetLotRepository.ExecuteSql(insertSql);


                var newQty = lot.lot_qty_remaining.Value - lot.serial_requirement;
                if (newQty >= 0)
                {
                    _packMaterialLotRepository.Update(newQty, item.lot_nbr, workorder);
                }
            }

            // 检查所有原材料是否都已处理
            return processed == configs.Count();
        }

        public bool trace_componnet_status(string serial_nbr, int process_idx, string process_code)
        {
            var Sql1 = string.Format(@"UPDATE mes_main.dbo.assembly_status SET process_idx = {0}, process_code = '{1}'
                        WHERE serial_nbr = '{2}'", process_idx, process_code, serial_nbr);
            return _assemblyStatusRepository.ExecuteSql(Sql1) > 0;
        }

        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
