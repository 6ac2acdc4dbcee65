/*
 * Provides oem_assembly_2 record access by handing the unit of work to the generic base
 * repository, with no members of its own.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class OemAssembly2Repository : Repository<oem_assembly_2>, IOemAssembly2Repository
    {
        public OemAssembly2Repository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
