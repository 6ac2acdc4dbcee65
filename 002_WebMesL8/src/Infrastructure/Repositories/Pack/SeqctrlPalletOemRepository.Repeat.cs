/*
 * Repository over seq_ctrl_pallet_oem that relies entirely on the inherited Repository operations
 * and the injected unit of work.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    public class SeqctrlPalletOemRepository : Repository<seq_ctrl_pallet_oem>, ISeqctrlPalletOemRepository
    {
        public SeqctrlPalletOemRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
