/*
 * Appends product configuration log entries to config_products_log; Insert writes one entity and
 * returns the affected row count.
 */
using WebMes_L8.Infrastructure.Enum;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    /// <summary>
    /// 产品配置日志仓储
    /// </summary>
    public class CfgProductLogRepository : Repository<config_products_log>, ICfgProductLogRepository
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="unitOfWork">工作单元</param>
        public CfgProductLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="model">产品配置日志实体模型</param>
        /// <returns></returns>
        public int Insert(config_products_log model)
        {
            // Log rows are only added here, never changed or removed.
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }
    }
}
