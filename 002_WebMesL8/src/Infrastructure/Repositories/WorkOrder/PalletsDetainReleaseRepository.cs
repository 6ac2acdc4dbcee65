using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 托盘拉出处理日志仓储实现
    /// </summary>
    public class PalletsDetainReleaseRepository : Repository<PalletsDetainRelease>, IPalletsDetainReleaseRepository
    {
        /// <summary>
        /// Adds no members; release log rows go through the inherited base repository on the shared
        /// unit of work.
        /// </summary>
        public PalletsDetainReleaseRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
