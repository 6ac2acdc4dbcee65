using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class TraceComponnetEqpparaRepository : Repository<trace_componnet_eqppara>, ITraceComponnetEqpparaRepository
    {
        public TraceComponnetEqpparaRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns every parameter row recorded for the workstation, in no set order, or an empty
        /// list if there are none.
        /// </summary>
        public List<trace_componnet_eqppara> GetCheckDataByWks(string wksId)
        {
            return base.Db.Queryable<trace_componnet_eqppara>().Where(it => it.wks_id == wksId)
                .ToList();
        }

        /// <summary>
        /// Runs the given text as raw SQL with no parameters and returns the affected row count.
        /// </summary>
        public int InsertBySql(string sql)
        {
            return base.Db.Ado.ExecuteCommand(sql);
        }
    }
}
