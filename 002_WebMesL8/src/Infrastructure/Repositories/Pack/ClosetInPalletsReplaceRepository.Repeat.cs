/*
 * Repository for closetIn_pallets_replace rows; all data access comes from the inherited
 * Repository members and the shared unit of work.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// 入库检验替换托盘仓储存储类
    /// </summary>
    public class ClosetInPalletsReplaceRepository : Repository<closetIn_pallets_replace>,IClosetInPalletsReplaceRepository
    {
        public ClosetInPalletsReplaceRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
