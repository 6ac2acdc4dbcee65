using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    /// <summary>
    /// Repository of InBound rows.
    /// </summary>
    public interface IInBoundRepository : IRepository<InBound>
    {
    }
}
