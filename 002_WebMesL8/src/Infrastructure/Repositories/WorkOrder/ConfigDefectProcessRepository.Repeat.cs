/*
 * Exposes config_defect_process records through the generic base repository, which receives the
 * injected unit of work and adds nothing more.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ConfigDefectProcessRepository : Repository<config_defect_process>, IConfigDefectProcessRepository
    {
        public ConfigDefectProcessRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
