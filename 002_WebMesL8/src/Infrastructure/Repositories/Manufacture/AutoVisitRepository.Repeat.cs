/*
 * Reads AutoVisit rows for one workstation in id-ordered pages, choosing one of four queries by
 * which of afterId and beforeId are positive; every branch returns rows sorted by ascending id.
 */
using System;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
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
            // Only wksId is validated; zero or negative ids just select a different branch.
            if (wksId.IsEmpty()) throw new ArgumentNullException(nameof(wksId), "Parameter wksId cannot be null.");
            wksId = Escape(wksId);

            string sql;

            // 前后都指定ID进行查询
            if (beforeId > 0 && afterId > 0)
            {
                // Both bounds set gives an exclusive window with no 100-row cap, e.g. afterId 10
                // and beforeId 15 returns ids 11 to 14.
                sql = $"select * from {Table} where id < {beforeId} and id > {afterId} and wks_id = '{wksId}' order by id";
                return Query<AutoVisit>(sql);
            }

            // ID向前查询
            if (beforeId > 0)
            {
                // The inner query takes the 100 ids nearest below beforeId, newest first, and the
                // outer query puts them back in ascending order.
                sql = $"select * from (select top 100 * from {Table} where id < {beforeId} and wks_id = '{wksId}' order by id desc) x order by x.id";
                return Query<AutoVisit>(sql);
            }

            // ID向后查询
            if (afterId > 0)
            {
                sql = $"select top 100 * from {Table} where id > {afterId} and wks_id = '{wksId}' order by id";
                return Query<AutoVisit>(sql);
            }

            // 常规查询
            sql = $"select * from (select top 100 * from {Table} where wks_id = '{wksId}' order by id desc) x order by x.id";
            // With no bound, the newest 100 rows are fetched and reversed to ascending.
            return Query<AutoVisit>(sql);
        }
  
    }
}
