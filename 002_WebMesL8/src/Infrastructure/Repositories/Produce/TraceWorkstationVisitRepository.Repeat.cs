/*
 * Records and queries workstation visits per serial number, and builds the detail rows behind the
 * process, IV, EL and packing reports. Visit rows are inserted one at a time, deleted by serial
 * range during a welding rollback, or listed per serial for quality tracing. The four report
 * methods share one pattern. Each runs a fixed SELECT mapped to MakingProductDetailModel and
 * filtered by an inclusive date range. It then adds one AND clause for each non-empty filter in
 * MakingProductModel, with every value bound as a named parameter.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    /// <inheritdoc cref="ITraceWorkstationVisitRepository" />
    public class TraceWorkstationVisitRepository: Repository<trace_workstation_visit>, ITraceWorkstationVisitRepository
    {
        public TraceWorkstationVisitRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据工序查询记录
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public List<trace_workstation_visit> GetCheckDataByWks(string wksId)
        {
            // Returns every visit recorded at the workstation, with no date bound, order or limit.
            return Db.Queryable<trace_workstation_visit>().Where(it => it.wks_id == wksId).ToList();
        }

        /// <summary>
        /// 根据SQL执行
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public List<object> GetDataBySql(string sqlParam)
        {
            // Runs caller-built text unchanged and returns its rows typed only as object.
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }
        /// <summary>
        /// 保存workstationVisit
        /// </summary>
        /// <param name="trace"></param>
        /// <returns></returns>
        public int SaveTraceWorkstationVisit(trace_workstation_visit trace)
        {
            // Inserts the single row and returns, as an int, the identity value the database
            // generated for it.
            return Db.Insertable<trace_workstation_visit>(trace).ExecuteReturnIdentity();
        }

        /// <summary>
        /// 删除焊接支数信息
        /// </summary>
        /// <param name="firstSerial"></param>
        /// <param name="lastSerial"></param>
        /// <returns></returns>
        public bool DeleteForWeldRollback(string firstSerial, string lastSerial)
        {
            // This is an inclusive string BETWEEN. A range from S0001 to S0005 removes those two
            // serials and every serial that sorts between them in text order, including serials of
            // other lengths that fall inside that order.
            string sqlParam = @"
                DELETE FROM mes_main.dbo.trace_workstation_visit
                WHERE serial_nbr
                BETWEEN @v_serial_begin AND @v_serial_end";
            // True when at least one visit row was removed. An empty range, such as a begin serial
            // that sorts after the end, gives false.
            return Db.Ado.ExecuteCommand(sqlParam, new
            {
                v_serial_begin = firstSerial,
                v_serial_end = lastSerial
            }) > 0;
        }

        /// <summary>
        /// Returns an untyped row with one time_span column. It holds the minutes from the serial's
        /// highest-aiid visit to any workstation of the given process up to the database server's
        /// current time.
        /// </summary>
        public object GetTimeSpan(string lastWksType, string serial) {
            // DATEDIFF with MINUTE counts the minute boundaries crossed. A visit at 10:00:50
            // checked at 10:01:10 gives 1 although only 20 seconds passed, and a visit at 10:00
            // checked at 10:45 gives 45. The process filter sits in the inner join, so visits at
            // workstations of other processes never match.
            string sqlParam = @"
SELECT TOP 1
       DATEDIFF(MINUTE, a.wks_visit_date, GETDATE()) time_span
FROM mes_main.dbo.trace_workstation_visit a
    INNER JOIN mes_main.dbo.config_workstation b
        ON a.wks_id = b.wks_id
           AND b.process_code = @v_last_wks_type
WHERE a.serial_nbr = @v_serial
ORDER BY aiid DESC";
            // Binds the process code and the serial as named parameters and takes the first row of
            // the TOP 1 result.
            return Db.SqlQueryable<object>(sqlParam).AddParameters(new { v_last_wks_type = lastWksType, v_serial = serial }).First();
        }

        /// <summary>
        /// 制程报表区域统计明细
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<MakingProductDetailModel> GetMakingProductReportDetail(MakingProductModel model)
        {
            // Starts from every visit in the inclusive range @beginTime to @endTime. All lookups
            // are left joins, so a visit still appears with '' in the name columns when its
            // workstation, area, process, shift, user or status is missing or inactive. The class
            // comes from the operator's user record, not from the visit time, and the work order
            // is the visit's own schedule_nbr.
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
            // Each filter is added only when its model value is non-empty, so a null or empty
            // field means no restriction. A filter on a left-joined table, such as area code, also
            // drops rows whose join found nothing, because a null column never equals the
            // parameter.
            if (!string.IsNullOrEmpty(model.AreaCode)) {
                sql += " and area.area_code = @area_code ";
            }
            if (!string.IsNullOrEmpty(model.ProcessCode)) {
                sql += " and wks.process_code = @process_code ";
            }
            if (!string.IsNullOrEmpty(model.WorkOrder)) {
                sql += " and visit.schedule_nbr = @schedule_nbr ";
            }
            if (!string.IsNullOrEmpty(model.OrderCode)) {
                sql += " and wo.sale_order = @sale_order ";
            }
            if (!string.IsNullOrEmpty(model.ShiftType)) {
                sql += " and shiftType.shift_type = @shift_type ";
            }
            if (!string.IsNullOrEmpty(model.ClassShift)) {
                sql += " and class.Classes = @Classes ";
            }
            if (!string.IsNullOrEmpty(model.Grade)) {
                sql += " and asData.final_grade = @final_grade ";
            }
            // The anonymous object always carries all nine values, and its names must match the @
            // names in the text. For example, a model with only AreaCode set produces the base
            // query plus the area clause, and the other bound values go unused.
            return Db.SqlQueryable<MakingProductDetailModel>(sql)
                .AddParameters(new
                {
                    beginTime = model.BeginTime,
                    endTime = model.EndTime,
                    area_code = model.AreaCode,
                    process_code = model.ProcessCode,
                    schedule_nbr = model.WorkOrder,
                    sale_order = model.OrderCode,
                    shift_type = model.ShiftType,
                    Classes = model.ClassShift,
                    final_grade = model.Grade
                }).ToList();
        }

        /// <summary>
        /// 获取IV报表记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<MakingProductDetailModel> GetIvReportDetail(MakingProductModel model)
        {
            // Draws rows from the IV table in mes_level2_iface instead of from visits. ShiftName
            // and OtherUser are fixed to ''. The work order comes from the serial's
            // assembly_status row, so a serial without assembly status gets empty work order,
            // product and order columns.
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
            // Offers the same optional filters as the process report except shift type. That
            // filter is never applied here, even when the model sets it.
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
                // Compares against the work order reached through assembly_status, not a work
                // order stored on the IV row.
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
            // Binds eight values. shift_type is absent because no clause in this query uses it.
            return Db.SqlQueryable<MakingProductDetailModel>(sql)
                .AddParameters(new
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
        /// 获取EL数据报表记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<MakingProductDetailModel> GetElReportDetail(MakingProductModel model)
        {
            // Has the same shape as the IV report but reads the EL table in mes_level2_iface.
            // ShiftName and OtherUser are again fixed to '', and the work order is again looked up
            // through assembly_status.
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
            // The filters match the IV report one for one, and model.ShiftType is not used here
            // either.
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
            // The parameter names match the @ names this query can contain. shift_type is not
            // bound.
            return Db.SqlQueryable<MakingProductDetailModel>(sql)
                .AddParameters(new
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
        /// 获取包装报表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<MakingProductDetailModel> GetPackReportDetail(MakingProductModel model)
        {
            // Starts from assembly_status and keeps only serials that have a pack date and a
            // non-empty pallet number. The inclusive range applies to pack_date, which is returned
            // as VisitData. The workstation, area and process are reached through the pallet, so a
            // pallet with no matching workstation leaves those columns ''. Operator, shift and
            // class columns are always '' because no user table is joined.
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
            // Shift and class filters are not applied, since this query joins no shift or class
            // table. The work-order filter uses the work order stored in assembly_status.
            if (!string.IsNullOrEmpty(model.AreaCode)) {
                sql += " and area.area_code = @area_code ";
            }
            if (!string.IsNullOrEmpty(model.ProcessCode)) {
                sql += " and wks.process_code = @process_code ";
            }
            if (!string.IsNullOrEmpty(model.WorkOrder)) {
                sql += " and wo.workorder = @schedule_nbr ";
            }
            if (!string.IsNullOrEmpty(model.OrderCode)) {
                sql += " and wo.sale_order = @sale_order ";
            }
            if (!string.IsNullOrEmpty(model.Grade)) {
                sql += " and asData.final_grade = @final_grade ";
            }
            // Binds seven values, matching the @ names this query can contain.
            return Db.SqlQueryable<MakingProductDetailModel>(sql)
                .AddParameters(new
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
        /// Lists up to 2000 visits for a serial in ascending aiid order. Each row carries its
        /// workstation description and process name.
        /// </summary>
        public List<object> GetTraceListForQuality(string serialNbr) {
            // config_workstation is joined twice on the same key, once for wks_desc and once to
            // reach the process. Both are left joins, so visits at unconfigured workstations still
            // appear with null names. TOP with ascending order keeps the 2000 lowest aiid values
            // when a serial has more visits.
            string sql = @"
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
            // Binds the serial as @serial_nbr and returns the rows typed only as object.
            return Db.SqlQueryable<object>(sql).AddParameters(new { serial_nbr = serialNbr }).ToList();
        }
    }
}
