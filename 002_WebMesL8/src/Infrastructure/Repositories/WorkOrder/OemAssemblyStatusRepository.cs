using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// Repository for oem_assembly_status rows, using only the inherited generic operations.
    /// </summary>
    public class OemAssemblyStatusRepository: Repository<oem_assembly_status>,IOemAssemblyStatusRepository
    {
        public OemAssemblyStatusRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
