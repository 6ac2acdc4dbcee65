/*
 * Provides seq_ctrl_checknbr record access through the generic base repository, which is given the
 * unit of work and supplies every operation.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class SeqCtrlChecknbrRepository : Repository<seq_ctrl_checknbr>, ISeqCtrlChecknbrRepository
    {
        public SeqCtrlChecknbrRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
