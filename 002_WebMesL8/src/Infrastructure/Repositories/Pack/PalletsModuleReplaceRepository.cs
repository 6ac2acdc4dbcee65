using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for module swap records between pallets.
    /// </summary>
    public class PalletsModuleReplaceRepository : Repository<pallets_module_replace>, IPalletsModuleReplaceRepository
    {
        public PalletsModuleReplaceRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据调换源条码获取实体信息
        /// </summary>
        /// <param name="org_serial"></param>
        /// <returns></returns>
        public List<pallets_module_replace> GetReplacementsByOrigSerial(string org_serial)
        {
            // A null or empty org_serial drops the filter and returns every swap record.
            return Db.Queryable<pallets_module_replace>().WhereIF(!string.IsNullOrEmpty(org_serial), s => s.ori_serial_nbr == org_serial).ToList();
        }
    }
}
