using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class SeparatorRrequestLogRepository : Repository<separator_request_log>, ISeparatorRrequestLogRepository
    {
        public SeparatorRrequestLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Writes to the mes_level2_iface database instead of the unit-of-work connection, so the
        /// insert sits outside any transaction the unit of work holds.
        /// </summary>
        public string Addlog(separator_request_log log)
        {
            using (IDbClient db = NewSource())
            {
                // The database switch must come before the insert, or the row goes to the client's
                // default database.
                db.Change("mes_level2_iface");
                return db.Insert(log, null, true);
            }
        }
    }
}
