using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of oem_assembly_control rows.
    /// </summary>
    public interface IOemAssemblyControlRepository : IRepository<oem_assembly_control>
    {
    }
}
