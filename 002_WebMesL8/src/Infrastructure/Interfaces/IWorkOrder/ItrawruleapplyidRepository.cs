using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of trawruleapplyid rows.
    /// </summary>
    public interface ItrawruleapplyidRepository : IRepository<trawruleapplyid>
    {
    }
}
