using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 排班详情仓储实现 — 用于获取当前班次信息
    /// </summary>
    public class ScheduleDetailRepository : Repository<ScheduleDetail>, IScheduleDetailRepository
    {
        /// <summary>
        /// Adds no members; schedule detail lookups use the inherited base repository operations.
        /// </summary>
        public ScheduleDetailRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
