using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of PalletsDetainRelease rows.
    /// </summary>
    public interface IPalletsDetainReleaseRepository : IRepository<PalletsDetainRelease>
    {
    }
}
