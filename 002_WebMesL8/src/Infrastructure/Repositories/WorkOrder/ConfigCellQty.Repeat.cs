/*
 * Gives typed access to config_Cell_qty records by passing the unit of work to the generic base
 * repository.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ConfigCellQty : Repository<config_Cell_qty>, IConfigCellQty
    {
        public ConfigCellQty(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
