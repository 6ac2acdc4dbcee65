/*
 * Returns the active df_miscellaneous rows through a single SqlSugar query.
 */
using Apewer;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class MiscellaneousRepository : Repository<df_miscellaneous>, IMiscellaneousRepository
    {
        public MiscellaneousRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        public List<df_miscellaneous> GetMiscellaneousList()
        {
            // Inactive rows are filtered out and no order is imposed on the rest.
            return Db.Queryable<df_miscellaneous>()
                .Where(it => it.active_flag == 1)
                .ToList();
        }
    }
}
