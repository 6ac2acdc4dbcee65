using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    /// <summary>
    /// Repository of config_userrole rows.
    /// </summary>
    public interface IConfigUserRoleRepository : IRepository<config_userrole>
    {
    }
}
