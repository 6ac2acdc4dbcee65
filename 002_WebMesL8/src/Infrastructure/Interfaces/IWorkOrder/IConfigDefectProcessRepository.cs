using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of config_defect_process rows.
    /// </summary>
    public interface IConfigDefectProcessRepository : IRepository<config_defect_process>
    {
    }
}
