/*
 * Reads df_miscellaneous settings through one query on the repository's Db.
 */
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// 获取杂项设置列表
        /// </summary>
        /// <returns></returns>
        public List<df_miscellaneous> GetMiscellaneousList()
        {
            // Keeps only rows with active_flag 1 and applies no ordering; the list is empty when
            // nothing is active.
            return Db.Queryable<df_miscellaneous>().Where(it => it.active_flag == 1).ToList();
        }
    }
}
