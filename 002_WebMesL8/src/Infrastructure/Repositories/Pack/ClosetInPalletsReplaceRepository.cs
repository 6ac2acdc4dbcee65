using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for closet-in pallet replacement records; it adds only the generic base
    /// operations.
    /// </summary>
    public class ClosetInPalletsReplaceRepository: Repository<closetIn_pallets_replace>, IClosetInPalletsReplaceRepository
    {
        public ClosetInPalletsReplaceRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
