/*
 * Reads and maintains queue-time limits per area and process in cfg_time_cnstrnt_by_wkstype, where
 * a row is identified by area_code and wks_type. Listings join df_processes to add the process
 * description and return untyped rows. The lookup, update and delete methods work on the area and
 * process pair.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class CfgTimeCnstrntByWksTypeRepository : Repository<cfg_time_cnstrnt_by_wkstype>, ICfgTimeCnstrntByWksTypeRepository
    {
        public CfgTimeCnstrntByWksTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 查询Q-TIME工序信息
        /// </summary>
        /// <param name="areaCode">区域代码</param>
        /// <returns></returns>
        public List<object> GetComprehensiveList(string areaCode)
        {
            // WHERE 1 = 1 gives the optional area filter a clause to append to with and. Rows
            // whose wks_type has no match in df_processes are dropped by the inner join.
            string sql = @"
select area_code,
       wks_type,
       constraint_type,
       constraint_time,
       time_last,
       uom,comments,
       b.descriptions,
       a.active_flag
from mes_main.dbo.cfg_time_cnstrnt_by_wkstype a
inner join mes_main.dbo.df_processes b
	on a.wks_type = b.process_code WHERE 1 = 1";
            if (!string.IsNullOrEmpty(areaCode))
            {
                sql += " and a.area_code=@AreaCode";
            }
            // AreaCode is always passed, even when the filter was not added, so the same parameter
            // object fits both forms of the query.
            return Db.SqlQueryable<object>(sql).AddParameters(new { AreaCode = areaCode }).ToList();
        }

        /// <summary>
        /// 查询Q-TIME工序信息
        /// </summary>
        /// <param name="areaCode">区域代码</param>
        /// <param name="wksCode">工序代码</param>
        /// <returns></returns>
        public List<object> GetComprehensiveList(string areaCode, string wksCode)
        {
            string sql = @"
select area_code,
       wks_type,
       constraint_type,
       constraint_time,
       time_last,
       uom,comments,
       b.descriptions,
       a.active_flag
from mes_main.dbo.cfg_time_cnstrnt_by_wkstype a
inner join mes_main.dbo.df_processes b
	on a.wks_type = b.process_code WHERE wks_type = @wks_type";
            // Here the base query requires the process code and only the area is optional, so an
            // empty area lists that process across all areas.
            if (!string.IsNullOrEmpty(areaCode))
            {
                sql += " and a.area_code=@AreaCode";
            }
            return Db.SqlQueryable<object>(sql).AddParameters(new { wks_type = wksCode ,AreaCode = areaCode }).ToList();
        }

        public int AddData(cfg_time_cnstrnt_by_wkstype model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public List<cfg_time_cnstrnt_by_wkstype> GetWksControllerListByWks(string areaCode, string wksCode)
        {
            // Both keys must match exactly, and an empty list means the pair has no limit yet.
            return Db.Queryable<cfg_time_cnstrnt_by_wkstype>().Where(it => it.area_code == areaCode && it.wks_type == wksCode).ToList();
        }

        public bool UpdateWksController(UpdateQTimeWksModel model)
        {
            // Relation maps to constraint_type and IsOk to active_flag. Every row of the pair is
            // rewritten, and false means no such row exists.
            string sql = "UPDATE mes_main.dbo.cfg_time_cnstrnt_by_wkstype SET constraint_type = @relation, constraint_time = @time,time_last=@timeLast, active_flag = @isOk WHERE area_code = @areaCode AND wks_type = @wksCode";
            return Db.Ado.ExecuteCommand(sql, new { relation = model.Relation, time = model.Time, timeLast = model.TimeLast, isOk = model.IsOk, areaCode = model.AreaCode, wksCode = model.WksCode }) > 0;
        }

        public bool DeleteWksController(DeleteQTimeWksModel model)
        {
            string sql = "DELETE FROM mes_main.dbo.cfg_time_cnstrnt_by_wkstype WHERE area_code = @areaCode AND wks_type = @wksCode";
            return Db.Ado.ExecuteCommand(sql, new { areaCode = model.AreaCode, wksCode = model.WksCode }) > 0;
        }
    }
}
