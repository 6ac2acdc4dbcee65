/*
 * Provides AutoVisitM15 record access by handing the unit of work to the generic base repository,
 * with no members of its own.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class AutoSnVisitLogRepository : Repository<AutoVisitM15>, IAutoSnVisitLogRepository
    {
        public AutoSnVisitLogRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
