/*
 * Provides StrandELDefects record access through the generic base repository, which is given the
 * unit of work and supplies every operation.
 */
using WebMes_L8.Infrastructure.Entity.L8; using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class StrandELDefectsRepository : Repository<StrandELDefects>, IStrandELDefectsRepository
    {
        public StrandELDefectsRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
