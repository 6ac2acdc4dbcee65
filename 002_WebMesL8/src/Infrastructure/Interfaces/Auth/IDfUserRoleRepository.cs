using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    /// <summary>
    /// Repository of df_userrole rows.
    /// </summary>
    public interface IDfUserRoleRepository : IRepository<df_userrole>
    {
    }
}
