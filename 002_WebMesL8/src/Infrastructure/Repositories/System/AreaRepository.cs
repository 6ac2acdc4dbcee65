using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// Supplies area choices for selection lists.
    /// </summary>
    public class AreaRepository : Repository<df_areas>,IAreaRepository
    {
        public AreaRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 用于Area 选择项
        /// </summary>
        /// <returns></returns>
        public List<df_areas> GetAreaForOption()
        {
            // Only areas with active_flag 1 are offered; inactive areas stay in the table but drop
            // out of the options.
            return Db.Queryable<df_areas>()
                .Where(it=>it.active_flag==1)
                .ToList();
        }
    }
}
