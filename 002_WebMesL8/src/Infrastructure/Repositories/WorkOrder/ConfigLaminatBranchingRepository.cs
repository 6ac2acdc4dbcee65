using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// Repository for config_laminat_branching rows, using only the inherited generic operations.
    /// </summary>
    public class ConfigLaminatBranchingRepository :
        Repository<config_laminat_branching>, IConfigLaminatBranchingRepository
    {
        public ConfigLaminatBranchingRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
