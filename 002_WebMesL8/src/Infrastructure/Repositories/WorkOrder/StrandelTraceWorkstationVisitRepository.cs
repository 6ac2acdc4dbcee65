using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 串焊机返修产品经过产线情况仓储实现（表：Strandel_trace_workstation_visit）
    /// </summary>
    public class StrandelTraceWorkstationVisitRepository : Repository<Strandel_trace_workstation_visit>, IStrandelTraceWorkstationVisitRepository
    {
        /// <summary>
        /// Adds nothing beyond the base repository, so reads and writes of visit records go through
        /// the inherited generic operations on the shared unit of work.
        /// </summary>
        public StrandelTraceWorkstationVisitRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
