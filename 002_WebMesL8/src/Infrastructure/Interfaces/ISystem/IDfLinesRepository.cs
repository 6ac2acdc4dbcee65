using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// Repository of df_lines rows.
    /// </summary>
    public interface IDfLinesRepository : IRepository<df_lines>
    {
    }
}
