/*
 * Returns the config_netscanner rows with _flag = 1, ordered by _created, as a ConfigNetScanner
 * array through the base Repository's Query helper.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class ConfigNetScannerRepository : Repository, IConfigNetScannerRepository
    {
        public ConfigNetScannerRepository(IUnitOfWork uow) : base(uow)
        {                        
        }
        public ConfigNetScanner[] List()
        {
            // Rows with any _flag other than 1 are excluded.
            string sql = "select * from config_netscanner where _flag = 1 order by _created";
            return this.Query<ConfigNetScanner>(sql, true);
        }
    }
}
