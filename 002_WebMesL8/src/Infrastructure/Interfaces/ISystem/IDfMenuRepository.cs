using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// Repository of df_menu rows.
    /// </summary>
    public interface IDfMenuRepository : IRepository<df_menu>
    {
    }
}
