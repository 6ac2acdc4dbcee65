/*
 * Reads security_code_item rows through the Db query builder and writes one back; filtering
 * happens in the query and ordering by aiid happens in memory after loading.
 */
using Apewer;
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

        public List<security_code_item> GetSecurityCodeInfo(string pool_key)
        {

            // Only the pool_key filter reaches the database; sorting by aiid follows the ToList.
            return Db.Queryable<security_code_item>().Where(s => s.pool_key == pool_key).ToList().OrderBy(s => s.aiid).ToList();
        }

        public security_code_item GetSerialSecurityCodeInfo(string pool_key, string serial_nbr)
        {
            // Takes the lowest-aiid match, with null passed as the fallback to First.
            return Db.Queryable<security_code_item>().Where(s => s.pool_key == pool_key && s.serial_nbr == serial_nbr).ToList().OrderBy(s => s.aiid).First(default(security_code_item));
        }

        public bool UpdateBindTime(security_code_item data)
        {
            // True when the update reports at least one affected row.
            return Db.Updateable(data).ExecuteCommand() > 0;
        }
    }
}
