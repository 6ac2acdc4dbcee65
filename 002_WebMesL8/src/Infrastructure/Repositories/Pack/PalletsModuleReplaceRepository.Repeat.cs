/*
 * Repository for pallets_module_replace rows that adds one lookup by original module serial number
 * to the inherited operations.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    public class PalletsModuleReplaceRepository : Repository<pallets_module_replace>, IPalletsModuleReplaceRepository
    {
        public PalletsModuleReplaceRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
      /// 根据原组件序列号获取组件替换记录
      /// </summary>
      /// <param name="org_serial"></param>
      /// <returns></returns>
        public List<pallets_module_replace> GetReplacementsByOrigSerial(string org_serial)
        {
            // WhereIF applies the filter only when org_serial is non-empty, so null or '' returns
            // every replacement record in the table.
            return Db.Queryable<pallets_module_replace>()
               .WhereIF(!string.IsNullOrEmpty(org_serial),s => s.ori_serial_nbr == org_serial)
               .ToList();
        }
    }
}
