using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using Microsoft.AspNetCore.Http;
using FluentValidation.Internal;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// Time limits between process steps set per work order, overriding nothing by themselves; rows
    /// are keyed by workorder and wks_type.
    /// </summary>
    public class CfgTimeCnstrntByWoRepository : Repository<cfg_time_cnstrnt_by_wo>,ICfgTimeCnstrntByWoRepository
    {
        public CfgTimeCnstrntByWoRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// Area comes from the work order in wo_mfg, not from this table, so limits for orders
        /// missing in wo_mfg never appear.
        /// </summary>
        public List<object> GetWoControllerList(SearchQTimeModel model)
        {
            string sql = @"
select a.workorder,
       wks_type,
       constraint_type,
       constraint_time,
       time_last,
       uom,
       comments,
       a.active_flag,
       c.descriptions
from mes_main.dbo.cfg_time_cnstrnt_by_wo a
inner join mes_main.dbo.df_processes c
	on a.wks_type = c.process_code
inner join mes_main.dbo.wo_mfg b
	on a.workorder=b.workorder";
            // Filters are appended to the last join's ON clause; with inner joins this still
            // restricts the result like a WHERE.
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " and b.area_code=@areaCode";

            }
            if (!string.IsNullOrEmpty(model.WksCode))
            {
                sql += " and a.wks_type = @wksType";
            }
            return Db.SqlQueryable<object>(sql).AddParameters(new {areaCode = model.AreaCode,WksType= model.WksCode }).ToList();
        }

        /// <summary>
        /// Like the list above but can also narrow to one work order; each empty filter is skipped.
        /// </summary>
        public List<object> GetWoControllerListByAreaCode(AddQTimeWoModel model)
        {
            string sql = @"
select a.workorder,
       wks_type,
       constraint_type,
       constraint_time,
       time_last,
       uom,
       comments,
       a.active_flag,
       c.descriptions
from mes_main.dbo.cfg_time_cnstrnt_by_wo a
inner join mes_main.dbo.df_processes c
	on a.wks_type = c.process_code
inner join mes_main.dbo.wo_mfg b
	on a.workorder=b.workorder";
            if (!string.IsNullOrEmpty(model.AreaCode))
            {
                sql += " and b.area_code=@areaCode";

            }
            if (!string.IsNullOrEmpty(model.WksCode))
            {
                sql += " and a.wks_type = @wksType";
            }
            if (!string.IsNullOrEmpty(model.WorkerOrder))
            {
                sql += " and a.workorder = @workorder";
            }
            return Db.SqlQueryable<object>(sql).AddParameters(new
            {
                areaCode = model.AreaCode, WksType = model.WksCode, workorder = model.WorkerOrder
            }).ToList();
        }

        public int AddData(cfg_time_cnstrnt_by_wo model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// Exact match on work order and step type, used to find an existing limit before adding or
        /// editing.
        /// </summary>
        public List<cfg_time_cnstrnt_by_wo> GetWoControllerListByWks(string workOrder, string wksCode)
        {
            return Db.Queryable<cfg_time_cnstrnt_by_wo>()
                .Where(it => it.workorder == workOrder && it.wks_type == wksCode).ToList();
        }

        /// <summary>
        /// Updates every row for the work order and step pair; false means no row matched.
        /// </summary>
        public bool UpdateWoController(UpdateQTimeWoModel model)
        {
            string sql =
                @"UPDATE mes_main.dbo.cfg_time_cnstrnt_by_wo SET constraint_type = @Relation, constraint_time = @Time,time_last=@TimeLast, active_flag = @IsOk WHERE workorder = @WorkerOrder AND wks_type = @WksCode";
            return Db.Ado.ExecuteCommand(sql, new { Relation = model.Relation, Time = model.Time, TimeLast = model.TimeLast, IsOk = model.IsOk, WorkerOrder = model.WorkerOrder, WksCode = model.WksCode }) > 0;
        }


        /// <summary>
        /// Hard delete of every row for the work order and step pair.
        /// </summary>
        public bool DeleteWoController(DeleteQTimeWoModel model)
        {
            string sql =
                @"DELETE FROM mes_main.dbo.cfg_time_cnstrnt_by_wo WHERE workorder = @WorkerOrder AND wks_type = @WksCode";
            return Db.Ado.ExecuteCommand(sql, new { WorkerOrder = model.WorkerOrder, WksCode = model.WksCode }) > 0;
        }
    }
}
