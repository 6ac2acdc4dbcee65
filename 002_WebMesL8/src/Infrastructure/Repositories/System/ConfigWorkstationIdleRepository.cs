/*
 * Repository for config_workstation_idle that defines only a constructor; all data access comes
 * from the generic base Repository over that entity.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 机台休息配置
    /// </summary>
    public class ConfigWorkstationIdleRepository : Repository<config_workstation_idle>, IConfigWorkstationIdleRepository
    {
        /// <summary>
        /// Passes the unit of work on to the base Repository.
        /// </summary>
        public ConfigWorkstationIdleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
