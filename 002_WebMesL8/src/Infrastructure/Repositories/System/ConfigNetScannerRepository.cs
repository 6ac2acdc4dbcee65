/*
 * Reads config_netscanner through the base Repository's Query helper and returns only rows with
 * _flag = 1, ordered by _created, as a ConfigNetScanner array.
 */
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 映射仓库
    /// </summary>
    public class ConfigNetScannerRepository : Repository, IConfigNetScannerRepository
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="uow">工作单元</param>
        public ConfigNetScannerRepository(IUnitOfWork uow) : base(uow)
        {
        }

        /// <summary>
        /// 列出所有实体对象
        /// </summary>
        /// <returns></returns>
        public ConfigNetScanner[] List()
        {
            // Earliest _created comes first. Rows whose _flag is not 1 are left out.
            var sql = "select * from config_netscanner where _flag = 1 order by _created";
            // Query maps each row to ConfigNetScanner.
            return Query<ConfigNetScanner>(sql);
        }
    }
}
