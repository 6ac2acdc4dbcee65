using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// Repository for oem_assembly_control rows, using only the inherited generic operations.
    /// </summary>
    public class OemAssemblyControlRepository: Repository<oem_assembly_control>,IOemAssemblyControlRepository
    {
        public OemAssemblyControlRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
