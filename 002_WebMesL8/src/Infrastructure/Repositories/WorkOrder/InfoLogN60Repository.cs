using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 领头信息日志仓储实现 (InfoLog_N60)
    /// </summary>
    public class InfoLogN60Repository : Repository<InfoLogN60>, IInfoLogN60Repository
    {
        /// <summary>
        /// Adds no members; log rows are handled by the inherited base repository.
        /// </summary>
        public InfoLogN60Repository(IUnitOfWork unitOfWork) : base(unitOfWork) { }
    }
}
