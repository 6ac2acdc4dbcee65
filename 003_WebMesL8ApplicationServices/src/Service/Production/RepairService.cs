/*
 * Serves repair-station queries and writes for module serial numbers, material lots and virtual
 * ids. Most methods inline quote-doubled values into T-SQL and return raw dynamic rows, typed rows
 * or one converted row. ChangeRepair and ChangeDefects close a serial's MENDING defects inside one
 * _unitOfWork.InTran callback and insert the caller's qc_visit list. ChangeRepair also logs cell
 * swaps to cellchangelog and deducts the swapped cell count from the new lot. GetLotInfo(lotNbr,
 * nbr, serial_nbr) checks a candidate lot against GetBomList, but ChangeRepair does not call it.
 * RepairInfoInput writes qc_visit and defects rows between BeginTran and CommitTran, and methods
 * returning a string give an empty string on success.
 */
using Newtonsoft.Json;
using NPOI.Util;
using System;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpZipLib.Tar;
using Apewer.Internals;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using Apewer;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using NPOI.SS.Formula.Functions;
using Org.BouncyCastle.Utilities;


namespace WebMes_L8.Application.Services.Service.Production
{
    public class RepairService : IRepairService
    {
       private readonly Microsoft.Extensions.Logging.ILogger<RepairService> _logger;
       private readonly IUnitOfWork _unitOfWork;
       private readonly IConfigDefectGroupRepository _configDefectGroupRepository;
       private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
       private readonly IPackMaterialLotRepository _packMaterialLotRepository;
       private readonly IDefectsLotRepository _defectsLotRepository;
       private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
       private readonly IQcVisitRepository _qcVisitRepository;
       /// <summary>
       /// This field and _defectRepository have the same interface type and come from two
       /// constructor parameters. Reads, the raw status updates and the cellchangelog insert use
       /// this one; RepairInfoInput's MEL lookup and defects insert use _defectRepository.
       /// </summary>
       private readonly IDefectRepository _idefectsRepository;
       private readonly IAssemblyStatusRepository _assemblyStatusRepository;
       private readonly IConfigWorkStationRepository _configWorkStationRepository;
       private readonly IDefectRepository _defectRepository;
       private readonly IELRepository _eLRepository;
       /// <summary>
       /// Every dependency is stored as passed, with no null checks.
       /// </summary>
       public RepairService(Microsoft.Extensions.Logging.ILogger<RepairService> logger, IUnitOfWork unitOfWork, IConfigDefectGroupRepository configDefectGroupRepository, IConfigDefectTypeRepository configDefectTypeRepository, IPackMaterialLotRepository packMaterialLotRepository, IDefectsLotRepository defectsLotRepository, ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IQcVisitRepository qcVisitRepository, IDefectRepository idefectsRepository, IAssemblyStatusRepository assemblyStatusRepository, IConfigWorkStationRepository configWorkStationRepository, IDefectRepository defectRepository, IELRepository eLRepository)
        {
            this._logger = logger;
            this._unitOfWork = unitOfWork;
            this._configDefectGroupRepository = configDefectGroupRepository;
            this._configDefectTypeRepository = configDefectTypeRepository;
            this._packMaterialLotRepository = packMaterialLotRepository;
            this._defectsLotRepository = defectsLotRepository;
            this._traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            this._qcVisitRepository = qcVisitRepository;
            _idefectsRepository = idefectsRepository;
            this._assemblyStatusRepository = assemblyStatusRepository;
            this._configWorkStationRepository = configWorkStationRepository;
            this._defectRepository = defectRepository;
            this._eLRepository = eLRepository;
        }
        public List<config_defect_group> GetDefectGroupList(string des)
        {
         

            // Only groups with active_flag 1 whose description equals des exactly are returned.
            return _configDefectGroupRepository.QueryList(s=>s.active_flag == 1 && s.defect_group_desc == des);
        }

        public List<object> GetDefectTypeList(string groupId)
        {
            string strSql = @"SELECT a.defect_type_id,a.defect_type_name,a.defect_type_desc,a.defect_group_id,b.defect_group_name,a.active_flag 
                            FROM config_defect_type a
                            inner join config_defect_group b on a.defect_group_id = b.defect_group_id";

            // Without a groupId, every type linked to an existing group is returned, inactive ones
            // included. The inner join drops types whose group is missing.
            if (!string.IsNullOrEmpty(groupId))
            {
                strSql = strSql + @" where b.defect_group_id ='" + EscapeSql(groupId) + "' ";
            }
             
            return _configDefectTypeRepository.GetBySQL(strSql);
        }

        public LotNbrModel GetLotNbr(string lotNbr)
        {
          
            // The input may be a lot number or an original batch number. Rows reached only through
            // the batch show lot_nbr as '*', so DISTINCT folds them together. The WHERE test on
            // c.part_type makes the master_part left join act as an inner join. cellsupplier and
            // cellpower are cut from descriptions between the dbo.fn_find positions 1–2 and 5–6,
            // and only when fn_find('_', descriptions, 6) is above 0; otherwise both are empty.
            string strSql = @"select distinct a.[Orig_Batch_Nbr] ,case when a.[lot_nbr]='" + EscapeSql(lotNbr) + @"' then a.[lot_nbr] else '*' end  [lot_nbr]
                                 ,case when dbo.fn_find('_',c.descriptions,6)>0 then 
                                 substring(c.descriptions,dbo.fn_find('_',c.descriptions,1)+1,dbo.fn_find('_',c.descriptions,2)-dbo.fn_find('_',c.descriptions,1)-1) 
                                 else '' end  cellsupplier
                                 ,case when dbo.fn_find('_',c.descriptions,6)>0 then 
                                 substring(c.descriptions,dbo.fn_find('_',c.descriptions,5)+1,dbo.fn_find('_',c.descriptions,6)-dbo.fn_find('_',c.descriptions,5)-1) 
                                 else '' end  cellpower
                        from pack_material_lot a
                        left join mes_level4_iface.dbo.master_part c on c.bom_part_nbr=a.part_nbr
                        where  (a.lot_nbr='" + EscapeSql(lotNbr) + @"' or a.[Orig_Batch_Nbr]='"+ EscapeSql(lotNbr) + @"') and c.part_type='CELL'";
            var data = _packMaterialLotRepository.GetBySQL(strSql);

            // The method returns a single LotNbrModel even when DISTINCT leaves several rows.
            return new BaseService<LotNbrModel>().ConvertDynamicGetFirst(data);
        }

       

        public List<object> GetLotInfo(string OrigignalBatch)
        {
            // Sums defect_cell_qty per supplier, power and defect type for one original batch. The
            // material and part joins add no selected column.
            string strSql = @"select  a.[Original_Batch_Nbr]
                                   ,isnull(a.cell_supplier,'') cell_supplier
                                   ,isnull(a.cell_power,'') cell_power
                                   ,isnull(d.defect_type_name,'') defect_type_name 
                                   ,sum(a.[defect_cell_qty]) defect_cell_qty
                       from [defects_lot] a
                       left join mes_main.dbo.pack_material_lot b on a.lot_nbr=b.lot_nbr
                       left join mes_level4_iface.dbo.master_part c on c.bom_part_nbr=b.part_nbr
                       left join config_defect_type d on a.defect_type_id=d.defect_type_id
                       where  a.Original_Batch_Nbr='" + EscapeSql(OrigignalBatch) + @"'
                       group by   a.[Original_Batch_Nbr] ,a.cell_supplier ,a.cell_power ,defect_type_name";
            return _defectsLotRepository.GetBySQL(strSql);
        }

        public List<object> GetPassInfo(string serialNbr)
        {


            // All visits of the serial, newest date first. The left joins keep visits whose
            // workstation, process or area is missing, with those columns null.
            string strSql = @"select top 9999999 w.wks_id,w.wks_desc,p.process_code,
                                  p.descriptions process_code_desc,
                                  d.area_code,d.descriptions area_code_desc,
                                  w.line_id,w.active_flag,w.work_cell_id,x.aiid,x.serial_nbr, p.descriptions wks_type ,x.wks_visit_date,x.operator,x.visit_type
from (
    select *
    from trace_workstation_visit
    where serial_nbr='" + EscapeSql(serialNbr) + @"' 
) x
left join config_workstation w on x.wks_id = w.wks_id
left join df_processes p on p.process_code = w.process_code
left join df_areas d on w.area_code = d.area_code
order by x.wks_visit_date desc";
            return _traceWorkstationVisitRepository.GetBySQL(strSql);
        }


        public string GetTypeInfo(string serialNbr)
        {


            // The inner join to df_areas drops visits whose workstation has no area. The inner TOP
            // 999 exists because SQL Server allows ORDER BY in a derived table only with TOP, and
            // the outer TOP(1) picks one visit_type from that set.
            string strSql = @"select top(1) y.visit_type from
(select top 999 x.wks_visit_date,x.visit_type
from (
    select *
    from trace_workstation_visit
    where serial_nbr='" + EscapeSql(serialNbr) + @"' 
) x
left join config_workstation w on x.wks_id = w.wks_id
left join df_processes p on p.process_code = w.process_code
inner join df_areas d on w.area_code = d.area_code
order by x.wks_visit_date desc) y ";
            using(var reader = _traceWorkstationVisitRepository.Query(strSql))
            {
                // The using block disposes the query object as soon as the value is returned.
                return reader.Text(0, 0);
            }
            

            

        }

        //查询中转信息
        public object BadWorkstation(string serialNbr)
        {
            // Picks the visit with the highest aiid rather than the latest date. The inner joins
            // skip visits whose workstation or process is not configured, and the result is null
            // when none remains.
            string strSql = @" SELECT top 1 a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,b.wks_desc,a.wks_visit_date,a.operator
                           FROM mes_main.dbo.trace_workstation_visit a
                           inner join mes_main.dbo.config_workstation b on a.wks_id=b.wks_id 
                           inner join mes_main.dbo.df_processes g on b.process_code=g.process_code
                            where serial_nbr='" + EscapeSql(serialNbr) + "' order by aiid desc";
            return _traceWorkstationVisitRepository.GetBySQL(strSql).FirstOrDefault();

        }

        public List<object> GetComponentLot(string serialNbr)
        {
            // Up to 1000 traced component lots in visit order, excluding part types HuLian, HuiLiu
            // and Solder. isnull turns missing details into empty strings.
            string strSql = @"SELECT top 1000 a.serial_nbr,a.wks_id,g.descriptions wks_type,a.wks_visit_date,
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
                           where serial_nbr='" + EscapeSql(serialNbr) + @"' and a.part_type not in ('HuLian','HuiLiu','Solder') order by a.wks_visit_date";
            return _traceWorkstationVisitRepository.GetBySQL(strSql);
        }

        public List<object> GetQCvisit(string serialNbr)
        {
            // qc_visit rows of the serial with operator nickname and visit type description, in no
            // fixed order.
            string strSql = @"select a.serial_nbr,a.schedule_nbr,a.serial_status,a.create_date,a.visit_type,a.operator,b.nickname,c.visit_type_desc,a.wks_id,a.exterior_grade
                            from qc_visit a
                            left join mes_auth.dbo.df_user b on a.operator = b.username
                            left join df_wks_visit_type c on a.visit_type=c.visit_type	
                            where a.serial_nbr = '" + EscapeSql(serialNbr) + @"'";
            return _qcVisitRepository.GetBySQL(strSql);
        }

        public List<object> GetBEDefects(string serialNbr)
        {
            // Up to 10000 defects, newest first. A defect type with no config row reports
            // need_ChangeCell_flag 1. wks_desc uses process_code_desc unless it is empty or NULL,
            // in which case it uses the workstation description.
            string strSql = @"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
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
                           where a.serial_nbr='" + EscapeSql(serialNbr) + @"' order by a.create_date desc";
            return _idefectsRepository.GetBySQL(strSql);
        }

        public List<RepairDefectInfos> GetRepairDefects(string serialNum)
        {
            // The GetBEDefects query restricted to process codes MENDING and MEL, mapped to
            // RepairDefectInfos.
            string strSql = @"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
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
                           where a.serial_nbr='" + EscapeSql(serialNum) + "' and a.process_code in ('MENDING','MEL') order by a.create_date desc";
            return _idefectsRepository.Query<RepairDefectInfos>(strSql).ToList();
        }

        public List<RepairDefectInfos> GetCYHJDefects(string serialNum)
        {
            // The same query restricted to process_code N40.
            string strSql = @"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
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
                           where a.serial_nbr='" + EscapeSql(serialNum) + "' and a.process_code = 'N40' order by a.create_date desc";
            return _idefectsRepository.Query<RepairDefectInfos>(strSql).ToList();
        }

        public List<RepairDefectInfos> getZWGBadInfo(string serialNum)
        {
            // The same query restricted to process_code CYHLCHECKZUPLOAD.
            string strSql = @"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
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
                           where a.serial_nbr='" + EscapeSql(serialNum) + "' and a.process_code = 'CYHLCHECKZUPLOAD' order by a.create_date desc";
            return _idefectsRepository.Query<RepairDefectInfos>(strSql).ToList();
        }

        public List<RepairDefectInfos> getFWGBadInfo(string serialNum)
        {
            // The same query restricted to process_code CYHLCHECKFUPLOAD.
            string strSql = @"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,a.color,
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
                           where a.serial_nbr='" + EscapeSql(serialNum) + "' and a.process_code = 'CYHLCHECKFUPLOAD' order by a.create_date desc";
            return _idefectsRepository.Query<RepairDefectInfos>(strSql).ToList();
        }

        public List<ELBadInfo> GetBEDefectsEL(string serialNbr)
        {
            // Only the type description and position of MENDING defects are read, unordered.
            string strSql = @"SELECT top 10000 
                                  b.defect_type_desc as defect_type_name,
                                  a.defect_position
                           FROM defects a
                           left join config_defect_type b  on a.defect_type_id=b.defect_type_id
                           where a.serial_nbr='" + EscapeSql(serialNbr) + @"' and a.process_code = 'MENDING'";
            return _idefectsRepository.Query<ELBadInfo>(strSql).ToList();
        }

        public List<object> GetBEDefectsLX(string serialNbr)
        {
            // The MENDING test is part of the group join, not the WHERE. All defects of the serial
            // come back, and group columns are null for other process codes; color is not
            // selected.
            string strSql = @"SELECT top 10000 a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,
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
                           where a.serial_nbr='" + EscapeSql(serialNbr) + @"' order by a.create_date desc";
            return _idefectsRepository.GetBySQL(strSql);
        }

        public List<SerialLotInfo> GetBomList(string serialNbr)
        {
            // Distinct CELL lots of the serial with supplier and cell_uop power. The df_part_attr
            // join is not tied to the lot, so it repeats rows that DISTINCT then removes.
            string strSql = @" select distinct lot.lot_nbr , lot.supplier_code cell_supplier,att.attr_value cell_power from mes_main.dbo.trace_componnet_lot lot
						 left join mes_main.dbo.config_mat_cell_attr att on lot.lot_nbr=att.lot_nbr and  att.attr_code= 'cell_uop'
						 left join mes_level4_iface.dbo.df_part_attr partatt on partatt.part_type='CELL' and partatt.active_flag=1 and partatt.attr_name='单片功率'
						 where lot.part_type='CELL' and  lot.[serial_nbr]='" + EscapeSql(serialNbr) + @"'";
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
            // These rows are what GetLotInfo compares supplier and power against.
            return new BaseService<SerialLotInfo>().ConvertDynamicToDto(data);
        }

        public object GetCellStation(string serialNbr)
        {
            // When config_Cell_qty has no row for the product's cell count, CellColumn becomes
            // cell_qty/6 and CellRow '6'. For example, 120 cells give 20 columns and 6 rows. TOP 1
            // has no ORDER BY, so with several CELL lots any one supplies the supplier and
            // attribute values.
            string strSql = @"select top 1 f.cell_qty ,isnull(e.[CellColumn],f.cell_qty/6) CellColumn ,isnull(e.[CellRow],'6') CellRow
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
                   where a.serial_nbr='" + EscapeSql(serialNbr) + @"'";
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
            // A null list gives null, and an empty list gives null through FirstOrDefault.
            if (data == null) return null;
            return data.FirstOrDefault();

           
        }

        public string GetELPicUrl(string serialNbr, string imagetype)
        {
            // Reads up to five paths, newest first, and returns the first one, or null when there
            // is none.
            var strSql = "SELECT TOP 5 el_path FROM mes_level2_iface.[dbo].[el] WHERE serial_nbr = '" + EscapeSql(serialNbr) + "' AND process_code = '" + EscapeSql(imagetype) + "' ORDER BY wks_visit_date DESC";
            return _eLRepository.GetDataBySQL(strSql).FirstOrDefault()?.el_path;
        }

        /// <summary>
        /// Validates a replacement lot for a serial and returns an empty string when it exists,
        /// covers nbr cells, and matches a supplier and a power in the serial's BOM. Otherwise it
        /// returns the first failing message. Example: remaining 30 with nbr 30 passes the quantity
        /// check, while 29 fails it.
        /// </summary>
        public string GetLotInfo(string lotNbr, int nbr,string serial_nbr)
        {
            string strSql = @"SELECT a.[lot_nbr] ,a.[lot_qty_remaining] ,b.[descriptions],att.attr_value cell_power,a.supplier_code cell_supplier FROM [mes_main].[dbo].[pack_material_lot] a
                           left join [mes_level4_iface].[dbo].[master_part] b on a.[part_nbr]=b.[bom_part_nbr] 
						   left join mes_main.dbo.config_mat_cell_attr att on a.lot_nbr=att.lot_nbr and  att.attr_code= 'cell_uop'
                           where a.[lot_nbr]='" + EscapeSql(lotNbr) + "'";
            var data = _packMaterialLotRepository.GetBySQL(strSql);

            var info = new BaseService<SerialLotInfo>().ConvertDynamicGetFirst(data);//电芯信息获取

            //验证如果没有拿到则提示
            if (info == null || info.lot_nbr == null)
                return Lang.Get(131678, "输入的批号不存在，请确认！");

            //验证入参数量与批次剩余数量大小，如果批次小于出现提示
            if (info.lot_qty_remaining < nbr)
                return Lang.Get(131679, "此批次剩余数量为【{0}】需换片数量为【{1}】,批次剩余数量不足！", info.lot_qty_remaining.ToString(), nbr.ToString());

            // An empty BOM list leaves both flags false, so the supplier message is returned.
            List<SerialLotInfo> bom = GetBomList(serial_nbr);

            bool supplierMatches = false;
            bool ispower = false;

            // Supplier and power may match on different BOM lots; each flag only needs one match.
            foreach (SerialLotInfo b in bom)
            {
                if (info.cell_supplier == b.cell_supplier)
                    supplierMatches = true;

                if (info.cell_power == b.cell_power)
                    ispower = true;
            }

            // The supplier check runs before the power check, so when both fail only the supplier
            // message is returned.
            if (!supplierMatches)
                return Lang.Get(131680, "此批次电池厂家为【{0}】与BOM中电池厂家不匹配！", info.cell_supplier);

            if (!ispower)
                return Lang.Get(131681, "此批次电池功率为【{0}】与BOM中功率不匹配！", info.cell_power);



            return "";
        }

        /// <summary>
        /// Completes a cell-change repair within one InTran callback. It logs the qualifying
        /// MENDING defects to cellchangelog with VCelllot as the new lot and deducts their total
        /// cell count from VCelllot. It then marks all MENDING defects of the serial MENDED and
        /// inserts qclist. It returns an empty string or the message of the first failing step.
        /// </summary>
        public string ChangeRepair(string VCelllot, string VOperator, string SerialNbr, List<qc_visit> qclist)
        {
            // Qualifying defects are MENDING, have defect_cell_qty above 0, and have a defect type
            // whose need_ChangeCell_flag is '0'. A defect type with no config row fails that test
            // and is skipped. org_celllot comes from the serial's CELL trace, so a serial with
            // several CELL lots yields one log row per defect per lot.
            string sql = @"insert into mes_main.dbo.cellchangelog(Defects_aiid,serial_nbr,wks_id,defect_type_id,remark,defect_cell_qty,org_celllot,new_celllot,change_cell_qty,create_date,operator,serial_status)
                                 SELECT   a.[aiid] defects_aiid,a.[serial_nbr],a.[wks_id],a.[defect_type_id],[remark] ,a.[defect_cell_qty],lot.[lot_nbr] [org_celllot]
                                        ,'" + EscapeSql(VCelllot) + @"' [new_celllot],[defect_cell_qty] [change_cell_qty],getdate() [create_date],'" + EscapeSql(VOperator) + @"' [operator] ,'MEND' [serial_status]
                                 FROM [mes_main].[dbo].[defects] a
                                 left join  [mes_main].[dbo].[trace_componnet_lot] lot on  lot.serial_nbr=a.serial_nbr and lot.[part_type]='CELL'
                                 left join mes_main.dbo.config_defect_type c on a.defect_type_id = c.defect_type_id
                                   where a.serial_nbr='" + EscapeSql(SerialNbr) + @"' and a.process_code='MENDING'  and a.[defect_cell_qty]>0 and c.need_ChangeCell_flag = '0'";

            // Sums the same defect set without the lot join, so each defect counts once. Example:
            // two qualifying defects of 2 and 3 cells give i_cell_qty 5, which is later subtracted
            // from VCelllot.
            string strSqlCountNbr = @"SELECT  sum(defect_cell_qty) i_cell_qty  FROM [mes_main].[dbo].[defects] a
                                  left join mes_main.dbo.config_defect_type c on a.defect_type_id = c.defect_type_id
                                where a.serial_nbr='" + EscapeSql(SerialNbr) + @"'  and a.process_code='MENDING' and a.[defect_cell_qty]>0  and c.need_ChangeCell_flag = '0'";

            var data = _idefectsRepository.GetBySQL(strSqlCountNbr);

            // The total is read before the callback starts. When no defect qualifies, SUM yields
            // NULL, but the insert below already affects 0 rows and stops the callback first.
            var count = new BaseService<GetSumCount>().ConvertDynamicGetFirst(data);

            string msg = string.Empty;

            // Returning false after setting msg ends the callback early, so the later steps do not
            // run.
            _unitOfWork.InTran(() =>
            {

                //新增电芯更换记录
                if (_idefectsRepository.ExecuteSql(sql) < 1)
                {
                    msg = Lang.Get(20905, "替换记录添加失败！请检查不良是否需要换片");
                    return false;
                }

                //扣减片数
                if (count != null && count.i_cell_qty is int && count.i_cell_qty > 0)
                {
                    string strsql1 = @" update [pack_material_lot] set [lot_qty_remaining]=[lot_qty_remaining]-" + count.i_cell_qty+ @" where [lot_nbr]='" + EscapeSql(VCelllot) + "'";

                    // A VCelllot with no pack_material_lot row updates nothing and ends the
                    // callback with the deduction message.
                    if (_packMaterialLotRepository.ExecuteSql(strsql1) < 1)
                    {
                        msg = Lang.Get(20906, "物料扣减失败");
                        return false;
                    }
                }

                //不良表扣留状态变更
                string strsql = @" update [defects] set process_code='MENDED' where serial_nbr='" + EscapeSql(SerialNbr) + @"' and process_code='MENDING'";

                // Every MENDING defect of the serial becomes MENDED, including ones that needed no
                // cell change. getMendingDefectsUniq and GetRepairDefects then no longer list
                // them.
                if (_idefectsRepository.ExecuteSql(strsql) < 1)
                {
                    msg = Lang.Get(130737, "未找到不良表扣留信息");
                    return false;
                }


                // qclist comes from the caller and is inserted as it is; a result below 1 sets the
                // last failure message.
                if (_qcVisitRepository.InsertQCVisistFX(qclist) < 1)
                {
                    msg = Lang.Get(20907, "新增已返记录失败");
                    return false;
                }

                return true;
            });



            // msg is set only in the callback's failure branches, so an empty string means none of
            // them ran.
            return msg;


        }

        public List<object> getMendingDefectsUniq(string SerialNbr)
        {
            // Lists defects still in MENDING; after ChangeRepair or ChangeDefects they read MENDED
            // and no longer appear here.
            string strSql = @" select * from mes_main.dbo.defects where serial_nbr='" + EscapeSql(SerialNbr) + @"' and process_code='MENDING'";

            return _idefectsRepository.GetBySQL(strSql);

        }

        /// <summary>
        /// Runs only the closing steps of ChangeRepair, with no cellchangelog row and no lot
        /// deduction. A serial with no MENDING defect stops at the update, and qclist is then not
        /// written.
        /// </summary>
        public string ChangeDefects(string SerialNbr, List<qc_visit> qclist)
        {
            

            string msg = string.Empty;

            _unitOfWork.InTran(() =>
            {
                //不良表扣留状态变更
                string strsql = @" update [defects] set process_code='MENDED' where serial_nbr='" + EscapeSql(SerialNbr) + @"' and process_code='MENDING'";

                // Marks every MENDING defect of the serial MENDED. Zero affected rows ends the
                // callback with the hold-record message.
                if (_idefectsRepository.ExecuteSql(strsql) < 1)
                {
                    msg = Lang.Get(130737, "未找到不良表扣留信息");
                    return false;
                }


                if (_qcVisitRepository.InsertQCVisistFX(qclist) < 1)
                {
                    msg = Lang.Get(20907, "新增已返记录失败");
                    return false;
                }

                return true;
            });



            return msg;
        }

        public string RepairInfoInput(RepairInfoRequset model)
        {
            // The serial must exist in assembly_status; its workorder and serial_status are copied
            // to each qc_visit.
            var module = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNbr);
            if (module == null)
            {
                return Lang.Get(131682, "序列号：【{0}】不存在，请检查是否生码", model.SerialNbr);
            }

            // An unknown workstation returns a message before anything is built.
            var workstation = _configWorkStationRepository.QuerySingle(x => x.wks_id == model.WksId);
            if (workstation == null)
            {
                return Lang.Get(131683, "机台号：【{0}】不存在，请检查机台是否异常", Convert.ToString(model.WksId));
            }

            List<defects> defResult = new List<defects>();

            // 叠修时，查询已有的叠修不良
            if (model.RepairType == 2)
            {
                defResult = _defectRepository.QueryList(a => a.serial_nbr == model.SerialNbr && a.process_code == "MEL");
            }

            List<qc_visit> qcList = new List<qc_visit>();
            List<defects> defList = new List<defects>();
            DateTime dataTime = DateTime.Now;


            // One qc_visit is built per DefectData entry, all with the same timestamp. A defects
            // row is added only for RepairType 1 or when no MEL defect of that type has a UniqueId
            // to reuse. A null DefectData or a DefectNumber that cannot be converted throws here,
            // before the transaction.
            foreach (var data in model.DefectData)
            {
                string uniqueId = string.Empty;

                if (model.RepairType == 2)
                {
                    // When several MEL defects share the type, FirstOrDefault takes one of them.
                    // An empty UniqueId on the found defect is handled as if no defect were found.
                    var defItem = defResult.Where(a => a.defect_type_id == data.DefectTypeId).FirstOrDefault();
                    if (defItem == null)
                        uniqueId = "";
                    else
                        uniqueId = defItem.UniqueId;
                }

                // Any RepairType other than 1 gets visit_type M and, below, MEL values, although
                // only type 2 looked up existing MEL defects.
                var qCMode = new qc_visit()
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = module.workorder,//工单信息
                    serial_status = module.serial_status,//序列码状态
                    create_date = dataTime,
                    visit_type = model.RepairType == 1 ? "MS" : "M",//01串叠修 02叠修
                    wks_id = model.WksId,//返修机台
                    Operator = model.UserName,//返修站点
                    MendingOperator = model.Repairor, //返修人
                    changeNumber = Convert.ToInt32(data.DefectNumber),
                    UniqueId = uniqueId.IsEmpty() ? Guid.NewGuid().ToString() : uniqueId,
                };

                qcList.Add(qCMode);
                // Example: type 2 with an MEL defect of type 7 holding UniqueId U yields a
                // qc_visit carrying U and no new defect. Type 8 without one yields a fresh GUID
                // shared by both new rows.
                if (model.RepairType == 1 || uniqueId.IsEmpty())
                {
                    // process_code is the enum member name as text, R13 or MEL, and UniqueId ties
                    // the defect to its qc_visit.
                    var defItem = new defects()
                    {
                        serial_nbr = model.SerialNbr,
                        create_date = dataTime,
                        defect_type_id = Convert.ToInt32(data.DefectTypeId),
                        wks_id = model.WksId,
                        remark = model.RepairType == 1 ? "串返" : "叠返",
                        Operator = model.UserName,
                        process_code = model.RepairType == 1 ? ProcessCodeEnum.R13.ToString() : ProcessCodeEnum.MEL.ToString(),
                        defect_cell_qty = Convert.ToInt32(data.DefectNumber),
                        process_code_desc = model.RepairType == 1 ? "串返修" : "中EL",
                        UniqueId = qCMode.UniqueId,
                    };

                    defList.Add(defItem);
                }

            }

            // Both inserts share one transaction, and any failure throws into the catch.
            _unitOfWork.BeginTran();

            try
            {

                if (!_qcVisitRepository.AddList(qcList))
                {
                    throw new Exception(Lang.Get(130051, "序列号：【{0}】品管记录写入失败", model.SerialNbr));
                }

                // When every entry reused an MEL defect, the list is empty and only qc_visit rows
                // are written.
                if (defList.Count() > 0)
                {
                    if (!_defectRepository.AddList(defList))
                    {
                        throw new Exception(Lang.Get(130063, "序列号：【{0}】不良记录写入失败", model.SerialNbr));
                    }
                }

                _unitOfWork.CommitTran();
                return "";

            }
            catch (Exception ex)
            {
                // RollBackTran runs for any exception in the try, including a defects failure
                // after the qc_visit insert. The message is logged under InsertBunchDefects and
                // returned.
                _unitOfWork.RollBackTran();
                Logger.Write("InsertBunchDefects", ex.Message);
                return ex.Message;
            }
        }

        public List<dhqc_visit> GetDhQcVisit(string vid)
        {
            // Latest dhqc_visit for the virtual id as a list of at most one element.
            string strSql = @"select top 1 * from mes_main.dbo.dhqc_visit
            where vid = '" + EscapeSql(vid) + "' order by create_date desc";

            return _idefectsRepository.Query<dhqc_visit>(strSql).ToList();
        }

        public List<dh_defects> GetDhDefects(string vid)
        {
            // All dh_defects rows for the virtual id, unordered.
            string strSql = @"select * from mes_main.dbo.dh_defects 
            where virtual_id = '" + EscapeSql(vid) + "'";

            return _idefectsRepository.Query<dh_defects>(strSql).ToList();
        }

        public List<dhqc_visit> GetDhQcVisitInfo(string serial_nbr)
        {
            // Same as GetDhQcVisit but keyed by serial_nbr: at most one row, newest create_date.
            string strSql = @"select top 1 * from mes_main.dbo.dhqc_visit
            where serial_nbr = '" + EscapeSql(serial_nbr) + "' order by create_date desc";

            return _idefectsRepository.Query<dhqc_visit>(strSql).ToList();
        }

        public List<dh_defects> GetDhDefectsInfo(string serial_nbr)
        {
            // All dh_defects rows for the serial, unordered.
            string strSql = @"select * from mes_main.dbo.dh_defects 
            where serial_nbr = '" + EscapeSql(serial_nbr) + "'";

            return _idefectsRepository.Query<dh_defects>(strSql).ToList();
        }
        /// <summary>
        /// 查询叠焊机机台
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public string GetWeldMachine(string serialNbr)
        {
            // Takes the workstation description of the serial's highest-aiid visit among visits
            // whose workstation has process_code M10. The WHERE test on b makes the left join act
            // as an inner join.
            string strSql = @"SELECT TOP 1 b.wks_desc
                            FROM mes_main.dbo.trace_workstation_visit a
                            LEFT JOIN mes_main.dbo.config_workstation b ON a.wks_id = b.wks_id
                            WHERE a.serial_nbr = '" + EscapeSql(serialNbr) + @"' AND b.process_code = 'M10'
                            ORDER BY a.aiid DESC";
            List<dynamic> data = _assemblyStatusRepository.GetAssemblyStatusBySql(strSql);
           // A null list, no row or a null wks_desc each end as an empty string. wks_desc is read
           // by member name from the dynamic row.
           return data?.FirstOrDefault()?.wks_desc ?? "";
        }

        /// <summary>
        /// Doubles single quotes for inlining in T-SQL literals, for example ab'c becomes ab''c;
        /// null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
