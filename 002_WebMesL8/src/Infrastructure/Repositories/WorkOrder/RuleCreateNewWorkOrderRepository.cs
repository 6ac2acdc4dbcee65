using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class RuleCreateNewWorkOrderRepository : Repository<rule_Create_NewWorkorder>, IRuleCreateNewWorkOrderRepository
    {
        public RuleCreateNewWorkOrderRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// Deletes every rule row for the work order and attribute; returns false when none
        /// existed.
        /// </summary>
        public bool DeleteDataByWorkOrder(string workOrder, string attribute)
        {
            string sql = "DELETE FROM mes_main.dbo.rule_Create_NewWorkorder WHERE workorder = @workOrder " +
                "and attribute = @attribute";
            return Db.Ado.ExecuteCommand(sql, new { workOrder = workOrder ?? "", attribute = attribute ?? "" }) > 0;
        }

        public int AddData(rule_Create_NewWorkorder model)
        {
            return Db.Insertable(model).ExecuteCommand(); ;
        }

        public List<rule_Create_NewWorkorder> GetDataListByWo(string workOrder, string attribute)
        {
            // Null arguments are not turned into "" here, unlike the delete method, so a null
            // matches only rows whose value is null.
            return Db.Queryable<rule_Create_NewWorkorder>().Where(it => it.workorder == workOrder && it.Attribute == attribute).ToList();
        }
    }
}
