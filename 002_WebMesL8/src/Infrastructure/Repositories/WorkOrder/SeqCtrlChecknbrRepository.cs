using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// Repository for seq_ctrl_checknbr rows, using only the inherited generic operations.
    /// </summary>
    public class SeqCtrlChecknbrRepository:Repository<seq_ctrl_checknbr>,ISeqCtrlChecknbrRepository
    {
        public SeqCtrlChecknbrRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
