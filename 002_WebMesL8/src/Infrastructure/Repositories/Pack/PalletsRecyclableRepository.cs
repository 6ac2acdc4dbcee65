using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for recyclable pallet records; it adds only the generic base operations.
    /// </summary>
    public class PalletsRecyclableRepository : Repository<pallets_recyclable>, IPalletsRecyclableRepository
    {
        public PalletsRecyclableRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
