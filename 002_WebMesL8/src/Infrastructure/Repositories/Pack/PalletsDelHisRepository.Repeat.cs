/*
 * Repository for the pallets_del_his table; it adds nothing to the inherited Repository members
 * and only passes the unit of work on.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// 托盘入库记录历史表
    /// </summary>
    public class PalletsDelHisRepository : Repository<pallets_del_his>, IPalletsDelHisRepository
    {
        public PalletsDelHisRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
    }
}
