/*
 * Repository contract for rule_WoRuleBand rows per work order: a list, an insert returning an int,
 * a delete of all rows for a work order, and an update taking smRule, packRule and changeName
 * together.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IWoRuleBandRepository : IRepository<rule_WoRuleBand>
    {
        bool DeleteRuleBandByWorkOrder(string workOrder);

        int AddRuleBand(rule_WoRuleBand model);

        List<rule_WoRuleBand> GetDataListByWo(string workOrder);

        /// <summary>
        /// 更新组件线体规则以及箱单线体规则
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="smRule"></param>
        /// <param name="packRule"></param>
        /// <returns></returns>
        bool UpdateRuleBand(string workOrder, string smRule, string packRule, string changeName);
    }
}
