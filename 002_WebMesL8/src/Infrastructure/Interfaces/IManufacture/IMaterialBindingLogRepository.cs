/*
 * Adds to IRepository<MaterialBindingLog> one query returning an array of logs for a work order
 * string.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface IMaterialBindingLogRepository : IRepository<MaterialBindingLog>
    {
        MaterialBindingLog[] QueryByWorkOrder(string workOrder);
    }

}
