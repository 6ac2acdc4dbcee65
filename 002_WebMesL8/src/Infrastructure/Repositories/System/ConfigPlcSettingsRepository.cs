/*
 * Loads config_workstation_plc rows whose _flag is 1 and returns them as an array through the base
 * Repository's Query helper.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// PLC设置仓库
    /// </summary>
    public class ConfigPlcSettingsRepository : Repository, IConfigPlcSettingsRepository
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="uow">工作单元</param>
        public ConfigPlcSettingsRepository(IUnitOfWork uow) : base(uow)
        {
        }

        /// <summary>
        /// 列出所有实体对象
        /// </summary>
        /// <returns></returns>
        public config_workstation_plc[] List()
        {
            // Rows with any other _flag are skipped. The query has no ordering, so the array order
            // is not fixed.
            var sql = "select * from config_workstation_plc where _flag = 1";
            return Query<config_workstation_plc>(sql);
        }
    }
}
