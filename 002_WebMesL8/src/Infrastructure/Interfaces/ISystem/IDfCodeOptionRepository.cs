using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// Repository of df_code_option rows.
    /// </summary>
    public interface IDfCodeOptionRepository : IRepository<df_code_option>
    {
    }
}
