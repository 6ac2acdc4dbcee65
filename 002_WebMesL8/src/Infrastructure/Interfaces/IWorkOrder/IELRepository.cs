using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of el rows.
    /// </summary>
    public interface IELRepository : IRepository<el>
    {
    }
}
