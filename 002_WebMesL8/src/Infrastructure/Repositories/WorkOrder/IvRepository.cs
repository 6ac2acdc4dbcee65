/*
 * Reads iv rows by serial number, runs caller-supplied query text, and reports a serial's latest
 * workstation visit type from trace_workstation_visit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class IvRepository: Repository<iv>, IIvRepository
    {
        public IvRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<iv> GetDataBySerialNbr(string serial_nbr) {
            return Db.Queryable<iv>().Where(s => s.serial_nbr == serial_nbr).ToList();
        }

        public List<object> GetDataBySql(string sqlParam)
        {
            // The SQL text runs unchanged and without parameters.
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }


        public string GetLastStatus(string serial)
        {
            // Sorts the serial's visits newest first and keeps the first. The null-conditional
            // yields null for visit_type when First() returns no row object.
            return Db.Queryable<trace_workstation_visit>().Where(it => it.serial_nbr == serial)
                .OrderBy(it => it.wks_visit_date, SqlSugar.OrderByType.Desc).First()?.visit_type;
        }
    }
}
