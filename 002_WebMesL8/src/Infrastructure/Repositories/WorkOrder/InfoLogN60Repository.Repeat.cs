/*
 * Gives typed access to InfoLogN60 records by passing the unit of work to the generic base
 * repository, with nothing added.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class InfoLogN60Repository : Repository<InfoLogN60>, IInfoLogN60Repository
    {
        public InfoLogN60Repository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
