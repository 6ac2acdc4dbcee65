/*
 * Returns MaterialBindingLog rows for one work order from mes_main.dbo.material_binding_log,
 * limited to rows whose _flag is 1, with the work order sent as a named query parameter.
 */
using Apewer;
using System.Collections.Generic;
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
            string sql = "select * from mes_main.dbo.material_binding_log where WorkOrder = @workorder and _flag = 1";
            // A null work order is bound as an empty string, so the query still runs and matches
            // only rows whose WorkOrder is empty.
            var conditions = new Dictionary<string, object>() { { "@workorder", workOrder ?? "" } };
            return Query<MaterialBindingLog>(sql, conditions);
        }
    }
}
