/*
 * Gives typed access to valid_plant records. The unit of work goes to the generic base repository,
 * and nothing is added here.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ValidPlantRepository : Repository<valid_plant>, IValidPlantRepository
    {
        public ValidPlantRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
