using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// Repository for config_Cell_qty rows, though its name lacks the Repository suffix.
    /// </summary>
    public class ConfigCellQty : Repository<config_Cell_qty>, IConfigCellQty
    {
        public ConfigCellQty(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
