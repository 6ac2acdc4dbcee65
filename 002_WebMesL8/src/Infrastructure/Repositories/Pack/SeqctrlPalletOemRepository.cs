using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for OEM pallet serial counters; it adds only the generic base operations.
    /// </summary>
    public class SeqctrlPalletOemRepository: Repository<seq_ctrl_pallet_oem>, ISeqctrlPalletOemRepository
    {
        public SeqctrlPalletOemRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
