using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using Apewer;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class TraceWorkstationVisitRepository : Repository<trace_workstation_visit>, ITraceWorkstationVisitRepository
    {
        public TraceWorkstationVisitRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns every visit row for the workstation, in no set order.
        /// </summary>
        public List<trace_workstation_visit> GetCheckDataByWks(string wksId)
        {
            return base.Db.Queryable<trace_workstation_visit>().Where(it => it.wks_id == wksId)
                .ToList();
        }

        /// <summary>
        /// Runs caller-supplied SQL with no parameters and returns untyped rows.
        /// </summary>
        public List<object> GetDataBySql(string sqlParam)
        {
            return base.Db.SqlQueryable<object>(sqlParam).ToList();
        }

        /// <summary>
        /// Returns the new identity value, not an affected-row count.
        /// </summary>
        public int SaveTraceWorkstationVisit(trace_workstation_visit trace)
        {
            return base.Db.Insertable(trace).ExecuteReturnIdentity();
        }

        /// <summary>
        /// Both bounds are included and compared as strings, so the range follows character order,
        /// not numeric order. Returns false when nothing was deleted.
        /// </summary>
        public bool DeleteForWeldRollback(string firstSerial, string lastSerial)
        {
            string sql = @"
                DELETE FROM mes_main.dbo.trace_workstation_visit
                WHERE serial_nbr
                BETWEEN @v_serial_begin AND @v_serial_end";
            return base.Db.Ado.ExecuteCommand(sql, new { v_serial_begin = firstSerial, v_serial_end = lastSerial }) > 0;
        }

        /// <summary>
        /// Gives the minutes since the serial's most recent visit, by highest aiid, to a
        /// workstation of the given process code. For example, a visit at 08:00 queried at 09:30
        /// gives 90.
        /// </summary>
        public object GetTimeSpan(string lastWksType, string serial)
        {
            string sql = @"
SELECT TOP 1
       DATEDIFF(MINUTE, a.wks_visit_date, GETDATE()) time_span
FROM mes_main.dbo.trace_workstation_visit a
    INNER JOIN mes_main.dbo.config_workstation b
        ON a.wks_id = b.wks_id
           AND b.process_code = @v_last_wks_type
WHERE a.serial_nbr = @v_serial
ORDER BY aiid DESC";
            // First() on an empty result either throws or returns null, depending on SqlSugar's
            // behaviour, when the serial never visited that process.
            return Db.SqlQueryable<object>(sql).AddParameters(new { v_last_wks_type = lastWksType, v_serial = serial }).First();
        }

        /// <summary>
        /// Lists visits with both the start and end of the time range included. Each filter is
        /// appended only when its model field is non-empty.
        /// </summary>
        public List<MakingProductDetailModel> GetMakingProductReportDetail(MakingProductModel model)
        {
            // All joins are LEFT, so visits to inactive or unknown workstations still appear with
            // empty names. Filtering on one of these joined columns, such as area or process,
            // drops those rows because NULL matches no value.
            string sql = @"
select ISNULL(visit.wks_id, '') WksId,
	   ISNULL(wks.wks_desc, '') WksName,
	   ISNULL(area.descriptions, '') AreaName,
	   ISNULL(process.descriptions, '') ProcessName,
	   ISNULL(shiftType.descriptions, '') ShiftName,
	   ISNULL(asData.el_grade, '') ElGrade,
	   ISNULL(asData.final_grade, '') FinalGrade,
	   ISNULL(class.Classes, '') ClassName,
	   ISNULL(visit.schedule_nbr, '') WorkOrder,
	   ISNULL(wo.product_code, '') ProductCode,
	   ISNULL(wo.sale_order, '') OrderCode,
	   ISNULL(visit.serial_nbr, '') SerialNbr,
	   ISNULL(visit.operator, '') Operator,
	   ISNULL(userData.nickname, '') OperatorName,
	   ISNULL(ssData.descriptions, '') StatusName,
	   ISNULL(visit.other_user, '') OtherUser,
	   visit.wks_visit_date VisitData
from mes_main.dbo.trace_workstation_visit visit
left join mes_main.dbo.config_workstation wks ON visit.wks_id = wks.wks_id and wks.active_flag = 1
left Join mes_main.dbo.df_areas area on wks.area_code = area.area_code and area.active_flag = 1
left join mes_main.dbo.df_processes process on process.process_code = wks.process_code and process.active_flag = 1
left join mes_main.dbo.df_shift_type shiftType on shiftType.shift_type = visit.shift_type and shiftType.active_flag = 1
left join mes_auth.dbo.df_user userData on visit.operator = userData.username and userData.IsActive = 1
left join mes_main.dbo.ClassesTime class on userData.shift_code = class.Id
left join mes_main.dbo.wo_mfg wo on wo.workorder = visit.schedule_nbr
left join mes_main.dbo.assembly_status asData on visit.serial_nbr = asData.serial_nbr
left join mes_main.dbo.df_serial_status ssData on ssData.serial_status = asData.serial_status

where visit.wks_visit_date >= @beginTime
	  and visit.wks_visit_date <= @endTime ";
            // Every parameter is always bound, even when its clause is absent. Parameters that no
            // clause uses are ignored.
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " and area.area_code = @area_code ";
            }
            if (!string.IsNullOrEmpty(model.ProcessCode))
            {
                sql += " and wks.process_code = @process_code ";
            }
            if (!string.IsNullOrEmpty(model.WorkOrder))
            {
                sql += " and visit.schedule_nbr = @schedule_nbr ";
            }
            if (!string.IsNullOrEmpty(model.OrderCode))
            {
                sql += " and wo.sale_order = @sale_order ";
            }
            if (!string.IsNullOrEmpty(model.ShiftType))
            {
                // Only this visit report filters by shift type. The other reports leave ShiftName
                // empty and do not filter on it.
                sql += " and shiftType.shift_type = @shift_type ";
            }
            if (!string.IsNullOrEmpty(model.ClassShift))
            {
                sql += " and class.Classes = @Classes ";
            }
            if (!string.IsNullOrEmpty(model.Grade))
            {
                sql += " and asData.final_grade = @final_grade ";
            }
            return Db.SqlQueryable<MakingProductDetailModel>(sql).AddParameters(new
            {
                beginTime= model.BeginTime,
                endTime=model.EndTime,
                area_code=model.AreaCode,
                process_code=model.ProcessCode,
                schedule_nbr=model.WorkOrder,
                sale_order=model.OrderCode,
                shift_type=model.ShiftType,
                Classes=model.ClassShift,
                final_grade=model.Grade
            }).ToList();
        }

        /// <summary>
        /// Same report shape as the visit report, built from the IV table. The work order comes
        /// from assembly_status, not from the visit row.
        /// </summary>
        public List<MakingProductDetailModel> GetIvReportDetail(MakingProductModel model)
        {
            string sql = @"
select ISNULL(iv.wks_id, '') WksId,
	   ISNULL(wks.wks_desc, '') WksName,
	   ISNULL(area.descriptions, '') AreaName,
	   ISNULL(process.descriptions, '') ProcessName,
	   '' ShiftName,
	   ISNULL(class.Classes, '') ClassName,
	   ISNULL(asData.el_grade, '') ElGrade,
	   ISNULL(asData.final_grade, '') FinalGrade,
	   ISNULL(wo.workorder, '') WorkOrder,
	   ISNULL(wo.product_code, '') ProductCode,
	   ISNULL(wo.sale_order, '') OrderCode,
	   ISNULL(iv.serial_nbr, '') SerialNbr,
	   ISNULL(iv.operator, '') Operator,
	   ISNULL(userData.nickname, '') OperatorName,
	   ISNULL(ssData.descriptions, '') StatusName,
	   '' OtherUser,
	   iv.wks_visit_date VisitData
from mes_level2_iface.dbo.iv iv 
left join mes_main.dbo.config_workstation wks ON iv.wks_id = wks.wks_id and wks.active_flag = 1
left Join mes_main.dbo.df_areas area on wks.area_code = area.area_code and area.active_flag = 1
left join mes_main.dbo.df_processes process on process.process_code = wks.process_code and process.active_flag = 1
left join mes_auth.dbo.df_user userData on iv.operator = userData.username and userData.IsActive = 1
left join mes_main.dbo.ClassesTime class on userData.shift_code = class.Id
left join mes_main.dbo.assembly_status asData on iv.serial_nbr = asData.serial_nbr
left join mes_main.dbo.wo_mfg wo on wo.workorder = asData.workorder
left join mes_main.dbo.df_serial_status ssData on ssData.serial_status = asData.serial_status

where iv.wks_visit_date >= @beginTime
	  and iv.wks_visit_date <= @endTime";
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " and area.area_code = @area_code ";
            }
            if (!string.IsNullOrEmpty(model.ProcessCode))
            {
                sql += " and wks.process_code = @process_code ";
            }
            // WorkOrder is matched against wo.workorder, which here is reached through
            // assembly_status, so serials without an assembly_status row never match.
            if (!string.IsNullOrEmpty(model.WorkOrder))
            {
                sql += " and wo.workorder = @schedule_nbr ";
            }
            if (!string.IsNullOrEmpty(model.OrderCode))
            {
                sql += " and wo.sale_order = @sale_order ";
            }
            if (!string.IsNullOrEmpty(model.ClassShift))
            {
                sql += " and class.Classes = @Classes ";
            }
            if (!string.IsNullOrEmpty(model.Grade))
            {
                sql += " and asData.final_grade = @final_grade ";
            }
            return Db.SqlQueryable<MakingProductDetailModel>(sql).AddParameters(new
            {
                beginTime = model.BeginTime,
                endTime = model.EndTime,
                area_code = model.AreaCode,
                process_code = model.ProcessCode,
                schedule_nbr = model.WorkOrder,
                sale_order = model.OrderCode,
                Classes = model.ClassShift,
                final_grade = model.Grade
            }).ToList();
        }

        /// <summary>
        /// Same shape as the IV report, built from the EL table. The join chain is the same, so the
        /// same null rules apply.
        /// </summary>
        public List<MakingProductDetailModel> GetElReportDetail(MakingProductModel model)
        {
            string sql = @"
select ISNULL(el.wks_id, '') WksId,
	   ISNULL(wks.wks_desc, '') WksName,
	   ISNULL(area.descriptions, '') AreaName,
	   ISNULL(process.descriptions, '') ProcessName,
	   '' ShiftName,
	   ISNULL(class.Classes, '') ClassName,
	   ISNULL(asData.el_grade, '') ElGrade,
	   ISNULL(asData.final_grade, '') FinalGrade,
	   ISNULL(wo.workorder, '') WorkOrder,
	   ISNULL(wo.product_code, '') ProductCode,
	   ISNULL(wo.sale_order, '') OrderCode,
	   ISNULL(el.serial_nbr, '') SerialNbr,
	   ISNULL(el.operator, '') Operator,
	   ISNULL(userData.nickname, '') OperatorName,
	   ISNULL(ssData.descriptions, '') StatusName,
	   '' OtherUser,
	   el.wks_visit_date VisitData
from mes_level2_iface.dbo.el el 
left join mes_main.dbo.config_workstation wks ON el.wks_id = wks.wks_id and wks.active_flag = 1
left Join mes_main.dbo.df_areas area on wks.area_code = area.area_code and area.active_flag = 1
left join mes_main.dbo.df_processes process on process.process_code = wks.process_code and process.active_flag = 1
left join mes_auth.dbo.df_user userData on el.operator = userData.username and userData.IsActive = 1
left join mes_main.dbo.ClassesTime class on userData.shift_code = class.Id
left join mes_main.dbo.assembly_status asData on el.serial_nbr = asData.serial_nbr
left join mes_main.dbo.wo_mfg wo on wo.workorder = asData.workorder
left join mes_main.dbo.df_serial_status ssData on ssData.serial_status = asData.serial_status

where el.wks_visit_date >= @beginTime
	  and el.wks_visit_date <= @endTime";
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " and area.area_code = @area_code ";
            }
            if (!string.IsNullOrEmpty(model.ProcessCode))
            {
                sql += " and wks.process_code = @process_code ";
            }
            if (!string.IsNullOrEmpty(model.WorkOrder))
            {
                sql += " and wo.workorder = @schedule_nbr ";
            }
            if (!string.IsNullOrEmpty(model.OrderCode))
            {
                sql += " and wo.sale_order = @sale_order ";
            }
            if (!string.IsNullOrEmpty(model.ClassShift))
            {
                sql += " and class.Classes = @Classes ";
            }
            if (!string.IsNullOrEmpty(model.Grade))
            {
                sql += " and asData.final_grade = @final_grade ";
            }
            return Db.SqlQueryable<MakingProductDetailModel>(sql).AddParameters(new
            {
                beginTime = model.BeginTime,
                endTime = model.EndTime,
                area_code = model.AreaCode,
                process_code = model.ProcessCode,
                schedule_nbr = model.WorkOrder,
                sale_order = model.OrderCode,
                Classes = model.ClassShift,
                final_grade = model.Grade
            }).ToList();
        }

        /// <summary>
        /// Rows come from assembly_status by pack date, and only serials with a non-empty pallet
        /// are included. The workstation is that of the pallet, so operator and class fields are
        /// always empty.
        /// </summary>
        public List<MakingProductDetailModel> GetPackReportDetail(MakingProductModel model)
        {
            string sql = @"
select ISNULL(pallet.wks_id, '') WksId,
	   ISNULL(wks.wks_desc, '') WksName,
	   ISNULL(area.descriptions, '') AreaName,
	   ISNULL(process.descriptions, '') ProcessName,
	   '' ShiftName,
	   '' ClassName,
	   ISNULL(asData.el_grade, '') ElGrade,
	   ISNULL(asData.final_grade, '') FinalGrade,
	   ISNULL(wo.workorder, '') WorkOrder,
	   ISNULL(wo.product_code, '') ProductCode,
	   ISNULL(wo.sale_order, '') OrderCode,
	   ISNULL(asData.serial_nbr, '') SerialNbr,
	   '' Operator,
	   '' OperatorName,
	   ISNULL(ssData.descriptions, '') StatusName,
	   '' OtherUser,
	   asData.pack_date VisitData
from mes_main.dbo.assembly_status asData
left join mes_main.dbo.pack_pallets pallet on pallet.pallet_nbr = asData.pallet_nbr
left join mes_main.dbo.config_workstation wks ON pallet.wks_id = wks.wks_id and wks.active_flag = 1
left Join mes_main.dbo.df_areas area on wks.area_code = area.area_code and area.active_flag = 1
left join mes_main.dbo.df_processes process on process.process_code = wks.process_code and process.active_flag = 1
left join mes_main.dbo.wo_mfg wo on wo.workorder = asData.workorder
left join mes_main.dbo.df_serial_status ssData on ssData.serial_status = asData.serial_status

where asData.pack_date IS NOT NULL
	  and ISNULL(asData.pallet_nbr, '') <> '' 
	  and asData.pack_date >= @beginTime
	  and asData.pack_date <= @endTime";
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " and area.area_code = @area_code ";
            }
            if (!string.IsNullOrEmpty(model.ProcessCode))
            {
                sql += " and wks.process_code = @process_code ";
            }
            if (!string.IsNullOrEmpty(model.WorkOrder))
            {
                sql += " and wo.workorder = @schedule_nbr ";
            }
            if (!string.IsNullOrEmpty(model.OrderCode))
            {
                sql += " and wo.sale_order = @sale_order ";
            }
            // There is no shift or class filter here, because those columns are constants in this
            // report.
            if (!string.IsNullOrEmpty(model.Grade))
            {
                sql += " and asData.final_grade = @final_grade ";
            }
            return Db.SqlQueryable<MakingProductDetailModel>(sql).AddParameters(new
            {
                beginTime = model.BeginTime,
                endTime = model.EndTime,
                area_code = model.AreaCode,
                process_code = model.ProcessCode,
                schedule_nbr = model.WorkOrder,
                sale_order = model.OrderCode,
                final_grade = model.Grade
            }).ToList();
        }

        /// <summary>
        /// Returns up to 2000 visits for the serial in aiid order. config_workstation is joined
        /// twice on the same key, once for wks_desc and once for the process name.
        /// </summary>
        public List<object> GetTraceListForQuality(string serialNbr)
        {
            string sql=@"
SELECT top(2000)a.aiid,a.serial_nbr,a.wks_id,g.descriptions wks_type,b.wks_desc,a.wks_visit_date,a.operator
 FROM mes_main.dbo.trace_workstation_visit a
 left join mes_main.dbo.config_workstation b
 on a.wks_id=b.wks_id
left join mes_main.dbo.config_workstation f
	on a.wks_id =f.wks_id
left join mes_main.dbo.df_processes g
	on f.process_code=g.process_code
 where serial_nbr=@serial_nbr
 order by aiid";
            return Db.SqlQueryable<object>(sql).AddParameters(new { serial_nbr=serialNbr}).ToList();
        }
    }
}
