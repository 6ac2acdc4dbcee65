/*
 * Answers repair-station queries for a module serial number, a material lot or a virtual id, and
 * records repair input. Most methods inline quote-doubled values into T-SQL and hand it to a
 * repository, then return raw dynamic rows, rows typed through Query<T>, or one converted row.
 * GetLotInfo(lotNbr, nbr, serial_nbr) calls GetBomList to compare a candidate cell lot with the
 * CELL lots already traced to the serial. RepairInfoInput first checks the serial and workstation.
 * It then builds qc_visit and defects rows in memory and writes them between _unitOfWork.BeginTran
 * and CommitTran, or RollBackTran on failure. Methods that return a string give an empty string
 * when every check passes and a localized message otherwise.
 */
using Apewer;
using AutoMapper;
using FluentValidation.Results;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Core.Repertory;
using WebMes_L8.Domain.Common;
using WebMes_L8.Domain.dto;
using WebMes_L8.Domain.entityDto;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;


using Microsoft.Extensions.Logging;
using WebMes_L8.Infrastructure.entity;

namespace WebMes_L8.Application.Services.Service.Production
{
    public class RepairService: IRepairService
    {
        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILogger<RepairService> _logger;
        /// <summary>
        /// Used only by RepairInfoInput, which places its qc_visit and defects inserts between
        /// BeginTran and CommitTran or RollBackTran.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// 缺陷组
        /// </summary>
        private readonly IConfigDefectGroupRepository _configDefectGroupRepository;
        /// <summary>
        /// 缺陷类型
        /// </summary>
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
        /// <summary>
        /// 物料管理记录
        /// </summary>
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        /// <summary>
        /// 换片表
        /// </summary>
        private readonly IDefectsLotRepository _defectsLotRepository;
        /// <summary>
        /// 工位访问关系
        /// </summary>
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        /// <summary>
        /// 产品品质信息
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;
        /// <summary>
        /// 不良记录
        /// </summary>
        private readonly IDefectRepository _idefectsRepository;
        /// <summary>
        /// 组件信息
        /// </summary>
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        /// <summary>
        /// Read only by RepairInfoInput, which looks up the request's WksId here before any row is
        /// built.
        /// </summary>
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        /// <summary>
        /// 不良记录
        /// </summary>
        private readonly IDefectRepository _defectRepository;
        /// <summary>
        /// Read only by GetELPicUrl; the rows from its GetDataBySQL expose el_path.
        /// </summary>
        private readonly IELRepository _eLRepository;

        /// <summary>
        /// Each argument is stored unchanged and none is checked for null, so a null dependency
        /// surfaces only when a method first uses that field.
        /// </summary>
        public RepairService(ILogger<RepairService> logger,
            IUnitOfWork unitOfWork,
            IConfigDefectGroupRepository configDefectGroupRepository,
            IConfigDefectTypeRepository configDefectTypeRepository,
            IPackMaterialLotRepository packMaterialLotRepository,
            IDefectsLotRepository defectsLotRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
            IQcVisitRepository qcVisitRepository,
            IDefectRepository idefectsRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IConfigWorkStationRepository configWorkStationRepository,
            IDefectRepository defectRepository,
            IELRepository eLRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _configDefectGroupRepository = configDefectGroupRepository;
            _configDefectTypeRepository = configDefectTypeRepository;
            _packMaterialLotRepository = packMaterialLotRepository;
            _defectsLotRepository = defectsLotRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _qcVisitRepository = qcVisitRepository;
            _idefectsRepository = idefectsRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _configWorkStationRepository = configWorkStationRepository;
            // Two IDefectRepository parameters are kept apart. The read queries go through
            // _idefectsRepository, while RepairInfoInput's MEL lookup and its defects insert use
            // this one.
            _defectRepository = defectRepository;
            _eLRepository = eLRepository;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted T-SQL literal, for
        /// example ab'c becomes ab''c. A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 查询可能产生的不良类型List
        /// </summary>
        /// <param name="des"></param>
        /// <returns></returns>
        public List<config_defect_group> GetDefectGroupList(string des)
        {
            // Only groups with active_flag 1 whose defect_group_desc equals des exactly are
            // returned.
            List<config_defect_group> list = _configDefectGroupRepository.QueryList(s=>s.active_flag==1 && s.defect_group_desc==des);
            return list;
        }

        public List<object> GetDefectTypeList(string groupId)
        {
            string sql = @"SELECT a.defect_type_id,a.defect_type_name,a.defect_type_desc,a.defect_group_id,b.defect_group_name,a.active_flag 
                            FROM config_defect_type a
                            inner join config_defect_group b on a.defect_group_id = b.defect_group_id";

            // A null or empty groupId adds no WHERE clause. Every type joined to an existing group
            // is then returned, inactive ones included, because active_flag is selected but not
            // filtered. The inner join drops types with no group.
            if (!string.IsNullOrEmpty(groupId))
            {
                // The leading space separates the clause from the join condition that ends the
                // base text.
                sql += " where b.defect_group_id ='" + EscapeSql(groupId) + "' ";
            }

            return  _configDefectTypeRepository.GetBySQL(sql);
        }

        #region 换片_新标准
        public LotNbrModel GetLotNbr(string lotNbr)
        {
            // The input is matched as a lot number or as an original batch number. Rows found only
            // through the batch report lot_nbr as '*', so DISTINCT folds the different lots of one
            // batch into one row. cellsupplier is the substring between the dbo.fn_find positions
            // 1 and 2 of master_part.descriptions, and cellpower the substring between positions 5
            // and 6. Both are computed only when fn_find('_', descriptions, 6) is above 0 and are
            // empty otherwise. The WHERE test on c.part_type makes the left join behave as an
            // inner join.
            string sql = @"select distinct a.[Orig_Batch_Nbr] ,case when a.[lot_nbr]='" + EscapeSql(lotNbr) + $@"' then a.[lot_nbr] else '*' end  [lot_nbr]
                                 ,case when dbo.fn_find('_',c.descriptions,6)>0 then 
                                 substring(c.descriptions,dbo.fn_find('_',c.descriptions,1)+1,dbo.fn_find('_',c.descriptions,2)-dbo.fn_find('_',c.descriptions,1)-1) 
                                 else '' end  cellsupplier
                                 ,case when dbo.fn_find('_',c.descriptions,6)>0 then 
                                 substring(c.descriptions,dbo.fn_find('_',c.descriptions,5)+1,dbo.fn_find('_',c.descriptions,6)-dbo.fn_find('_',c.descriptions,5)-1) 
                                 else '' end  cellpower
                        from pack_material_lot a
                        left join mes_level4_iface.dbo.master_part c on c.bom_part_nbr=a.part_nbr
                        where  (a.lot_nbr='{EscapeSql(lotNbr)}' or a.[Orig_Batch_Nbr]='{EscapeSql(lotNbr)}') and c.part_type='CELL'";
            var list = _packMaterialLotRepository.GetBySQL(sql);
            // The return type holds one LotNbrModel, so when DISTINCT leaves several rows only one
            // of them reaches the caller.
            return new BaseService<LotNbrModel>().ConvertDynamicGetFirst(list);
        }

        public List<object> GetLotInfo(string OrigignalBatch)
        {
            // Totals defect_cell_qty per original batch, supplier, power and defect type for a
            // single batch. The pack_material_lot and master_part joins contribute no selected
            // column.
            string sql = @"select  a.[Original_Batch_Nbr]
                                   ,isnull(a.cell_supplier,'') cell_supplier
                                   ,isnull(a.cell_power,'') cell_power
                                   ,isnull(d.defect_type_name,'') defect_type_name 
                                   ,sum(a.[defect_cell_qty]) defect_cell_qty
                       from [defects_lot] a
                       left join mes_main.dbo.pack_material_lot b on a.lot_nbr=b.lot_nbr
                       left join mes_level4_iface.dbo.master_part c on c.bom_part_nbr=b.part_nbr
                       left join config_defect_type d on a.defect_type_id=d.defect_type_id
                       where  a.Original_Batch_Nbr='" + EscapeSql(OrigignalBatch) + $@"'
                       group by   a.[Original_Batch_Nbr] ,a.cell_supplier ,a.cell_power ,defect_type_name";

            return _defectsLotRepository.GetBySQL(sql);
        }
        #endregion

        #region 新增返工
        public List<object> GetPassInfo(string serialNbr)
        {
            // Every workstation visit of the serial, newest visit date first. The left joins keep
            // visits whose workstation, process or area is not configured, with those columns
            // null. p.descriptions is returned twice, as process_code_desc and as wks_type.
            string sql = @"select top 9999999 w.wks_id,w.wks_desc,p.process_code,
                                  p.descriptions process_code_desc,
                                  d.area_code,d.descriptions area_code_desc,
                                  w.line_id,w.active_flag,w.work_cell_id,x.aiid,x.serial_nbr, p.descriptions wks_type ,x.wks_visit_date,x.operator,x.visit_type
from (
    select *
    from trace_workstation_visit
    where serial_nbr='" + EscapeSql(serialNbr) + $@"' 
) x
left join config_workstation w on x.wks_id = w.wks_id
left join df_processes p on p.process_code = w.process_code
left join df_areas d on w.area_code = d.area_code
order by x.wks_visit_date desc";
            return _traceWorkstationVisitRepository.GetBySQL(sql);
        }
        #endregion

        public string GetTypeInfo(string serialNbr)
        {
            // The inner join to df_areas drops visits whose workstation has no area. The inner
            // query keeps up to 999 visits ordered by date, because SQL Server accepts ORDER BY in
            // a derived table only together with TOP. The outer TOP(1) then takes one visit_type
            // from that set.
            string sql = @"select top(1) y.visit_type from
(select top 999 x.wks_visit_date,x.visit_type
from (
    select *
    from trace_workstation_visit
    where serial_nbr='" + EscapeSql(serialNbr) + $@"' 
) x
left join config_workstation w on x.wks_id = w.wks_id
left join df_processes p on p.process_code = w.process_code
inner join df_areas d on w.area_code = d.area_code
order by x.wks_visit_date desc) y ";
            // The using block disposes the query object once the text value is returned.
            using (IQuery query = _traceWorkstationVisitRepository.Query(sql)) { return query.Text(); }

        }

        public object BadWorkstation(string serialNbr)
        {
            // The latest visit is chosen by highest aiid, not by visit date. The inner joins skip
            // visits whose workstation or process is not configured, and FirstOrDefault yields
            // null when none remains.
            string sql = @" SELECT top 1 a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,b.wks_desc,a.wks_visit_date,a.operator
                           FROM mes_main.dbo.trace_workstation_visit a
                           inner join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id 
                           inner join mes_main.dbo.df_processes g on b.process_code=g.process_code
                            where serial_nbr='" + EscapeSql(serialNbr) + "' order by aiid desc";
            return _traceWorkstationVisitRepository.GetBySQL(sql).FirstOrDefault();
        }

        /// <summary>
        /// 获取组件物料信息
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public List<object> GetComponentLot(string serialNbr)
        {
            // Up to 1000 component lots traced to the serial, in visit order, leaving out part
            // types HuLian, HuiLiu and Solder. isnull turns missing lot, part, supplier and type
            // details into empty strings.
            string sql = $@"SELECT top 1000 a.serial_nbr,a.wks_id,g.descriptions wks_type,a.wks_visit_date,
                                    isnull(a.lot_nbr,'') lot_nbr,
                                    isnull(b.part_nbr,'') part_nbr,
                                    isnull(b.supplier_code,'') supplier_code,
                                    isnull(b.orig_batch_nbr,'') orig_batch_nbr,
                                    isnull(c.descriptions,'') part_desc,
                                    isnull(d.descriptions,'') supplier_desc,
                                    isnull(e.descriptions,'') part_type_desc,
                                    isnull(e.part_type,'') part_type
                           FROM mes_main.dbo.trace_componnet_lot a
                           left join mes_main.dbo.config_workstation f on a.wks_id =f.wks_id
                           left join mes_main.dbo.df_processes g on f.process_code=g.process_code
                           left join mes_main.dbo.pack_material_lot b on a.lot_nbr=b.lot_nbr
                           left join mes_level4_iface.dbo.master_part c on c.bom_part_nbr=b.part_nbr
                           left join mes_level4_iface.dbo.master_supplier d on d.supplier_code=b.supplier_code
                           left join mes_level4_iface.dbo.df_part_type e on e.part_type=c.part_type
                           where serial_nbr='{EscapeSql(serialNbr)}' and a.part_type not in ('HuLian','HuiLiu','Solder') order by a.wks_visit_date";
            return _traceWorkstationVisitRepository.GetBySQL(sql);
        }
        public List<object> GetQCvisit(string serialNbr)
        {
            // Every qc_visit row of the serial, with the operator's nickname from
            // mes_auth.dbo.df_user and the visit type description. There is no ORDER BY, so the
            // row order is not fixed.
            string sql = @"select a.serial_nbr,a.schedule_nbr,a.serial_status,a.create_date,a.visit_type,a.operator,b.nickname,c.visit_type_desc,a.wks_id,a.exterior_grade
                            from qc_visit a
                            left join mes_auth.dbo.df_user b on a.operator = b.username
                            left join df_wks_visit_type c on a.visit_type=c.visit_type	
                            where a.serial_nbr = '" + EscapeSql(serialNbr) + $@"'";
            return _qcVisitRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 获取不良信息
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public List<object> GetBEDefects(string serialNbr)
        {
            // Up to 10000 defects of the serial, newest first. need_ChangeCell_flag reads 1 when
            // the defect type has no config row. wks_desc takes process_code_desc when it is
            // non-empty; an empty or NULL value fails the <> test and falls back to the
            // workstation description.
            string sql = $@"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
                                  b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name, c.defect_group_desc,
                                  a.remark,a.defect_position,a.according_std,a.operator,
                                  ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
                                  case 
                                  when a.process_code_desc <> '' then a.process_code_desc
                                  else e.wks_desc 
                                  end wks_desc
                                  ,a.process_code
                                  ,a.defect_cell_qty
                           FROM defects a
                           left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                           left join config_defect_group c on b.defect_group_id=c.defect_group_id
                           left join config_workstation e  on a.wks_id=e.wks_id
                           where a.serial_nbr='{EscapeSql(serialNbr)}' order by a.create_date desc";
            return _idefectsRepository.GetBySQL(sql);
        }
        /// <summary>
        /// 获取电池片不良信息
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public List<RepairDefectInfos> GetRepairDefects(string num)
        {
            // Same columns, fallbacks and order as GetBEDefects, restricted to process codes
            // MENDING and MEL and mapped to RepairDefectInfos.
            string sql = $@"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
                                  b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name, c.defect_group_desc,
                                  a.remark,a.defect_position,a.according_std,a.operator,
                                  ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
                                  case 
                                  when a.process_code_desc <> '' then a.process_code_desc
                                  else e.wks_desc 
                                  end wks_desc
                                  ,a.process_code
                                  ,a.defect_cell_qty
                           FROM defects a
                           left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                           left join config_defect_group c on b.defect_group_id=c.defect_group_id
                           left join config_workstation e  on a.wks_id=e.wks_id
                           where a.serial_nbr='{EscapeSql(num)}' and a.process_code in ('MENDING','MEL') order by a.create_date desc";
            var list = _idefectsRepository.Query<RepairDefectInfos>(sql).ToList();
            return list;
        }

        /// <summary>
        /// 获取串焊焊接外观不良
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public List<RepairDefectInfos> GetCYHJDefects(string num)
        {
            // The same defect query, restricted to process_code N40.
            string sql = $@"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
                                  b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name, c.defect_group_desc,
                                  a.remark,a.defect_position,a.according_std,a.operator,
                                  ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
                                  case 
                                  when a.process_code_desc <> '' then a.process_code_desc
                                  else e.wks_desc 
                                  end wks_desc
                                  ,a.process_code
                                  ,a.defect_cell_qty
                           FROM defects a
                           left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                           left join config_defect_group c on b.defect_group_id=c.defect_group_id
                           left join config_workstation e  on a.wks_id=e.wks_id
                           where a.serial_nbr='{EscapeSql(num)}' and a.process_code = 'N40' order by a.create_date desc";
            var list = _idefectsRepository.Query<RepairDefectInfos>(sql).ToList();
            return list;
        }
        /// <summary>
        /// 获取正面串焊巡检不良
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public List<RepairDefectInfos> getZWGBadInfo(string num)
        {
            // The same defect query, restricted to process_code CYHLCHECKZUPLOAD.
            string sql = $@"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
                                  b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name, c.defect_group_desc,
                                  a.remark,a.defect_position,a.according_std,a.operator,
                                  ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
                                  case 
                                  when a.process_code_desc <> '' then a.process_code_desc
                                  else e.wks_desc 
                                  end wks_desc
                                  ,a.process_code
                                  ,a.defect_cell_qty
                           FROM defects a
                           left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                           left join config_defect_group c on b.defect_group_id=c.defect_group_id
                           left join config_workstation e  on a.wks_id=e.wks_id
                           where a.serial_nbr='{EscapeSql(num)}' and a.process_code = 'CYHLCHECKZUPLOAD' order by a.create_date desc";
            var list = _idefectsRepository.Query<RepairDefectInfos>(sql).ToList();
            return list;
        }
        /// <summary>
        /// 获取反面太焊巡检不良
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public List<RepairDefectInfos> getFWGBadInfo(string num)
        {
            // The same defect query, restricted to process_code CYHLCHECKFUPLOAD.
            string sql = $@"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
                                  b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name, c.defect_group_desc,
                                  a.remark,a.defect_position,a.according_std,a.operator,
                                  ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
                                  case 
                                  when a.process_code_desc <> '' then a.process_code_desc
                                  else e.wks_desc 
                                  end wks_desc
                                  ,a.process_code
                                  ,a.defect_cell_qty
                           FROM defects a
                           left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                           left join config_defect_group c on b.defect_group_id=c.defect_group_id
                           left join config_workstation e  on a.wks_id=e.wks_id
                           where a.serial_nbr='{EscapeSql(num)}' and a.process_code = 'CYHLCHECKFUPLOAD' order by a.create_date desc";
            var list = _idefectsRepository.Query<RepairDefectInfos>(sql).ToList();
            return list;
        }

        /// <summary>
        /// 获取不良信息EL专用
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public List<ELBadInfo> GetBEDefectsEL(string serialNbr)
        {
            // Only the defect type description and position of MENDING defects are read,
            // unordered, and mapped to ELBadInfo.
            string sql = $@"SELECT top 10000 
                                  b.defect_type_desc as defect_type_name,
                                  a.defect_position
                           FROM defects a
                           left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                           where a.serial_nbr='{EscapeSql(serialNbr)}' and a.process_code = 'MENDING'";
            var list = _idefectsRepository.Query<ELBadInfo>(sql).ToList();
            return list;
        }
        
        public List<object> GetBEDefectsLX(string serialNbr)
        {
            // Here the MENDING test sits in the join to config_defect_group rather than in WHERE.
            // Every defect of the serial is still returned, and only the group columns are null
            // for other process codes. color is not selected.
            string sql = $@"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,
                                  b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name, c.defect_group_desc,
                                  a.remark,a.defect_position,a.according_std,a.operator,
                                  ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
                                  case 
                                  when a.process_code_desc <> '' then a.process_code_desc
                                  else e.wks_desc 
                                  end wks_desc
                                  ,a.process_code
                                  ,a.defect_cell_qty
                           FROM defects a
                           left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                           left join config_defect_group c on b.defect_group_id=c.defect_group_id and a.process_code = 'MENDING'
                           left join config_workstation e  on a.wks_id=e.wks_id
                           where a.serial_nbr='{EscapeSql(serialNbr)}' order by a.create_date desc";
            return _idefectsRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 获取组件物料信息
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public List<SerialLotInfo> GetBomList(string serialNbr)
        {
            // Distinct CELL lots traced to the serial, with supplier_code as cell_supplier and the
            // cell_uop attribute as cell_power. The df_part_attr join has no condition on the lot,
            // so each matching attribute row repeats every lot row, and DISTINCT removes the
            // repeats.
            string sql = $@" select distinct lot.lot_nbr , lot.supplier_code cell_supplier,att.attr_value cell_power from mes_main.dbo.trace_componnet_lot lot
						 left join mes_main.dbo.config_mat_cell_attr att on lot.lot_nbr=att.lot_nbr and  att.attr_code= 'cell_uop'
						 left join mes_level4_iface.dbo.df_part_attr partatt on partatt.part_type='CELL' and partatt.active_flag=1 and partatt.attr_name='单片功率'
						 where lot.part_type='CELL' and  lot.[serial_nbr]='{EscapeSql(serialNbr)}'";
            // The rows come back as dynamic objects and are converted to SerialLotInfo, which
            // GetLotInfo compares field by field.
            var list = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            var res = new BaseService<SerialLotInfo>().ConvertDynamicToDto(list);
            return res;
        }
        
        public object GetCellStation(string serialNbr)
        {
            // CellColumn falls back to cell_qty/6 and CellRow to '6' when config_Cell_qty has no
            // row for the product's cell count. For example, cell_qty 144 with no config row gives
            // CellColumn 24 and CellRow 6. TOP 1 has no ORDER BY, so with several CELL lots any
            // one of them supplies the supplier and attribute columns.
            string sql = $@"select top 1 f.cell_qty ,isnull(e.[CellColumn],f.cell_qty/6) CellColumn ,isnull(e.[CellRow],'6') CellRow
                   ,isnull(supplier.descriptions,'') supplier_code,isnull(uop.attr_value,'') cell_uop
				   ,isnull(eff.attr_value,'') cell_eff,isnull(color.attr_value,'') cell_color
                   FROM mes_main.dbo.assembly_status a
                   left join mes_main.dbo.df_serial_status c on a.serial_status=c.serial_status
                   left join mes_main.dbo.wo_mfg d on d.workorder = a.workorder 
                   left join mes_main.dbo.config_products f on f.product_code = d.product_code
                   left join mes_main.dbo.[config_Cell_qty] e on f.cell_qty=e.cell_qty
                   LEFT JOIN mes_main.dbo.trace_componnet_lot lot ON a.serial_nbr = lot.serial_nbr AND lot.part_type = 'CELL'
                   LEFT JOIN mes_level4_iface.dbo.master_supplier supplier ON lot.supplier_code = supplier.supplier_code
                   LEFT JOIN mes_main.dbo.config_mat_cell_attr uop ON lot.lot_nbr = uop.lot_nbr AND uop.attr_code = 'cell_uop'
                   LEFT JOIN mes_main.dbo.config_mat_cell_attr eff ON lot.lot_nbr = eff.lot_nbr AND eff.attr_code = 'cell_eff'
                   LEFT JOIN mes_main.dbo.config_mat_cell_attr color ON lot.lot_nbr = color.lot_nbr AND color.attr_code = 'cell_color'
                   where a.serial_nbr='{EscapeSql(serialNbr)}'";
            var list = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);
            // A null result from the repository is passed on as null, and an empty list also gives
            // null through FirstOrDefault.
            if (list == null) { return null; }
            var res = list.FirstOrDefault();
            return res;
        }

        public string GetELPicUrl(string serialNbr, string imagetype)
        {
            // Up to five EL paths for the serial and image type are read, newest visit first, and
            // only the first path is returned. The result is null when no row exists.
            string sql = $@"SELECT TOP 5 el_path FROM mes_level2_iface.[dbo].[el] WHERE serial_nbr = '{EscapeSql(serialNbr)}' AND process_code = '{EscapeSql(imagetype)}' ORDER BY wks_visit_date DESC";
            var res = _eLRepository.GetDataBySQL(sql).FirstOrDefault();
            return res?.el_path;
        }
        /// <summary>
        /// Checks a replacement cell lot against a serial. The lot must exist, must hold at least
        /// nbr cells, and must share its supplier and its power with the serial's CELL lots. The
        /// first failing check returns its message; passing all of them returns an empty string.
        /// </summary>
        public string GetLotInfo(string lotNbr, int nbr , string serial_nbr)
        {
            string sql = $@"SELECT a.[lot_nbr] ,a.[lot_qty_remaining] ,b.[descriptions],att.attr_value cell_power,a.supplier_code cell_supplier FROM [mes_main].[dbo].[pack_material_lot] a
                           left join [mes_level4_iface].[dbo].[master_part] b on a.[part_nbr]=b.[bom_part_nbr] 
						   left join mes_main.dbo.config_mat_cell_attr att on a.lot_nbr=att.lot_nbr and  att.attr_code= 'cell_uop'
                           where a.[lot_nbr]='{EscapeSql(lotNbr)}'";
            var list = _packMaterialLotRepository.GetBySQL(sql);
            var res = new BaseService<SerialLotInfo>().ConvertDynamicGetFirst(list);
            // res?.lot_nbr covers both cases: no row at all (res is null) and a row without a lot
            // number.
            if (res?.lot_nbr == null)
            {
                return Lang._("输入的批号不存在，请确认！");
            }
            // Example: lot_qty_remaining 20 with nbr 24 fails here, while 24 with nbr 24 passes.
            if (res.lot_qty_remaining < nbr)
            {
                return Lang._("此批次剩余数量为【{0}】需换片数量为【{1}】,批次剩余数量不足！", res.lot_qty_remaining.ToString(), nbr.ToString());
            }
            var bomlist = GetBomList(serial_nbr);
            bool cellSupplier = false;
            bool cellPower = false;
            // The two flags are set independently across the BOM rows, so supplier may match one
            // lot and power another and both checks still pass. An empty BOM list leaves both
            // flags false, so the supplier message is returned.
            foreach (var item in bomlist)
            {
                if (res.cell_supplier == item.cell_supplier) { cellSupplier = true; }
                if (res.cell_power == item.cell_power) { cellPower = true; }
            }
            if (!cellSupplier) { return Lang._("此批次电池厂家为【{0}】与BOM中电池厂家不匹配！", res.cell_supplier); }
            if (!cellPower) { return Lang._("此批次电池功率为【{0}】与BOM中功率不匹配！", res.cell_power); }

            return "";
        }


        /// <summary>
        /// 获取返修不良序列信息
        /// </summary>
        /// <param name="SerialNbr"></param>
        /// <returns></returns>
        public List<object> getMendingDefectsUniq(string SerialNbr)
        {
            // All columns of every defect of the serial that is still in process_code MENDING.
            string sql = @" select * from mes_main.dbo.defects where serial_nbr='" + EscapeSql(SerialNbr) + "' and process_code='MENDING'";
            return _idefectsRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 保存返修不良信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string RepairInfoInput(RepairInfoRequset model)
        {
            // The serial must exist in assembly_status; its workorder and serial_status are copied
            // onto each qc_visit built below.
            var getModel = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNbr);
            if (getModel == null)
            {
                return Lang._("序列号：【{0}】不存在，请检查是否生码", model.SerialNbr);
            }
            // An unknown workstation stops the method before anything is built or written.
            var workStation = _configWorkStationRepository.QuerySingle(x => x.wks_id == model.WksId);
            if (workStation == null)
            {
                return Lang._("机台号：【{0}】不存在，请检查机台是否异常", Convert.ToString(model.WksId));
            }
            List<defects> melDefects = new List<defects>();
            // For RepairType 2, the serial's existing MEL defects are loaded. A new entry of the
            // same defect type can then reuse that defect's UniqueId instead of inserting another
            // defects row.
            if (model.RepairType == 2)
            {
                melDefects = _defectRepository.QueryList(a => a.serial_nbr == model.SerialNbr && a.process_code == "MEL");
            }

            List<qc_visit> qclist = new List<qc_visit>();
            List<defects> df = new List<defects>();
            var now = DateTime.Now;
            // One qc_visit is built per DefectData entry, all stamped with the same time. Example:
            // RepairType 2 with an existing MEL defect of type 7 carrying UniqueId U gives a
            // qc_visit with U and no defects row. For type 8 with no MEL defect, a new GUID is
            // shared by a qc_visit and a new defects row.
            foreach (var data in model.DefectData)
            {
                string UniqueId = string.Empty;
                if (model.RepairType == 2)
                {
                    // When several MEL defects share the type, FirstOrDefault takes one of them. A
                    // found defect whose UniqueId is empty is handled like a missing one.
                    var def = melDefects.Where(a => a.defect_type_id == data.DefectTypeId).FirstOrDefault();
                    UniqueId = def == null ? "" : def.UniqueId;
                }
                // Any RepairType other than 1 takes the second value of each conditional:
                // visit_type M here, and MEL with its remark below. Only type 2, however, looks up
                // existing MEL defects. If DefectNumber cannot be converted, Convert.ToInt32
                // throws here, outside the try, so nothing is written.
                var qc = new qc_visit
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = getModel.workorder,
                    serial_status = getModel.serial_status,
                    create_date = now,
                    visit_type = model.RepairType == 1 ? "MS" : "M",
                    wks_id = model.WksId,
                    Operator = model.UserName,
                    MendingOperator = model.Repairor,
                    changeNumber = Convert.ToInt32(data.DefectNumber),
                    UniqueId = UniqueId.IsEmpty() ? Guid.NewGuid().ToString() : UniqueId
                };
                qclist.Add(qc);
                // The new defect takes the qc_visit's UniqueId, which links the two rows.
                if (model.RepairType == 1 || UniqueId.IsEmpty())
                {
                    var defect = new defects
                    {
                        serial_nbr = model.SerialNbr,
                        create_date = now,
                        defect_type_id = Convert.ToInt32(data.DefectTypeId),
                        wks_id = model.WksId,
                        remark = model.RepairType == 1 ? "串返" : "叠返",
                        Operator = model.UserName,
                        process_code = model.RepairType == 1 ? "R13" : "MEL",
                        defect_cell_qty = Convert.ToInt32(data.DefectNumber),
                        process_code_desc = model.RepairType == 1 ? "串返修" : "中EL",
                        UniqueId = qc.UniqueId
                    };
                    df.Add(defect);
                }
            }

            // Both inserts run in one transaction, and a failed AddList throws into the catch. An
            // empty return string means both lists were stored and committed.
            _unitOfWork.BeginTran();
            try
            {
                if (!_qcVisitRepository.AddList(qclist))
                {
                    throw new Exception(Lang._("序列号：【{0}】品管记录写入失败", model.SerialNbr));
                }
                // When every entry reused an existing MEL defect, the list is empty and only
                // qc_visit rows are written.
                if (df.Count() > 0 && !_defectRepository.AddList(df))
                {
                    throw new Exception(Lang._("序列号：【{0}】不良记录写入失败", model.SerialNbr));
                }

                _unitOfWork.CommitTran();
                return "";
            }
            catch (Exception ex)
            {
                // RollBackTran runs for any exception raised in the try, including a defects
                // failure after the qc_visit rows were added. The message is logged under
                // InsertBunchDefects and returned to the caller.
                _unitOfWork.RollBackTran();
                Logger.Write("InsertBunchDefects", ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// 获取迭瓦品管记录
        /// </summary>
        /// <param name="vid"></param>
        /// <returns></returns>
        public List<dhqc_visit> GetDhQcVisit(string vid)
        {
            // Returns the latest dhqc_visit for the vid as a list of at most one element, read
            // through the defects repository's Query<T>.
            string sql = $@"select top 1 * from mes_main.dbo.dhqc_visit
            where vid = '{EscapeSql(vid)}' order by create_date desc";
            return _idefectsRepository.Query<dhqc_visit>(sql).ToList();
        }
        /// <summary>
        /// 获取迭瓦不良
        /// </summary>
        /// <param name="vid"></param>
        /// <returns></returns>
        public List<dh_defects> GetDhDefects(string vid)
        {
            // All dh_defects rows whose virtual_id equals vid, unordered.
            string sql = $@"select * from mes_main.dbo.dh_defects 
            where virtual_id = '{EscapeSql(vid)}'";
            return _idefectsRepository.Query<dh_defects>(sql).ToList();
        }
    }
}
