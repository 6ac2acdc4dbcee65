/*
 * Reads areas for selection lists, returning only rows whose active_flag is 1 as full df_areas
 * entities with no ordering applied. An empty list means no area is active.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 区域信息维护仓储
    /// </summary>
    public class AreaRepository : Repository<df_areas>, IAreaRepository
    {
        public AreaRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 获取区域列表
        /// </summary>
        /// <returns></returns>
        public List<df_areas> GetAreaForOption()
        {
            return Db.Queryable<df_areas>().Where(it => it.active_flag == 1).ToList();
        }
    }
}
