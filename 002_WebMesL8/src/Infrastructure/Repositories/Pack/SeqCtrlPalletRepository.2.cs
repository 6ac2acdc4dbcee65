using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for pallet serial counters; it adds only the generic base operations.
    /// </summary>
    public class SeqCtrlPalletRepository: Repository<seq_ctrl_pallet>, ISeqCtrlPalletRepository
    {
        public SeqCtrlPalletRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
