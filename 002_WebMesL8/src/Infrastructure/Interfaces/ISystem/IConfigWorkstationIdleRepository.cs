using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// Repository of config_workstation_idle rows.
    /// </summary>
    public interface IConfigWorkstationIdleRepository : IRepository<config_workstation_idle>
    {
    }
}
