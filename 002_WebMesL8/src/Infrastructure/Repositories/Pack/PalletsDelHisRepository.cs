using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for pallet deletion history; it adds only the generic base operations.
    /// </summary>
    public class PalletsDelHisRepository: Repository<pallets_del_his>, IPalletsDelHisRepository
    {
        public PalletsDelHisRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
