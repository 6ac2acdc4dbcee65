/*
 * Provides oem_pallets record access by handing the unit of work to the generic base repository,
 * with no members of its own.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class OemPalletsRepository : Repository<oem_pallets>, IOemPalletsRepository
    {
        public OemPalletsRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
