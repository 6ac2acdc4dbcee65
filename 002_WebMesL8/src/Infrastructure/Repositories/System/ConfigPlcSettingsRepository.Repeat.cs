/*
 * Returns the config_workstation_plc rows with _flag = 1 as an array, using the base Repository's
 * Query helper.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class ConfigPlcSettingsRepository : Repository, IConfigPlcSettingsRepository
    {
        public ConfigPlcSettingsRepository(IUnitOfWork uow) : base(uow)
        {                        
        }
        public config_workstation_plc[] List()
        {
            // The query has no ORDER BY, so the order of the array is not fixed.
            string sql = "select * from config_workstation_plc where _flag = 1";
            return this.Query<config_workstation_plc>(sql, true);
        }
    }
}
