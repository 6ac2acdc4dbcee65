using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    /// <summary>
    /// Repository of df_menurole rows.
    /// </summary>
    public interface IDfMenuRoleRepository : IRepository<df_menurole>
    {
    }
}
