using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using InfrastructureL8=WebMes_L8.Infrastructure;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// Repository for the coding rules bound to a work order; every write here is keyed by work
    /// order, not by row id.
    /// </summary>
    public class WoRuleBandRepository : Repository<rule_WoRuleBand>, 
        IWoRuleBandRepository
    {
        public WoRuleBandRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
          
        }

        /// <summary>
        /// Removes every band row for the work order; returns false when none existed, which
        /// callers cannot tell apart from a failed delete.
        /// </summary>
        public bool DeleteRuleBandByWorkOrder(string workOrder)
        {
            string sql = "DELETE FROM mes_main.dbo.rule_WoRuleBand WHERE workorder = @workOrder";
            return Db.Ado.ExecuteCommand(sql, new { workOrder = workOrder }) > 0;
        }

        public int AddRuleBand(rule_WoRuleBand model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public List<rule_WoRuleBand> GetDataListByWo(string workOrder)
        {
            return Db.Queryable<rule_WoRuleBand>()
                .Where(it => it.workorder == workOrder)
                .ToList();
        }

        /// <summary>
        /// Only the column named by changename is set; any other value leaves just the no-op
        /// workorder assignment, so the row count still reports success when the order exists.
        /// </summary>
        public bool UpdateRuleBand(string workOrder, string smRule, string packRule, string changename)
        {
            // The self-assignment keeps the SET clause valid so the optional columns can each be
            // appended with a leading comma.
            string sql = "UPDATE mes_main.dbo.rule_WoRuleBand SET workorder = workorder";
            if (changename == "smRule")
            {
                sql += " , CodingRule_SM = @smRule";
            }
            if (changename == "packRule")
            {
                sql += " , CodingRule_Pack = @packRule";
            }
            sql += " WHERE workorder = @workOrder";
            return Db.Ado.ExecuteCommand(sql, new { smRule = smRule, packRule = packRule, workOrder = workOrder }) > 0;
        }
    }
}
