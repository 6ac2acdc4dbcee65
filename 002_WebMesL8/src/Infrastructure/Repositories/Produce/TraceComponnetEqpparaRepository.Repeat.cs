/*
 * Reads and writes rows of trace_componnet_eqppara through the Db object inherited from the
 * Repository base class, which receives the injected unit of work. One method loads every row
 * recorded at a workstation. The other runs caller-built SQL text directly.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    /// <inheritdoc cref="ITraceComponnetEqpparaRepository" />
    public class TraceComponnetEqpparaRepository : Repository<trace_componnet_eqppara>, ITraceComponnetEqpparaRepository
    {
        public TraceComponnetEqpparaRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// Filters only on wks_id, with no date bound, order or row limit, so every row ever
        /// recorded for the workstation is loaded. An unknown id gives an empty list.
        /// </summary>
        public List<trace_componnet_eqppara> GetCheckDataByWks(string wksId)
        {
            return Db.Queryable<trace_componnet_eqppara>().Where(it => it.wks_id == wksId).ToList();
        }

        /// <summary>
        /// 通过sql插入
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int InsertBySql(string sql) {
            // Runs the text exactly as given and returns the affected-row count the database
            // reports. No parameters are bound, so any values must already be written into the
            // text.
            return Db.Ado.ExecuteCommand(sql);
        }
    }
}
