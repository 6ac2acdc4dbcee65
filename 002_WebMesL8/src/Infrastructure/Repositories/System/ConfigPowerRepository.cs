/*
 * Returns the distinct NormalPowerGear values of one work order, cast to nvarchar as power_grade.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 电压
    /// </summary>
    public class ConfigPowerRepository : Repository<config_power>, IConfigPowerRepository
    {
       public ConfigPowerRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// Db comes from the base Repository over config_power.
        /// </summary>
        public List<object> GetPowerForSeparator(string workOrder)
        {
            // Without a not-null filter, a work order with no power gears yields one NULL
            // power_grade, and an unknown work order yields no rows.
            var sql = @"  select cast(b.Gear as nvarchar) power_grade from mes_main.dbo.wo_mfg a
                            left join [mes_main].[dbo].[NormalGear] b
                            on a.workorder = b.WorkOrder and b.Type = 'NormalPowerGear'
                            where a.workorder =@workOrder
                            group by b.Gear";
            // A null work order is bound as ''. Rows are returned as objects.
            return Db.SqlQueryable<object>(sql).AddParameters(new { workOrder = workOrder ?? string.Empty }).ToList();
        }
    }
}
