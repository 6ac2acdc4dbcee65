/*
 * Reads AutoVisit rows for one workstation in id-ordered pages, binding the workstation id as
 * @wksid and choosing one of four queries by which of afterId and beforeId are positive; every
 * branch returns ascending ids.
 */
using Apewer;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.MesMain;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class AutoVisitRepository : Repository<AutoVisit>, IAutoVisitRepository
    {
        public AutoVisitRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public AutoVisit[] QueryById(string wksId, int afterId, int beforeId)
        {
            if (wksId.IsEmpty()) throw new ArgumentNullException(nameof(wksId), $"Parameter {nameof(wksId)} cannot be null.");
            var conditions = new Dictionary<string, object>() { { "@wksid", wksId } };
            // The ids are ints and go straight into the SQL text; only the workstation id travels
            // as a parameter.
            if (beforeId > 0 && afterId > 0)
            {
                // Both bounds give an exclusive, uncapped window, e.g. afterId 10 and beforeId 15
                // yields ids 11 to 14.
                string sql = $"select * from {Table} where id < {beforeId} and id > {afterId} and wks_id = @wksid order by id";
                return Query<AutoVisit>(sql, conditions);
            }
            if (beforeId > 0)
            {
                // With only beforeId, the 100 rows just below it are fetched newest first, then
                // re-sorted ascending by the outer select.
                string sql = $"select * from (select top 100 * from {Table} where id < {beforeId} and wks_id = @wksid order by id desc) x order by x.id";
                return Query<AutoVisit>(sql, conditions);
            }
            if (afterId > 0)
            {
                // With only afterId, the next 100 rows above it come back already ascending.
                string sql = $"select top 100 * from {Table} where id > {afterId} and wks_id = @wksid order by id";
                return Query<AutoVisit>(sql, conditions);
            }
            {
                string sql = $"select * from (select top 100 * from {Table} where wks_id = @wksid order by id desc) x order by x.id";
                return Query<AutoVisit>(sql, conditions);
            }
        }
    }
}
