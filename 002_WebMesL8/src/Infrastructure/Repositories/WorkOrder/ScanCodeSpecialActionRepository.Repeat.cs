/*
 * Exposes Scan_Code_Special_Action rows only through the generic Repository base, using the
 * caller's unit of work.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ScanCodeSpecialActionRepository : Repository<Scan_Code_Special_Action>, IScanCodeSpecialActionRepository
    {
        public ScanCodeSpecialActionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
