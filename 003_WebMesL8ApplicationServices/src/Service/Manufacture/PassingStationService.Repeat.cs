using WebMes_L8.Core;
using Infrastructure.Generic;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using AutoMapper;
using WebMes_L8.Infrastructure.ExceptionService.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Extensions.Logging;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using System.Data;
using System.Security.AccessControl;
using Apewer.Source;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public class PassingStationService : IPassingStationService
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

        public PassingStationService(ILogger<PassingStationService> logger, IUnitOfWork unitOfWork, IAssemblyStatusRepository assemblyStatusRepository,
            ICfgProcessRepository cfgProcessRepository, ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IPackMaterialLotRepository packMaterialLotRepository,
            ICfgBomMfgRepository cfgBomMfgRepository, IWorkOrderRepository workOrderRepository,
            IDfInstanceAttributeRepository dfInstanceAttributeRepository, IWksComponentRepository wksComponentRepository,
            IConfigWorkstationAttributeRepository configWorkstationAttributeRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository, ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository,
            IDefectRepository defectRepository, IQcVisitRepository qcVisitRepository,
            IDfShiftTypeRepository dfShiftTypeRepository, IDfUserRepository dfUserRepository, IConfigWorkStationRepository configWorkStationRepository)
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

        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        public CheckResponse WksVisitCheck(string serialNo, string wksId)
        {
            CheckResponse response = new CheckResponse();
            string assSql = $@"SELECT 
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
	                    where a.serial_nbr='{SqlText(serialNo)}'";
            List<dynamic> assList = _assemblyStatusRepository.GetAssemblyStatusBySql(assSql);
            CkeckDateMode checkDate = new BaseService<CkeckDateMode>().ConvertDynamicToDto(assList).FirstOrDefault();
            if (checkDate != null)
            {
                if (string.IsNullOrEmpty(checkDate.v_serial_status))
                {
                    response.VErrorMsg = "组件序列号不存在，请检查!!!";
                    return response;
                }
                if (checkDate.v_serial_status != "G")
                {
                    if (checkDate.v_serial_status != "H" || !Config.ControlPassH)
                    {
                        response.VErrorMsg = $"组件当前状态为: ' {checkDate.v_serial_status} ', 不允许过站！";
                        return response;
                    }
                }
                if (string.IsNullOrEmpty(checkDate.v_process_group_id))
                {
                    response.VErrorMsg = "没有找到工艺路线配置信息，请检查!!!";
                    return response;
                }
                response.VWo = checkDate.v_wo;
            } else
            {
                response.VErrorMsg = "未找到组件数据，请检查!!!";
                return response;
            }
            //判断流程
            string sql = $@"SELECT  d.process_code v_next_wks_type,
		                                 e.descriptions v_next_wks_type_desc,
		                                 g.process_code v_visited_wks_type,
		                                 h.process_code v_last_wks_type
	                            FROM config_process d
	                            left join df_processes e on d.process_code=e.process_code
	                            right join dbo.config_workstation g on g.wks_id='{SqlText(wksId)}'
	                            left join config_process h on h.process_group_id = {checkDate.v_process_group_id} and  {checkDate.v_current_process_idx} = h.process_idx
	                            where d.process_group_id = {checkDate.v_process_group_id} and {checkDate.v_current_process_idx} + 1 = d.process_idx";
            List<dynamic> list = _cfgProcessRepository.GetDataBySql(sql);
            ConfigMode config = new BaseService<ConfigMode>().ConvertDynamicToDto(list).FirstOrDefault();
            if (config != null)
            {
                if (string.IsNullOrEmpty(config.v_next_wks_type))
                {
                    response.VErrorMsg = "超出流程配置，请检查!!!";
                    return response;
                }
                if (config.v_next_wks_type != config.v_visited_wks_type)
                {
                    if (config.v_next_wks_type == "N30") 
                    {
                        if (_traceWorkstationLaminateAutoRepository.GetCheckDataBySer(serialNo).aiid > 0)
                        {
                            string checksql = $@" SELECT  process_idx process_idx  FROM mes_main.dbo.assembly_status	 WHERE serial_nbr = '{SqlText(serialNo)}'";
                            List<dynamic> assChecklist = _assemblyStatusRepository.GetAssemblyStatusBySql(checksql);
                            ProcessMode assCheck = new BaseService<ProcessMode>().ConvertDynamicToDto(assChecklist).FirstOrDefault();


                            string checksql2 = @$"SELECT  c.process_idx process_idx
								 FROM mes_main.dbo.assembly_status a
								 LEFT JOIN mes_main.dbo.config_products b ON a.product_code = b.product_code
								 LEFT JOIN mes_main.dbo.config_process c ON b.process_group_id = c.process_group_id
								 WHERE a.serial_nbr = '{SqlText(serialNo)}' AND c.process_code = '{SqlText(config.v_visited_wks_type)}'";
                            List<dynamic> checkAssChecklist = _assemblyStatusRepository.GetAssemblyStatusBySql(checksql2);
                            ProcessMode checkAssCheck = new BaseService<ProcessMode>().ConvertDynamicToDto(checkAssChecklist).FirstOrDefault();
                            if (checkAssCheck != null && checkAssCheck.process_idx != null && assCheck != null && assCheck.process_idx != null)
                            {
                                if (checkAssCheck.process_idx != assCheck.process_idx + 1)
                                {
                                    response.VErrorMsg = $"此组件当前站点为: 层压, 请检查!!!";
                                    return response;
                                }
                            }
                        } else
                        {
                            response.VErrorMsg = $"此组件当前站点为: '{config.v_next_wks_type_desc}', 请检查!!!";
                            return response;
                        }

                    }
                } else 
                {
                    if (config.v_visited_wks_type == "N30" || config.v_visited_wks_type == "N05") 
                    {
                        string hasTestSql = $@"SELECT COUNT(c.process_idx) v_has_inspection_process
						FROM dbo.assembly_status a
						left join dbo.config_products b on a.product_code=b.product_code
						left join dbo.config_process c on b.process_group_id=c.process_group_id and c.process_code='{SqlText(config.v_visited_wks_type)}' WHERE a.serial_nbr='{SqlText(serialNo)}'";
                        List<dynamic> hasTestList = _assemblyStatusRepository.GetAssemblyStatusBySql(hasTestSql);
                        if (Convert.ToInt32(hasTestList.FirstOrDefault()?.v_has_inspection_process ?? 0) != 0)
                        {
                            response.VErrorMsg = $"此组件当前站点为: '{config.v_next_wks_type_desc}', 请检查!!!";
                            return response;
                        }
                    }
                }
            }
            //QTime 
            if (config != null)
            {
                string qtimeSql = $@"select ISNULL(a.constraint_type,b.constraint_type) v_constraint_type, ISNULL(a.constraint_time,b.constraint_time) v_constraint_time,ISNULL(a.time_last,b.time_last) v_time_last
	                                from dbo.assembly_status c
	                                left join cfg_time_cnstrnt_by_wo a on a.workorder='{SqlText(checkDate.v_wo)}' and a.wks_type='{SqlText(config.v_last_wks_type)}' and a.active_flag='Y'
	                                left join cfg_time_cnstrnt_by_wkstype b on b.area_code='{SqlText(checkDate.v_area_code)}' and b.wks_type='{SqlText(config.v_last_wks_type)}' and b.active_flag='Y'
	                                where c.serial_nbr='{SqlText(serialNo)}'";
                List<dynamic> qTimelist = _assemblyStatusRepository.GetAssemblyStatusBySql(qtimeSql);
                ConstraintMode qTime = new BaseService<ConstraintMode>().ConvertDynamicToDto(qTimelist).FirstOrDefault();
                if (qTime != null)
                {
                    if (qTime.v_constraint_time != null && qTime.v_constraint_type != null) 
                    {
                        string timeSql = $@"SELECT top 1  DATEDIFF(minute, a.wks_visit_date,GETDATE()) v_time_span
			                            FROM trace_workstation_visit a
			                            inner join config_workstation b on a.wks_id=b.wks_id and b.process_code='{SqlText(config.v_last_wks_type)}'
			                            WHERE a.serial_nbr='{SqlText(serialNo)}'  ORDER by aiid DESC";
                        List<dynamic> timelist = _traceWorkstationVisitRepository.GetDataBySql(timeSql);
                        TimeMode timeMode = new BaseService<TimeMode>().ConvertDynamicToDto(timelist).FirstOrDefault();
                        if (timeMode == null)
                        {
                            response.VErrorMsg = $"{serialNo}过站失败，未检测到 '{config.v_last_wks_type}'过站时间";
                            return response;
                        }
                        if ((qTime.v_constraint_time ?? 0) > 0)
                        {
                            if (timeMode.v_time_span < qTime.v_constraint_time)
                            {
                                response.VErrorMsg = $"QTime时间不足，当前是 '{timeMode.v_time_span}'分钟!!!";
                                return response;
                            }
                        }
                        if ((qTime.v_time_last ?? 0) > 0)
                        {
                            if ((timeMode.v_time_span ?? 0) > (qTime.v_time_last ?? 0))
                            {
                                string uniqueId = Guid.NewGuid().ToString();
                                string defectSql = $@"INSERT INTO [dbo].[defects]( [serial_nbr], [wks_id], [create_date], [remark], [defect_position], [according_std], [operator], [process_code], [process_code_desc], [defect_cell_qty], [Mark], [UniqueId],defect_type_id) VALUES 
                                       ( '{SqlText(serialNo)}', '{SqlText(wksId)}', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', '超时扣留', NULL, NULL, '', '', '超时扣留', 0, NULL, '{uniqueId}',0);";
                                int j = _defectRepository.ExecuteSql(defectSql);
                                string qcSql = $@"INSERT INTO [dbo].[qc_visit]( [serial_nbr], [schedule_nbr], [serial_status], [create_date], [visit_type], [operator], [wks_id], [MendingOperator], [exterior_grade], [Mark], [ReworkPorcessCode], [el_grade], [UniqueId]) VALUES 
                                        ( '{SqlText(serialNo)}',  '{SqlText(checkDate.v_wo)}', 'H',  '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', 'H',null, '{SqlText(wksId)}', NULL, NULL, '超时扣留', NULL, NULL, '{uniqueId}');";
                                int k = _qcVisitRepository.ExecuteSql(qcSql);
                                string holdSql = $@"UPDATE [dbo].[assembly_status] SET serial_status='H',last_update='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'  where serial_nbr='{SqlText(serialNo)}'";
                                int h = _assemblyStatusRepository.ExecuteSql(holdSql);
                                if (j < 1 || k < 1 || h < 1)
                                {
                                    response.VErrorMsg = $"条码扣留失败,QTime超过最长过站时间，当前是 '{timeMode.v_time_span}'分钟!!!";
                                    return response;
                                }
                                response.VErrorMsg = $"QTime超过最长过站时间，当前是 '{timeMode.v_time_span}'分钟!!!";
                                return response;
                            }
                        }
                    }
                }
            }
            return response;
        }

        public List<dynamic> GetWoBom(string SerialNo, string ProcessCode)
        {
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
                                  where e.serial_nbr='{SqlText(SerialNo)}' and c.process_code='{SqlText(ProcessCode)}'
                                  group by b.workorder,c.bom_part_nbr,d.descriptions,
                                  c.is_primary,c.primary_part,c.serial_requirement,c.uom,c.process_code,d.part_type,c.part_type_desc,c.real_nbr,c.orig_batch_nbr
                                  ,f.LH";

            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        public LotInfoResponse GetLotInfo(LotInfoMode model)
        {
            LotInfoResponse response = new LotInfoResponse();
            string sql = $@"SELECT b.part_type v_part_type,
					              a.part_nbr v_part_nbr,
					              workorder v_lot_wo,
					              lot_qty_remaining v_lot_qty_remaining,
					              serial_requirement v_serial_requirement
                   FROM dbo.pack_material_lot a
                   left join mes_level4_iface.dbo.master_part b on a.part_nbr=b.bom_part_nbr
                    WHERE a.lot_nbr='{SqlText(model.v_lot_nbr)}'";
            List<dynamic> list = _packMaterialLotRepository.GetDataBySql(sql);
            List<LotInfo> infoList = new BaseService<LotInfo>().ConvertDynamicToDto(list);
            LotInfo info = infoList.FirstOrDefault();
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
                response.ErrMsg = $"物料工单[{info.v_lot_wo}]与组件工单[{model.v_wo}]不符，请检查!!!";
                return response;
            }
            if (info.v_lot_qty_remaining==null ||info.v_serial_requirement==null ||  info.v_lot_qty_remaining < info.v_serial_requirement)
            {
                response.ErrMsg = $"物料数量不足，请更换批次!!!";
                return response;
            }
            if (_cfgBomMfgRepository.GetBomMfgByWo(info.v_lot_wo, info.v_part_nbr, model.process_code).Count == 0)
            {
                response.ErrMsg = $"物料与MBOM不符，请检查!!!";
                return response;
            }

            wo_mfg wo_Mfg = _workOrderRepository.GetWoListByWorkOrder(model.v_wo)?.FirstOrDefault();
            if (wo_Mfg != null && model.process_code == "M15" && wo_Mfg.customer == "JK") 
            {
                df_instance_attribute checkEvaAttr = _dfInstanceAttributeRepository.GetAttribute("CHECK_EVA_VALID_PERIOD");
                if (checkEvaAttr != null && checkEvaAttr.string_value == "1") 
                {
                    if (info.v_part_type== "EVA" || info.v_part_type =="EVA2") 
                    {
                        config_workstation_attribute kpEla = _configWorkstationAttributeRepository.GetAttributeConfig("M15", "EVA_VALID_PERIOD");
                        if (kpEla == null || kpEla.int_value == null) 
                        {
                            response.ErrMsg = $"未找到EVA有效期时间, 请检查配置!!!";
                            return response;
                        }
                        string split_time_sql = $@"SELECT   DATEDIFF(minute, b.create_date,GETDATE()) v_time_span FROM dbo.pack_material_lot b
			                                  WHERE b.lot_nbr='{SqlText(model.v_lot_nbr)}'";
                        List<dynamic> split_time_list = _packMaterialLotRepository.GetDataBySql(split_time_sql);
                        TimeMode timeMode = new BaseService<TimeMode>().ConvertDynamicToDto(split_time_list).FirstOrDefault();
                        if (timeMode != null) 
                        {
                            if (timeMode.v_time_span > kpEla.int_value)
                            {
                                response.ErrMsg = $"超过EVA有效期，距离分批时间:'{timeMode.v_time_span}'分钟!!!";
                                return response;
                            }
                        } else 
                        {
                            response.ErrMsg = $"未获取到分批时间";
                            return response;
                        }
                    }
                }
            }

            _wksComponentRepository.Delete(s => s.wks_id == model.v_wks && s.workorder == model.v_wo && s.part_type == info.v_part_type);
            wks_component comp = new wks_component();
            comp.wks_id = model.v_wks;
            comp.workorder = model.v_wo;
            comp.part_type = info.v_part_type;
            comp.part_nbr = info.v_part_nbr;
            comp.lot_nbr = model.v_lot_nbr;
            comp.lot_status = 1;
            _wksComponentRepository.AddSingleBool(comp);

            if (wo_Mfg == null)
            {
                response.ErrMsg = $"未获取到工单数据";
                return response;
            }
            if (wo_Mfg.Order_Type == "Supervision")
            {
                string sql_find = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + SqlText(model.v_wo) + @"'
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
                                      where a.workorder='" + SqlText(model.v_wo) + "' and a.lot_nbr='" + SqlText(model.v_lot_nbr) + "')";
                List<dynamic> lotlist = _packMaterialLotRepository.GetDataBySql(sql_find);
                lotGetMode lotInfo = new BaseService<lotGetMode>().ConvertDynamicToDto(lotlist).FirstOrDefault();
                if (lotInfo == null)
                {
                    response.ErrMsg = $"主料批次未维护请检查!!!";
                    return response;
                }
                string lotSql = " SELECT a.lot_nbr,a.lot_qty,'" + SqlText(lotInfo.v_p_part_nbr) + "' part_nbr,c.part_type," + @"
                                        '" + SqlText(lotInfo.v_p_part_desc) + "' part_desc, '" + SqlText(lotInfo.v_p_supplier_code) + "' supplier_code,'" + SqlText(lotInfo.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + SqlText(model.v_lot_nbr) + "'";
                List<dynamic> list1 = _packMaterialLotRepository.GetDataBySql(lotSql);
                response.WoBomlist = list1;
                return response;
            }
            else
            {
                string lotSql = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + SqlText(model.v_lot_nbr) + "'";
                List<dynamic> list1 = _packMaterialLotRepository.GetDataBySql(lotSql);
                response.WoBomlist = list1;
                return response;
            }

        }

        public string GetColor(string SerialNo)
        {
            string sql = $@"SELECT isnull(b.source_desc,'未找到颜色') source_desc
                                    FROM[mes_main].[dbo].[assembly_status] a
                                    left join mes_main.dbo.df_source b
                                    on a.Module_Color = b.source_value and b.source_group_name = 'MOD_COLOR'
                                    where a.serial_nbr = '{SqlText(SerialNo)}'";
            List<dynamic> list = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            ColorData colorData = new BaseService<ColorData>().ConvertDynamicToDto(list).FirstOrDefault();
            return colorData?.source_desc ?? "未找到颜色";
        }

        public LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo,
              string v_shift_type, string Operator, string v_classTime, string UserName)
        {
            LotInfoResponse response = new LotInfoResponse();
            wo_mfg wo_Mfg = _workOrderRepository.GetWoListByWorkOrder(v_wo).FirstOrDefault();
            if (wo_Mfg != null && process_code == "M15" && wo_Mfg.customer == "JK") 
            {
                df_instance_attribute checkEvaAttr = _dfInstanceAttributeRepository.GetAttribute("CHECK_EVA_VALID_PERIOD");
                if (checkEvaAttr != null && checkEvaAttr.string_value == "1") 
                {
                    config_workstation_attribute kpEla = _configWorkstationAttributeRepository.GetAttributeConfig("M15", "EVA_VALID_PERIOD");
                    if (kpEla == null || kpEla.int_value == null) 
                    {
                        response.ErrMsg = $"未找到EVA有效期时间, 请检查配置!!!";
                        return response;
                    }
                    string split_time_sql = $@"SELECT top 1  DATEDIFF(minute, b.create_date,GETDATE()) v_time_span
		                                FROM dbo.wks_component a
		                                left join dbo.pack_material_lot b on a.lot_nbr=b.lot_nbr
		                                WHERE a.wks_id='{SqlText(wks_id)}' AND a.workorder = '{SqlText(v_wo)}' AND a.part_type IN ('EVA','EVA2')
		                                ORDER by b.create_date";
                    List<dynamic> split_time_list = _packMaterialLotRepository.GetDataBySql(split_time_sql);
                    TimeMode timeMode = new BaseService<TimeMode>().ConvertDynamicToDto(split_time_list).FirstOrDefault();
                    if (timeMode != null) 
                    {
                        if (timeMode.v_time_span > kpEla.int_value)
                        {
                            response.ErrMsg = $"超过EVA有效期，距离分批时间:'{timeMode.v_time_span}'分钟!!!";
                            return response;
                        }
                    } else 
                    {
                        response.ErrMsg = $"未获取到分批时间";
                        return response;
                    }
                }
            }

            List<dynamic> groupbom = GetWoBom(SerialNo, process_code);
            int wkscomponent = IsWksComponent(v_wo, wks_id);



            if ((groupbom.FindAll(S => S.is_primary == 1)).Count() != wkscomponent)
            {
                if (groupbom.Count > 0)
                {
                    response.WoBomlist = groupbom;
                    return response;
                }
                ClassMode classTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
                _unitOfWork.BeginTran();
                trace_workstation_visit trace = new trace_workstation_visit();
                trace.serial_nbr = SerialNo;
                trace.schedule_nbr = v_wo;
                trace.wks_id = wks_id;
                trace.wks_visit_date = DateTime.Now;
                trace.visit_type = "P";
                trace.shift_type = Convert.ToByte(v_shift_type);
                trace.Operator = UserName;
                trace.other_user = Operator;
                trace.ClassTime = v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime);
                _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(trace);

                string sql = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + SqlText(process_code) + @"' 
                                      where serial_nbr = '" + SqlText(SerialNo) + @"'  and c.process_idx is not NULL";
                if (_assemblyStatusRepository.ExecuteSql(sql) < 1)
                {
                    response.ErrMsg = $"过站数据录入失败";
                    _unitOfWork.RollBackTran();
                    return response;
                }
                _unitOfWork.CommitTran();
            }
            else
            {
                string sqlp = @"	select 	lot_qty_remaining-serial_requirement as qty,lot_nbr  from pack_material_lot 
		                             WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component
			                            WHERE wks_id='" + SqlText(wks_id) + @"' AND workorder='" + SqlText(v_wo) + @"' )  and lot_qty_remaining-serial_requirement<0";
                List<dynamic> listp = _packMaterialLotRepository.GetDataBySql(sqlp);
                if (listp.Count > 0)
                {
                    List<LotNoEnough> lots = new BaseService<LotNoEnough>().ConvertDynamicToDto(listp);
                    response.ErrMsg = "材料不足,请更换材料,子批:" + string.Join(",", lots.Select(s => s.lot_nbr));
                    return response;
                }
                try
                {
                    ClassMode classTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, v_shift_type);
                    _unitOfWork.BeginTran();
                    trace_workstation_visit trace = new trace_workstation_visit();
                    trace.serial_nbr = SerialNo;
                    trace.schedule_nbr = v_wo;
                    trace.wks_id = wks_id;
                    trace.wks_visit_date = DateTime.Now;
                    trace.visit_type = "P";
                    trace.shift_type = Convert.ToByte(v_shift_type);
                    trace.Operator = Operator;
                    trace.other_user = "";
                    trace.ClassTime = v_classTime.IsEmpty() ? Convert.ToDateTime(DateTime.Now.ToLongDateString()) : Convert.ToDateTime(v_classTime);
                    int acode = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(trace);

                    string strsql = @"  INSERT INTO dbo.trace_componnet_lot(serial_nbr,wks_id,wks_visit_date,part_type,part_nbr,supplier_code,lot_nbr )
	    SELECT '" + SqlText(SerialNo) + @"',a.wks_id,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"',a.part_type,a.part_nbr,b.supplier_code,a.lot_nbr
		FROM dbo.wks_component a
		left JOIN dbo.pack_material_lot b ON a.lot_nbr=b.lot_nbr
		WHERE a.wks_id='" + SqlText(wks_id) + @"' AND a.workorder='" + SqlText(v_wo) + @"';select @@identity";
                    int id = _traceComponnetLotRepository.InsetBySql(strsql);

                    string strsql1 = @"	UPDATE pack_material_lot  SET lot_qty_remaining=lot_qty_remaining-serial_requirement
		WHERE lot_nbr IN ( SELECT lot_nbr FROM dbo.wks_component WHERE wks_id='" + SqlText(wks_id) + @"' AND workorder='" + SqlText(v_wo) + @"' )";
                    int istrue1 = _packMaterialLotRepository.UpdateBySql(strsql1);

                    if (acode < 1 || id < 1 || istrue1 < 1)
                    {
                        response.ErrMsg = $"过站数据录入失败";
                        _unitOfWork.RollBackTran();
                        return response;
                    }
                    int els = 1;
                    if (process_code == "N30")
                    {
                        string instrun = $@"insert into [trace_componnet_eqppara]
                                              (wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,
			                                    ParaName,StandardValues,CurrentValues)
                                              SELECT  '" + acode.ToString() + "' [wks_visit_aiid]" + @"
                                                    ,'" + SqlText(SerialNo) + @"'   serial_nbr
                                                    ,[EqpID] 
                                                    ,'" + DateTime.Now.ToString() + @"'  [wks_visit_date]
                                                    ,[ParaName]
                                                    ,[StandardValues]
                                                    ,[CurrentValues]
                                              FROM [mes_main].[dbo].[df_eqp_paraconfig]  where eqpid='" + SqlText(wks_id) + "'";
                        int eparacode = _traceComponnetEqpparaRepository.InsertBySql(instrun);
                        if (eparacode < 1)
                        {
                            response.ErrMsg = $"过站数据录入失败";
                            _unitOfWork.RollBackTran();
                            return response;
                        }

                        //层压扣留
                        string autosql = $@" SELECT  a.* FROM dbo.assembly_status a
	                                        left JOIN dbo.config_products b ON a.product_code=b.product_code
	                                        left JOIN dbo.config_process c ON b.process_group_id=c.process_group_id AND c.process_code='N30'
	                                        WHERE a.serial_nbr='{SqlText(SerialNo)}'";
                        els = _assemblyStatusRepository.GetAssemblyStatusBySql(autosql).Count;
                    }
                    if (process_code == "N05")
                    {
                        els = 0;
                    }
                    if (els != 0)
                    {
                        string sql = @"UPDATE assembly_status  SET process_idx= c.process_idx, process_code=c.process_code
	                                     from assembly_status a
                                      left join New_WorkOrder_info b on a.workorder = b.workorder
                                      left join config_process c on c.process_group_id = b.ProcessGroupId and c.process_code ='" + SqlText(process_code) + @"' 
                                      where serial_nbr = '" + SqlText(SerialNo) + @"'";
                        if (_assemblyStatusRepository.ExecuteSql(sql) < 1)
                        {
                            response.ErrMsg = $"过站数据录入失败";
                            _unitOfWork.RollBackTran();
                            return response;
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
            return response;
        }

        public List<dynamic> GetLotList(string wks_id, string workorder)
        {
            wo_mfg wo_Mfg = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();
            IEnumerable<string> SN = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Select(s => s.lot_nbr);
            List<dynamic> WoBomlist = new List<dynamic>();
            foreach (var item in SN)
            {
                if (wo_Mfg.Order_Type == "Supervision")
                {
                    string sql_find = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='" + SqlText(workorder) + @"'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='" + SqlText(item) + @"')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='" + SqlText(workorder) + "' and a.lot_nbr='" + SqlText(item) + "')";
                    List<dynamic> lotlist = _packMaterialLotRepository.GetDataBySql(sql_find);
                    lotGetMode lotInfo = new BaseService<lotGetMode>().ConvertDynamicToDto(lotlist).FirstOrDefault();
                    if (lotInfo == null) continue;
                    string sql = " SELECT a.lot_nbr,a.lot_qty,'" + SqlText(lotInfo.v_p_part_nbr) + "' part_nbr,c.part_type," + @"
                                        '" + SqlText(lotInfo.v_p_part_desc) + "' part_desc, '" + SqlText(lotInfo.v_p_supplier_code) + "' supplier_code,'" + SqlText(lotInfo.v_p_supplier) + @"'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '" + SqlText(item) + "'";
                    List<dynamic> list1 = _packMaterialLotRepository.GetDataBySql(sql);
                    WoBomlist = WoBomlist.Union(list1).ToList<dynamic>();
                }
                else
                {
                    string sql = @" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '" + SqlText(item) + "'";
                    List<dynamic> list1 = _packMaterialLotRepository.GetDataBySql(sql);
                    WoBomlist = WoBomlist.Union(list1).ToList<dynamic>();
                }


            }
            return WoBomlist;
        }

        public string PrintBar(string serial_nbr)
        {
            string sql = $@"SELECT isnull(d.power_grade,'0') power_grade,ISNULL(e.current_grade,'0') current_grade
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
                                 where b.serial_nbr = '{SqlText(serial_nbr)}'";

            List<dynamic> list = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);

            lotGetMode lotInfo = new BaseService<lotGetMode>().ConvertDynamicToDto(list).FirstOrDefault();

            return null;
        }

        public List<dynamic> GetRecordBySerial(string serial_nbr)
        {
            string sql = @$"SELECT a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,f.wks_desc,a.wks_visit_date,a.operator,g.process_code
                                  FROM mes_main.dbo.trace_workstation_visit a
                                  left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id
                                  left join mes_main.dbo.df_processes g on f.process_code=g.process_code
                                  where serial_nbr='{SqlText(serial_nbr)}' ";
            return ((List<dynamic>)_assemblyStatusRepository.GetAssemblyStatusBySql(sql)).OrderBy(s => s.aiid).ToList();

        }

        public int GetPassWorkstationVisit(string WksId, byte ShiftType, DateTime ClassTime)
        {
            string sql = string.Format("select serial_nbr from trace_workstation_visit " +
                " where wks_id = '{0}' and shift_type ='{1}' and ClassTime ='{2}' GROUP BY serial_nbr"
            , SqlText(WksId), ShiftType, ClassTime.Lucid());
            return ((List<dynamic>)_traceWorkstationVisitRepository.GetBySQL(sql)).Count;
        }

        public int IsWksComponent(string workorder, string wks_id)
        {
            return _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Count;
        }



        public List<dynamic> GetClearQc(string serialNo)
        {
            string sql = $@"SELECT   a.serial_nbr,  b.defect_type_desc ,a.defect_position , ISNULL(qc.exterior_grade, '') exterior_grade,ISNULL(qc.el_grade, '') el_grade
                               FROM defects a
                               left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                               left join config_defect_group c  on b.defect_group_id=c.defect_group_id
                               left join config_workstation e on a.wks_id=e.wks_id
							   left join qc_visit qc on qc.UniqueId=a.UniqueId and qc.serial_nbr =a.serial_nbr and visit_type ='RL'
                               where a.serial_nbr='{SqlText(serialNo)}'  and  e.process_code='N50' ";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        public List<dynamic> GetInfoBySerial(string serialNo)
        {
            string sql = $@"select sts.serial_nbr,pro.crys_type_value,pro.cell_qty,pro.cell_qty_desc,pro.mod_spec_value,pro.process_type_value,sts.product_code,sts.workorder, sts.vid
                        from assembly_status sts
                        left join config_products pro on sts.product_code=pro.product_code
                        where serial_nbr='{SqlText(serialNo)}'";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        public List<dynamic> GetAreaByWks(string wks)
        {
            if (wks.IsEmpty())
            {
                return new List<dynamic>();
            }
            string sql = $@"
select b.*
from mes_main.dbo.config_workstation a
left join mes_main.dbo.df_areas b on a.area_code = b.area_code
where b.active_flag = 1 and a.wks_id = '{SqlText(wks)}'
";
            return _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
        }

        public df_user GetUserInfo(string UserName)
        {
            if (UserName.IsEmpty())
            {
                return null;
            }
            List<df_user> Users = _dfUserRepository.GetAllList();

            string search = UserName.ToLower();
            df_user find = null;

            foreach (var user in Users)
            {
                if (user.IsActive && user.username.Lower() == search)
                {
                    find = user;
                    break;
                }
            }
            if (find == null)
            {
                foreach (var user in Users)
                {
                    if (user.IsActive && user.nickname.Lower() == search)
                    {
                        find = user;
                        break;
                    }
                }
            }
            if (find != null)
            {
                find.pwd = "";
            }
            return find;
        }

        public string CheckAndSupplyPassStation(string serial_nbr, string workorder, string current_process_idx, string process_code, string wks_id, string v_shift_type)
        {
            string msg = "";
            List<config_workstation> wkslist = _configWorkStationRepository.GetAllList();
            string area_code = wkslist.FindAll(x => x.wks_id == wks_id)?.FirstOrDefault()?.area_code;
            string line_id = wkslist.FindAll(x => x.wks_id == wks_id)?.FirstOrDefault()?.line_id;
            string sql = $"SELECT a.* FROM config_process a " +
                        "LEFT JOIN New_WorkOrder_info b ON b.ProcessGroupId = a.process_group_id" +
                        $"\r\n                        WHERE workorder = '{SqlText(workorder)}'";
            List<config_process> processcode = _assemblyStatusRepository.GetProcessGroup(sql).OrderBy(x => x.process_idx).ToList();
            List<byte?> proidx = processcode.Select(x => x.process_idx).ToList();

            int process_idx_current = (int)processcode.Where(x => x.process_code == process_code)?.FirstOrDefault()?.process_idx;
            if (!int.TryParse(current_process_idx, out _))
            {
                int.Parse(processcode.Where(x => x.process_code == current_process_idx.ToString())?.FirstOrDefault()?.process_idx.ToString());
            }
            else
            {
                int.Parse(current_process_idx);
            }
            string supsql = $@"SELECT b.* FROM mes_main.dbo.trace_workstation_visit a " +
                "LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id = b.wks_id" + $@"
                                WHERE serial_nbr = '{SqlText(serial_nbr)}'";
            List<string> suppleList = _configWorkStationRepository.Query<config_workstation>(supsql)?.Select(x => x.process_code).ToList();
            foreach (var item in processcode)
            {
                if (item.process_code == process_code)
                {
                    break;
                }
                if (!suppleList.Contains(item.process_code) && item.process_code != "P01") //没过站的才补
                {
                    _unitOfWork.BeginTran();
                    try
                    {
                        switch (item.process_code)
                        {
                            case "M10":
                            case "M15":
                                bool tracestaue = traceWorkstationVisit(serial_nbr, workorder, item.process_code, area_code, line_id, wkslist, v_shift_type);
                                bool componentlotstaue = trace_componnet_lot(serial_nbr, workorder, item.process_code, area_code, line_id, wkslist);
                                bool componentstatusstaue = trace_componnet_status(serial_nbr, int.Parse(item.process_idx.ToString()), item.process_code);
                                if (!tracestaue || !componentlotstaue || !componentstatusstaue)
                                {
                                    msg += serial_nbr + "焊接补过站失败";
                                    _unitOfWork.RollBackTran();
                                    break;
                                }
                                else
                                {
                                    msg += serial_nbr + "焊接补过站成功";
                                    break;
                                }
                            case "M45":
                                bool tracestaue1 = traceWorkstationVisit(serial_nbr, workorder, item.process_code, area_code, line_id, wkslist, v_shift_type);
                                bool componentlotstaue1 = trace_componnet_lot(serial_nbr, workorder, item.process_code, area_code, line_id, wkslist);
                                bool componentstatusstaue1 = trace_componnet_status(serial_nbr, int.Parse(item.process_idx.ToString()), item.process_code);
                                if (!tracestaue1 || !componentlotstaue1 || !componentstatusstaue1)
                                {
                                    msg += serial_nbr + "装框补过站失败";
                                    _unitOfWork.RollBackTran();
                                    break;
                                }
                                else
                                {
                                    msg += serial_nbr + "装框补过站成功";
                                    break;
                                }
                            case "N30":
                                bool tracestaue2 = traceWorkstationVisit(serial_nbr, workorder, item.process_code, area_code, line_id, wkslist, v_shift_type);
                                bool componentlotstaue2 = trace_componnet_lot(serial_nbr, workorder, item.process_code, area_code, line_id, wkslist);
                                bool componentstatusstaue2 = trace_componnet_status(serial_nbr, int.Parse(item.process_idx.ToString()), item.process_code);
                                if (!tracestaue2 || !componentlotstaue2 || !componentstatusstaue2)
                                {
                                    msg += serial_nbr + "叠层补过站失败";
                                    _unitOfWork.RollBackTran();
                                    break;
                                }
                                else
                                {
                                    msg += serial_nbr + "叠层补过站成功";
                                    break;
                                }
                            case "N40":
                                bool tracestaue3 = traceWorkstationVisit(serial_nbr, workorder, item.process_code, area_code, line_id, wkslist, v_shift_type);
                                bool componentstatusstaue3 = trace_componnet_status(serial_nbr, int.Parse(item.process_idx.ToString()), item.process_code);
                                if (!tracestaue3 || !componentstatusstaue3)
                                {
                                    msg += serial_nbr + "层后检补过站失败";
                                    _unitOfWork.RollBackTran();
                                    break;
                                }
                                else
                                {
                                    msg += serial_nbr + "层后检补过站成功";
                                    break;
                                }
                            case "N50":
                                bool tracestaue4 = traceWorkstationVisit(serial_nbr, workorder, item.process_code, area_code, line_id, wkslist, v_shift_type);
                                bool componentstatusstaue4 = trace_componnet_status(serial_nbr, int.Parse(item.process_idx.ToString()), item.process_code);
                                if (!tracestaue4 || !componentstatusstaue4)
                                {
                                    msg += serial_nbr + "清洗补过站失败";
                                    _unitOfWork.RollBackTran();
                                    break;
                                }
                                else
                                {
                                    msg += serial_nbr + "清洗补过站成功";
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("补过站:" + ex.ToString());
                        _unitOfWork.RollBackTran();
                        msg += serial_nbr + "补过站失败";
                        return msg;
                    }
                    _unitOfWork.CommitTran();
                }
            }
            return msg;
        }

        public bool traceWorkstationVisit(string serial_nbr, string workorder, string process_code, string area_code, string line_id, List<config_workstation> wkslist, string v_shift_type)
        {
            config_workstation wks = wkslist.FindAll(x => x.area_code == area_code && x.line_id == line_id && x.process_code == process_code)?.FirstOrDefault();
            if (wks == null)
            {
                return false;
            }

            trace_workstation_visit trace = new trace_workstation_visit();
            trace.ProcessCode = process_code;
            trace.serial_nbr = serial_nbr;
            trace.schedule_nbr = workorder;
            trace.wks_visit_date = DateTime.Now;
            trace.wks_id = wks.wks_id;
            trace.Operator = "auto";
            trace.visit_type = "P";
            if (byte.TryParse(v_shift_type, out byte shift))
            {
                trace.shift_type = shift;
            }
            else
            {
                trace.shift_type = 1;
            }
            return _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(trace) > 0;
        }

        public bool trace_componnet_lot(string serial_nbr, string workorder, string process_code, string area_code, string line_id, List<config_workstation> wkslist)
        {
            config_workstation wks = wkslist.FindAll(x => x.area_code == area_code && x.line_id == line_id && x.process_code == process_code)?.FirstOrDefault();
            if (wks == null)
            {
                return false;
            }

            string sql = @$"SELECT DISTINCT part_type FROM mes_main.dbo.config_bom_mfg
                WHERE workorder = '{SqlText(workorder)}' AND process_code = '{SqlText(process_code)}'";
            IQuery q = _cfgBomMfgRepository.Query(sql);
            List<string> bomParttype = new List<string>();
            for (int i = 0; i < q.Rows; i++)
            {
                if (!string.IsNullOrEmpty(q.Text(i, 0)))
                {
                    bomParttype.Add(q.Text(i, 0));
                }
            }

            string sqlwkscomponentauto = $@"SELECT * FROM mes_main.dbo.wks_component_auto
                WHERE workorder = '{SqlText(workorder)}' AND wks_id = '{SqlText(wks.wks_id)}'";
            List<wks_component_auto> wksComponent = _wksComponentRepository.Query<wks_component_auto>(sqlwkscomponentauto).ToList();
            foreach (var item in bomParttype)
            {
                if (!wksComponent.Any(x => x.part_type == item))
                {
                    return false;
                }
            }

            int ct = 0;
            foreach (var item in wksComponent)
            {
                pack_material_lot material = _packMaterialLotRepository.GetAllList().Where(x => x.lot_nbr == item.lot_nbr && x.workorder == workorder)?.FirstOrDefault();
                string sqlcomponentlot = $@"INSERT INTO mes_main.dbo.trace_componnet_lot  (wks_visit_aiid,serial_nbr,wks_id,wks_visit_date,part_type,part_nbr,supplier_code,lot_nbr)  
                VALUES ({1},'{SqlText(serial_nbr)}','{SqlText(wks.wks_id)}','{DateTime.Now}','{SqlText(item.part_type)}','{SqlText(item.part_nbr)}','{SqlText(material.supplier_code)}','{SqlText(item.lot_nbr)}')";
                ct += _traceComponnetLotRepository.ExecuteSql(sqlcomponentlot);
                decimal qty = (decimal)material.lot_qty_remaining - material.serial_requirement;
                if (qty >= 0)
                {
                    _packMaterialLotRepository.Update(qty, item.lot_nbr, workorder);
                }
            }
            if (ct != wksComponent.Count())
            {
                return false;
            }

            return true;
        }

        public bool trace_componnet_status(string serial_nbr, int process_idx, string process_code)
        {
            string sqlcomponentstatus = $@"UPDATE mes_main.dbo.assembly_status SET process_idx = {process_idx}, process_code = '{SqlText(process_code)}'
                        WHERE serial_nbr = '{SqlText(serial_nbr)}'";
            return _assemblyStatusRepository.ExecuteSql(sqlcomponentstatus) > 0;
        }
    }
}
