using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of oem_assemblies rows.
    /// </summary>
    public interface IOemAssembliesRepository : IRepository<oem_assemblies>
    {
    }
}
