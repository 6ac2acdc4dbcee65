/*
 * Lists the distinct NormalPowerGear values of one work order as nvarchar power_grade text,
 * followed by a fixed label row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class ConfigPowerRepository : Repository<config_power>, IConfigPowerRepository
    {
        public ConfigPowerRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获取功率
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> GetPowerForSeparator(string workOrder)
        {
            // There is no not-null filter, so a work order with no power gears still yields one
            // NULL power_grade from the LEFT JOIN. An unknown work order yields only the fixed row
            // added by UNION ALL.
            string str = @"  select cast(b.Gear as nvarchar) power_grade from mes_main.dbo.wo_mfg a
                            left join [mes_main].[dbo].[NormalGear] b
                            on a.workorder = b.WorkOrder and b.Type = 'NormalPowerGear'
                            where a.workorder = @workorder
                            group by b.Gear
                            union all 
                            select '其它'";
            // The work order is bound to @workorder, and the rows come back as objects.
            return Db.SqlQueryable<object>(str).AddParameters(new { workorder = workOrder }).ToList();
        }
    }
}
