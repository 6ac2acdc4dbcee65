/*
 * Binds the DeliverGoods entity to the generic base Repository over the given unit of work, so all
 * data access comes from the base class.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class DeliverGoodsRepository : Repository<DeliverGoods>, IDeliverGoodsRepository
    {
        public DeliverGoodsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
