using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 自动SN尝试串联日志表仓储实现
    /// </summary>
    public class AutoSnVisitLogRepository : Repository<AutoVisitM15>, IAutoSnVisitLogRepository
    {
        /// <summary>
        /// Adds no members; attempt-log rows are read and written only through the inherited base
        /// repository operations.
        /// </summary>
        public AutoSnVisitLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
