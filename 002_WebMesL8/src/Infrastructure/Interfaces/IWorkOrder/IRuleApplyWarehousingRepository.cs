using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of rule_apply_warehousing rows.
    /// </summary>
    public interface IRuleApplyWarehousingRepository : IRepository<rule_apply_warehousing>
    {
    }
}
