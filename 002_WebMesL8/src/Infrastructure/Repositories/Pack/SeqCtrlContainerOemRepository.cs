using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for OEM container serial counters; it adds only the generic base operations.
    /// </summary>
    public class SeqCtrlContainerOemRepository: Repository<seq_ctrl_container_oem>, ISeqCtrlContainerOemRepository
    {
        public SeqCtrlContainerOemRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
