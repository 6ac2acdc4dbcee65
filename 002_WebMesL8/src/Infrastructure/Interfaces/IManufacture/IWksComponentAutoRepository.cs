using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    /// <summary>
    /// Repository of wks_component_auto rows.
    /// </summary>
    public interface IWksComponentAutoRepository : IRepository<wks_component_auto>
    {
    }
}
