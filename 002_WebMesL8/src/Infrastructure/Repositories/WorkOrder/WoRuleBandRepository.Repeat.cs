/*
 * Stores and edits the binding between a work order and its coding rules in rule_WoRuleBand, a
 * table addressed here by the workorder column. Bindings are added as whole entities and read back
 * per work order. They are changed one rule column at a time and removed all together for a work
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 工单编码规则绑定仓储
    /// </summary>
    public class WoRuleBandRepository: Repository<rule_WoRuleBand>, IWoRuleBandRepository
    {
        public WoRuleBandRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据工单删除绑定的编码规则
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public bool DeleteRuleBandByWorkOrder(string workOrder)
        {
            string sql2 = "DELETE FROM mes_main.dbo.rule_WoRuleBand WHERE workorder = @workOrder";
            // Returns true only when at least one row was removed, so a work order with no binding
            // gives false.
            return Db.Ado.ExecuteCommand(sql2, new { workOrder }) > 0;
        }

        /// <summary>
        /// 添加编码规则绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddRuleBand(rule_WoRuleBand model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// 根据工单获取编码规则绑定列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<rule_WoRuleBand> GetDataListByWo(string workOrder)
        {
            return Db.Queryable<rule_WoRuleBand>().Where(it => it.workorder == workOrder).ToList();
        }

        /// <summary>
        /// 修改编码规则关联信息
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="smRule"></param>
        /// <param name="packRule"></param>
        /// <param name="changename"></param>
        /// <returns></returns>
        public bool UpdateRuleBand(string workOrder, string smRule, string packRule, string changename)
        {
            // The assignment workorder = workorder changes nothing but gives the SET clause a
            // fixed first item, so each optional column can be appended with a leading comma. When
            // changename matches neither name, the statement still runs and changes nothing, and
            // it returns true if the work order has a row.
            string sql2 = $"UPDATE mes_main.dbo.rule_WoRuleBand SET workorder = workorder";
            if (changename == "smRule") sql2 += " , CodingRule_SM = @smRule";
            if (changename == "packRule") sql2 += " , CodingRule_Pack = @packRule";
            sql2 += " WHERE workorder = @workOrder";
            return Db.Ado.ExecuteCommand(sql2, new { smRule, packRule, workOrder }) > 0;
        }


    }
}
