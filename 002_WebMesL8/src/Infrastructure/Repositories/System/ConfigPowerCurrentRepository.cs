/*
 * Returns the distinct NormalCurrentGear values of one work order as config_power_current items,
 * each holding the gear text in current_grade.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// Uses Db from the base Repository over config_power_current.
    /// </summary>
    public class ConfigPowerCurrentRepository : Repository<config_power_current>, IConfigPowerCurrentRepository
    {
       public ConfigPowerCurrentRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public List<config_power_current> GetCurrentForSeparator(string workOrder)
        {
            // b.Gear is not null in the WHERE removes the LEFT JOIN's empty match, so a work order
            // without current gears, or an unknown one, gives an empty list. Grouping uses the
            // Chinese_PRC_CS_AI collation.
            var sql = @" select isnull(cast(b.Gear collate Chinese_PRC_CS_AI as nvarchar) ,'') current_grade  from mes_main.dbo.wo_mfg a
                            left join [mes_main].[dbo].[NormalGear] b
                            on a.workorder = b.WorkOrder and b.Type = 'NormalCurrentGear'
                            where a.workorder =@workOrder
                            and b.Gear is not null
                            group by b.Gear collate Chinese_PRC_CS_AI
                       ";
            // A null work order is bound as '', which matches only a work order stored as the
            // empty string.
            return Db.SqlQueryable<config_power_current>(sql).AddParameters(new { workOrder = workOrder ?? string.Empty }).ToList();
        }
    }
}
