/*
 * Gives access to Scan_Code_Special_Action rows through the inherited Repository members alone,
 * bound to the unit of work passed in.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ScanCodeSpecialActionRepository:Repository<Scan_Code_Special_Action>,IScanCodeSpecialActionRepository
    {
        public ScanCodeSpecialActionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
