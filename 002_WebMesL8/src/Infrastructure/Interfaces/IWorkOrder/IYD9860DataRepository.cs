using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of YD9860_Data rows.
    /// </summary>
    public interface IYD9860DataRepository : IRepository<YD9860_Data>
    {
    }
}
