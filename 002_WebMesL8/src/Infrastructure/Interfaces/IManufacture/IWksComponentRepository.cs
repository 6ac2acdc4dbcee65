using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    /// <summary>
    /// Repository of wks_component rows.
    /// </summary>
    public interface IWksComponentRepository : IRepository<wks_component>
    {
    }
}
