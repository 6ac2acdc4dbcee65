/*
 * Exposes AssemblyDetainRelease records through the generic base repository, which is given the
 * injected unit of work and supplies every operation.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class AssemblyDetainReleaseRepository : Repository<AssemblyDetainRelease>, IAssemblyDetainReleaseRepository
    {
        public AssemblyDetainReleaseRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
