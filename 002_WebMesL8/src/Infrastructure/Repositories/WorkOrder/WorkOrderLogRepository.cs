/*
 * Inserts work order log entries using the database access that the generic base repository
 * provides, built from the unit of work given to the constructor.
 */
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class WorkOrderLogRepository : Repository<WebMes_L8.Infrastructure.Entity.L8.New_WorkOrder_Log>, IWorkOrderLogRepository
    {
        public WorkOrderLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public int AddWorkOrderLog(New_WorkOrder_Log model)
        {
            // Returns the affected row count reported by the insert.
            return Db.Insertable(model).ExecuteCommand();
        }
    }
}
