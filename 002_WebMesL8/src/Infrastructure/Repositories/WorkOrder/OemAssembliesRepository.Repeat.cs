/*
 * Exposes oem_assemblies rows only through the generic Repository base, sharing the caller's unit
 * of work.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class OemAssembliesRepository : Repository<oem_assemblies>,IOemAssembliesRepository
    {
        public OemAssembliesRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
