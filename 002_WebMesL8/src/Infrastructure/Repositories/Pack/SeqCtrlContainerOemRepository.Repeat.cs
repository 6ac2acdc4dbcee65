/*
 * Repository over seq_ctrl_container_oem that uses only the inherited Repository operations and
 * the injected unit of work.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    public class SeqCtrlContainerOemRepository :Repository<seq_ctrl_container_oem>, ISeqCtrlContainerOemRepository
    {
        public SeqCtrlContainerOemRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
