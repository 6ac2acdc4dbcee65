using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    /// <summary>
    /// Repository of config_menurole rows.
    /// </summary>
    public interface IConfigMenuRoleRepository : IRepository<config_menurole>
    {
    }
}
