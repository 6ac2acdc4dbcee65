/*
 * Gives typed access to ClassesTime records by passing the unit of work to the generic base
 * repository, with nothing added.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ClassesTimeRepository : Repository<ClassesTime>, IClassesTimeRepository
    {
        public ClassesTimeRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
