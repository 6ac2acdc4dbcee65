/*
 * Binds the wks_component_auto entity to the generic base Repository over the given unit of work,
 * with no members of its own.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class WksComponentAutoRepository: Repository<wks_component_auto>,IWksComponentAutoRepository
    {
        public WksComponentAutoRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
