/*
 * Repository over seq_ctrl_pallet with no members beyond those inherited from Repository and the
 * unit of work.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    public class SeqCtrlPalletRepository : Repository<seq_ctrl_pallet>, ISeqCtrlPalletRepository
    {
        public SeqCtrlPalletRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
