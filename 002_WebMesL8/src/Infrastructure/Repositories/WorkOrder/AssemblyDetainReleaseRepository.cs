using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 装配拉出处理记录表仓储实现
    /// </summary>
    public class AssemblyDetainReleaseRepository : Repository<AssemblyDetainRelease>, IAssemblyDetainReleaseRepository
    {
        /// <summary>
        /// Adds no members; assembly release records are read and written via the inherited base
        /// repository.
        /// </summary>
        public AssemblyDetainReleaseRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
