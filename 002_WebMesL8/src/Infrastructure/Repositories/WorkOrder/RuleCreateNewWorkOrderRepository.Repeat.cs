/*
 * Maintains rule_Create_NewWorkorder rows keyed by work order and attribute: one method deletes
 * all rows for a pair, one inserts a single row, and one reads the rows for a pair back.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IRepository;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 创建工单规则仓储类
    /// </summary>
    public class RuleCreateNewWorkOrderRepository : Repository<rule_Create_NewWorkorder>, IRuleCreateNewWorkOrderRepository
    {
        public RuleCreateNewWorkOrderRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 按工单与属性ID删除
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public bool DeleteDataByWorkOrder(string workOrder, string attribute)
        {
            var sql = $@"DELETE FROM mes_main.dbo.rule_Create_NewWorkorder WHERE workorder = @WorkOrder and attribute = @Attribute";
            // Removes every row for the work-order and attribute pair. Returns true when at least
            // one row was deleted and false when none existed; null arguments become empty
            // strings.
            return Db.Ado.ExecuteCommand(sql, new { WorkOrder = workOrder ?? "", Attribute = attribute ?? "" }) > 0;
        }

        /// <summary>
        ///  添加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddData(rule_Create_NewWorkorder model)
        {
           // Returns the number of rows inserted, not the new row's identity.
           return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// 按工单与属性查询明细数据
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public List<rule_Create_NewWorkorder> GetDataListByWo(string workOrder, string attribute)
        {
            // Null arguments are passed through here unchanged rather than turned into empty
            // strings as in the delete.
            return Db.Queryable<rule_Create_NewWorkorder>()
                 .Where(it => it.workorder == workOrder && it.Attribute == attribute)
                 .ToList();
        }
    }
}
