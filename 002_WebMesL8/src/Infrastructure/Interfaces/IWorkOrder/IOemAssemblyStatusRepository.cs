using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of oem_assembly_status rows.
    /// </summary>
    public interface IOemAssemblyStatusRepository : IRepository<oem_assembly_status>
    {
    }
}
