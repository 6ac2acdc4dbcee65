/*
 * Reads and maintains queue-time limits set for a single work order and process in
 * cfg_time_cnstrnt_by_wo, identified by workorder and wks_type. Listings join df_processes for the
 * process description and wo_mfg to filter by the area the work order belongs to, and they return
 * untyped rows. Update and delete address one work order and process pair.
 */
using SqlSugar;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.Common;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class CfgTimeCnstrntByWoRepository : Repository<cfg_time_cnstrnt_by_wo>, ICfgTimeCnstrntByWoRepository
    {
        public CfgTimeCnstrntByWoRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 查询Q-TIME工单/工序信息
        /// </summary>
        /// <param name="model">查询条件</param>
        /// <returns></returns>
        public List<object> GetWoControllerList(SearchQTimeModel model)
        {
            // The query has no WHERE clause, so optional filters are appended to the ON condition
            // of the wo_mfg join. For an inner join this keeps only matching rows just as a WHERE
            // would. With no filters, every limit whose work order and process both exist is
            // listed.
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
                // The area comes from wo_mfg, not from the limit table, so a limit appears under
                // the area of its work order.
                sql += " and b.area_code=@areaCode";
            }
            if (!string.IsNullOrEmpty(model.WksCode))
            {
                sql += " and a.wks_type = @wksType";
            }
            return Db.SqlQueryable<object>(sql).AddParameters(new { areaCode = model.AreaCode, wksType = model.WksCode}).ToList();
        }

        /// <summary>
        /// 查询Q-TIME工单/工序信息
        /// </summary>
        /// <param name="model">查询条件</param>
        /// <returns></returns>
        public List<object> GetWoControllerListByAreaCode(AddQTimeWoModel model)
        {
            // This is the same query as GetWoControllerList with an extra optional work order
            // filter taken from WorkerOrder.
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
            return Db.SqlQueryable<object>(sql).AddParameters(new { areaCode = model.AreaCode, wksType = model.WksCode, workorder = model.WorkerOrder }).ToList();
        }

        public int AddData(cfg_time_cnstrnt_by_wo model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public List<cfg_time_cnstrnt_by_wo> GetWoControllerListByWks(string workOrder, string wksCode)
        {
            // Both keys must match exactly, and an empty list means the pair has no row.
            return Db.Queryable<cfg_time_cnstrnt_by_wo>().Where(it=>it.workorder == workOrder && it.wks_type == wksCode).ToList();
        }

        public bool UpdateWoController(UpdateQTimeWoModel model)
        {
            // WorkerOrder supplies the workorder key, Relation maps to constraint_type and IsOk to
            // active_flag. False means no row matched.
            string sql = "UPDATE mes_main.dbo.cfg_time_cnstrnt_by_wo SET constraint_type = @relation, constraint_time = @time,time_last=@timeLast, active_flag = @isOk WHERE workorder = @workOrder AND wks_type = @wksCode";
            return Db.Ado.ExecuteCommand(sql, new { relation = model.Relation, time = model.Time, timeLast = model.TimeLast, isOk = model.IsOk, workOrder = model.WorkerOrder, wksCode = model.WksCode }) > 0;
        }

        public bool DeleteWoController(DeleteQTimeWoModel model)
        {
            // The pair's rows are removed outright, and false means nothing matched.
            string sql = "DELETE FROM mes_main.dbo.cfg_time_cnstrnt_by_wo WHERE workorder = @workOrder AND wks_type = @wksCode";
            return Db.Ado.ExecuteCommand(sql, new { workOrder = model.WorkerOrder, wksCode = model.WksCode }) > 0;
        }
    }
}
