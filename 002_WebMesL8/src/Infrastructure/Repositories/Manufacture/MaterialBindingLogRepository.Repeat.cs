/*
 * Returns MaterialBindingLog rows for one work order from mes_main.dbo.material_binding_log,
 * limited to rows whose _flag is 1.
 */
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class MaterialBindingLogRepository : Repository<MaterialBindingLog>, IMaterialBindingLogRepository
    {
        public MaterialBindingLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public MaterialBindingLog[] QueryByWorkOrder(string workOrder)
        {
            // The table is named explicitly rather than through Table, and the work order is
            // passed through Escape before being quoted into the filter.
            string sql = $"select * from mes_main.dbo.material_binding_log where WorkOrder = '{Escape(workOrder)}' and _flag = 1";
            return Query<MaterialBindingLog>(sql);
        }
    }
}
