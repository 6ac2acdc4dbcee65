/*
 * Adds to IRepository<config_products_log> one insert that returns an int rather than a bool.
 */
#region using

using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface ICfgProductLogRepository : IRepository<config_products_log>
    {
        int Insert(config_products_log model);
    }
}
