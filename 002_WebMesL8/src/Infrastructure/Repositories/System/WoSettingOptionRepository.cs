using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
 public   class WoSettingOptionRepository:Repository<WoSettingOption>,IWoSettingOptionRepository
    {
        public WoSettingOptionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gives the distinct final grades configured for the work order's customer. An unknown or
        /// null work order returns nothing, because the WHERE on mfg turns the left join into an
        /// inner join.
        /// </summary>
        public List<SettingOption> GetFixSettingOption(string workorder)
        {
            string sql = @"select DISTINCT fin.final_grade value,'finalgrade' type  from mes_main.dbo.config_finalgrade fin
                           LEFT JOIN mes_main.dbo.wo_mfg mfg on mfg.customer = fin.customer
                           where mfg.workorder = @workorder";
            return Db.SqlQueryable<SettingOption>(sql).AddParameters(new { workorder = workorder ?? "" }).ToList();
        }

        /// <summary>
        /// Gives at most the 10000 newest work orders by create_date.
        /// </summary>
        public List<SettingOption> GetFixSettingOptionWo()
        {
            string sql = "select top 10000 workorder as value,'workorder' type from mes_main.dbo.wo_mfg order by create_date desc";
            return Db.SqlQueryable<SettingOption>(sql).ToList();
        }

        public List<WoSettingOption> GetWoSettingOption(string type)
        {
            return Db.Queryable<WoSettingOption>().Where(it => it.Type == type).ToList();
        }

        public bool DelWoSettingOption(int id)
        {
            // The id is an int, so formatting it straight into the SQL cannot inject text. Returns
            // false when no row had that id.
            var sql = string.Format("DELETE FROM mes_main.dbo.WoSettingOption WHERE Id = {0}", id);
            return Db.Ado.ExecuteCommand(sql) > 0;
        }



        public WoSettingOption GetValue(string type)
        {
            return Db.Queryable<WoSettingOption>().First(it => it.Type == type) ?? new WoSettingOption { Type = type, Value = string.Empty };
        }
    }
}
