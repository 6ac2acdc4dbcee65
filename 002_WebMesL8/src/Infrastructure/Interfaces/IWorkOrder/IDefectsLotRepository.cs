using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of defects_lot rows.
    /// </summary>
    public interface IDefectsLotRepository : IRepository<defects_lot>
    {
    }
}
