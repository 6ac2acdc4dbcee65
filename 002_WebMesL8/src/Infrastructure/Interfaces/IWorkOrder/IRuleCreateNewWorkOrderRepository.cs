/*
 * Repository contract for rule_Create_NewWorkorder rows keyed by work order and attribute: list,
 * an insert returning an int, and delete of the matching set.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IRuleCreateNewWorkOrderRepository : IRepository<rule_Create_NewWorkorder>
    {
        bool DeleteDataByWorkOrder(string workOrder, string attriBute);

        int AddData(rule_Create_NewWorkorder model);

        List<rule_Create_NewWorkorder> GetDataListByWo(string workOrder, string attriBute);
    }
}
