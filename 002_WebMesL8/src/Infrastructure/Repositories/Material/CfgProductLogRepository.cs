/*
 * Writes product configuration log rows to config_products_log through SqlSugar's Insertable and
 * returns the affected row count.
 */
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class CfgProductLogRepository : Repository<config_products_log>, ICfgProductLogRepository
    {
        public CfgProductLogRepository(IUnitOfWork unitOfWork)
           : base(unitOfWork)
        { }

        public int Insert(config_products_log model)
        {
            // Returns 1 when the entry was written.
            return Db.Insertable(model).ExecuteCommand();
        }

    }
}
