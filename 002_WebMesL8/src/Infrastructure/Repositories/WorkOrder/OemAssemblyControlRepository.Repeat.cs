/*
 * Exposes oem_assembly_control records through the generic base repository, which receives the
 * injected unit of work and does all the work.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class OemAssemblyControlRepository : Repository<oem_assembly_control>, IOemAssemblyControlRepository
    {
        public OemAssemblyControlRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
