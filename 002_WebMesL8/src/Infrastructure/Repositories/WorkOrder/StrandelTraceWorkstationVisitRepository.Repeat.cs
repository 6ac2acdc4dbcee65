/*
 * Exposes Strandel_trace_workstation_visit records through the generic base repository, which
 * receives the injected unit of work and supplies all operations.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class StrandelTraceWorkstationVisitRepository : Repository<Strandel_trace_workstation_visit>, IStrandelTraceWorkstationVisitRepository
    {
        public StrandelTraceWorkstationVisitRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
