using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository of config_Cell_qty rows.
    /// </summary>
    public interface IConfigCellQty : IRepository<config_Cell_qty>
    {
    }
}
