/*
 * Exposes config_laminat_branching records through the generic base repository, which receives the
 * injected unit of work and supplies all operations.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ConfigLaminatBranchingRepository : Repository<config_laminat_branching>, IConfigLaminatBranchingRepository
    {
        public ConfigLaminatBranchingRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
