/*
 * Reads iv rows by serial number and also runs arbitrary query text supplied by the caller.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class IvRepository : Repository<iv>, IIvRepository
    {
        public IvRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public List<iv> GetDataBySerialNbr(string serial_nbr)
        {
            return Db.Queryable<iv>().Where(s => s.serial_nbr == serial_nbr).ToList();
        }

        public List<dynamic> GetDataBySql(string sqlParam)
        {
            // The caller's SQL runs as given, with no parameters, and each row comes back as a
            // dynamic object.
            return Db.SqlQueryable<dynamic>(sqlParam).ToList();
        }
    }
}
