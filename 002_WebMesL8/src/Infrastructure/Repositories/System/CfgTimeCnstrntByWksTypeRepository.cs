using System.Collections.Generic;
using System.Linq;
using FluentValidation.Internal;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using Microsoft.AspNetCore.Http;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// Time limits between process steps keyed by area and step type (wks_type).
    /// </summary>
    public class CfgTimeCnstrntByWksTypeRepository :Repository<cfg_time_cnstrnt_by_wkstype>, ICfgTimeCnstrntByWksTypeRepository
    {
        public CfgTimeCnstrntByWksTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// Lists limits with the step description; an empty areaCode returns all areas.
        /// </summary>
        public List<object> GetComprehensiveList(string areaCode)
        {
            // The inner join drops limits whose wks_type has no matching df_processes row.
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
            return Db.SqlQueryable<object>(sql).AddParameters(new{AreaCode = areaCode}).ToList();
        }

        /// <summary>
        /// Same listing restricted to one step type; the area filter is still optional.
        /// </summary>
        public List<object> GetComprehensiveList(string areaCode,string wksCode)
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
            if (!string.IsNullOrEmpty(areaCode))
            {
                sql += " and a.area_code=@AreaCode";

            }
            return Db.SqlQueryable<object>(sql).AddParameters(new { wks_type = wksCode ,AreaCode = areaCode}).ToList();
        }

        public int AddData(cfg_time_cnstrnt_by_wkstype model)
        {
           return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// Exact match on both area and step type, used to find an existing limit before adding or
        /// editing.
        /// </summary>
        public List<cfg_time_cnstrnt_by_wkstype> GetWksControllerListByWks(string areaCode,string wksCode)
        {
            return Db.Queryable<cfg_time_cnstrnt_by_wkstype>()
                .Where(it => it.area_code == areaCode && it.wks_type == wksCode).ToList();
        }

        /// <summary>
        /// Updates every row for the area and step pair; false means no row matched.
        /// </summary>
        public bool UpdateWksController(UpdateQTimeWksModel model)
        {
            string sql =
                @"UPDATE mes_main.dbo.cfg_time_cnstrnt_by_wkstype SET constraint_type = @Relation, constraint_time = @Time,time_last=@TimeLast, active_flag = @IsOk WHERE area_code = @AreaCode AND wks_type = @WksCode";
                return Db.Ado.ExecuteCommand(sql, new { Relation = model.Relation, Time = model.Time, TimeLast = model.TimeLast, IsOk = model.IsOk, AreaCode = model.AreaCode, WksCode = model.WksCode }) >0;
        }

        /// <summary>
        /// Hard delete of every row for the area and step pair.
        /// </summary>
        public bool DeleteWksController(DeleteQTimeWksModel model)
        {
            string sql =
                @"DELETE FROM mes_main.dbo.cfg_time_cnstrnt_by_wkstype WHERE area_code = @AreaCode AND wks_type = @WksCode";
            return Db.Ado.ExecuteCommand(sql, new { AreaCode = model.AreaCode, WksCode = model.WksCode }) > 0;
        }
    }
}
