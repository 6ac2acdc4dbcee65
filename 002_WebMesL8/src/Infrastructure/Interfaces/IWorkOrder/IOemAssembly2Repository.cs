using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of oem_assembly_2 rows.
    /// </summary>
    public interface IOemAssembly2Repository : IRepository<oem_assembly_2>
    {
    }
}
