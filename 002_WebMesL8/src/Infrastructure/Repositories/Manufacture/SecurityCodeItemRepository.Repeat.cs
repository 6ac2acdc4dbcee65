/*
 * Reads security_code_item rows through the Db query builder and writes one back; the query
 * filters by pool_key, plus serial_nbr for the single lookup, and sorting by aiid happens after
 * the rows are loaded.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class SecurityCodeItemRepository : Repository<security_code_item>, ISecurityCodeItemRepository
    {
        public SecurityCodeItemRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 查询所有二维码信息
        /// </summary>
        /// <returns></returns>
        public List<security_code_item> GetSecurityCodeInfo(string pool_key)
        {
            // The database applies only the pool_key filter; OrderBy on aiid runs in memory after
            // the first ToList.
            return Db.Queryable<security_code_item>().Where(s => s.pool_key == pool_key).ToList().OrderBy(s => s.aiid).ToList();
        }
        /// <summary>
        /// 查询二维码信息
        /// 根据sn
        /// </summary>
        /// <param name="pool_key"></param>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        public security_code_item GetSerialSecurityCodeInfo(string pool_key, string serial_nbr)
        {
            // When several rows share pool and serial number, the one with the lowest aiid is
            // returned; no match gives null.
            return Db.Queryable<security_code_item>().Where(s => s.pool_key == pool_key && s.serial_nbr == serial_nbr).ToList().OrderBy(s => s.aiid).ToList().FirstOrDefault();
        }
        /// <summary>
        /// 更新绑定时间
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool UpdateBindTime(security_code_item data)
        {
            // True when the update touches at least one row.
            return Db.Updateable(data).ExecuteCommand() > 0;
        }

    }
}
