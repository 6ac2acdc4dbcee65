/*
 * Repository contract for New_WorkOrder_Log, adding a log insert that returns an int.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IWorkOrderLogRepository : IRepository<New_WorkOrder_Log>
    {
        int AddWorkOrderLog(New_WorkOrder_Log model);
    }
}
