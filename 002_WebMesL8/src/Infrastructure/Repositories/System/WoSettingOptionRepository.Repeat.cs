/*
 * Supplies option lists for work order settings: the final grades for a work order's customer,
 * recent work order numbers, and stored WoSettingOption rows by type. It also deletes a stored
 * option by id. The first two return SettingOption rows that carry either 'finalgrade' or
 * 'workorder' as their type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class WoSettingOptionRepository : Repository<WoSettingOption>, IWoSettingOptionRepository
    {
        public WoSettingOptionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
        /// <summary>
        /// Joins config_finalgrade to wo_mfg on customer. The filter on mfg.workorder drops grades
        /// with no matching order, so the LEFT JOIN behaves like an inner join. DISTINCT removes
        /// repeats when the order appears in several rows. A null workorder is bound as an empty
        /// string.
        /// </summary>
        public List<SettingOption> GetFixSettingOption(string workorder)
        {
            var sql = @"select DISTINCT fin.final_grade value,'finalgrade' type  from mes_main.dbo.config_finalgrade fin
                           LEFT JOIN mes_main.dbo.wo_mfg mfg on mfg.customer = fin.customer
                           where mfg.workorder = @workorder";
            return Db.SqlQueryable<SettingOption>(sql).AddParameters(new { workorder = workorder ?? string.Empty }).ToList();
        }

        /// <summary>
        /// Returns at most 10000 work orders, newest create_date first.
        /// </summary>
        public List<SettingOption> GetFixSettingOptionWo()
        {
            var sql2 = @"select top 10000 workorder as value,'workorder' type from mes_main.dbo.wo_mfg order by create_date desc";
            return Db.SqlQueryable<SettingOption>(sql2).ToList();
        }
        /// <summary>
        /// Exact match on Type. An unknown type gives an empty list.
        /// </summary>
        public List<WoSettingOption> GetWoSettingOption(string type)
        {
            return Db.Queryable<WoSettingOption>().Where(it=>it.Type==type).ToList();
        }


        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DelWoSettingOption(int id)
        {
            // id is an int, so it is formatted into the SQL as a number. The method returns true
            // only when a row was deleted.
            var sql = string.Format(@"DELETE FROM mes_main.dbo.WoSettingOption WHERE Id = {0}", id);
            var result = Db.Ado.ExecuteCommand(sql);
            return result > 0;
        }
    }
}
