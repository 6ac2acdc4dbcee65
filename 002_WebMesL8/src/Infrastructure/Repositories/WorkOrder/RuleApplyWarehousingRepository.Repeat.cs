/*
 * Exposes rule_apply_warehousing records through the generic base repository, which receives the
 * injected unit of work and adds nothing more.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class RuleApplyWarehousingRepository : Repository<rule_apply_warehousing>, IRuleApplyWarehousingRepository
    {
        public RuleApplyWarehousingRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
