using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of AutoVisitM15 rows.
    /// </summary>
    public interface IAutoSnVisitLogRepository : IRepository<AutoVisitM15>
    {
    }
}
