using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 串焊机返修不良信息仓储实现（表：Strandel_trace_defects）
    /// </summary>
    public class StrandELDefectsRepository : Repository<StrandELDefects>, IStrandELDefectsRepository
    {
        /// <summary>
        /// Only the inherited base repository operations are exposed; this class adds no queries of
        /// its own and shares the unit of work passed in.
        /// </summary>
        public StrandELDefectsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
