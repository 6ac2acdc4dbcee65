using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of oem_pallets rows.
    /// </summary>
    public interface IOemPalletsRepository : IRepository<oem_pallets>
    {
    }
}
