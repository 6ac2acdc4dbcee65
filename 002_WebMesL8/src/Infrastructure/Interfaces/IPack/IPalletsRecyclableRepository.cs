using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPack
{
    /// <summary>
    /// Repository of pallets_recyclable rows.
    /// </summary>
    public interface IPalletsRecyclableRepository : IRepository<pallets_recyclable>
    {
    }
}
