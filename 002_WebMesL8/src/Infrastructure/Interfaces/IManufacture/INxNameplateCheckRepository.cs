using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    /// <summary>
    /// Repository of nx_parameter rows.
    /// </summary>
    public interface INxNameplateCheckRepository : IRepository<nx_parameter>
    {
    }
}
