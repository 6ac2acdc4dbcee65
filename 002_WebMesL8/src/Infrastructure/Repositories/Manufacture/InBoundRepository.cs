/*
 * Binds the InBound entity to the generic base Repository over the given unit of work, so all data
 * access comes from the base class.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class InBoundRepository:Repository<InBound>,IInBoundRepository
    {
        public InBoundRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
