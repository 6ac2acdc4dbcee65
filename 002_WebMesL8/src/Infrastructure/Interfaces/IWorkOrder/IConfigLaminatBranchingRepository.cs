using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of config_laminat_branching rows.
    /// </summary>
    public interface IConfigLaminatBranchingRepository : IRepository<config_laminat_branching>
    {
    }
}
