/*
 * Reads and writes rfid_burn_log rows in mes_level2_iface: the whole log in api_time order, and
 * single-record saves.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class RfidBurnLogRepository : Repository<rfid_burn_log>, IRfidBurnLogRepository
    {
        public RfidBurnLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<rfid_burn_log> ListGetRfidBurnInfo()
        {
            // Returns the oldest api_time first, reading the whole table with no row cap.
            var sql = "select * from mes_level2_iface.dbo.rfid_burn_log order by api_time ";

            return Db.SqlQueryable<rfid_burn_log>(sql).ToList();
        }

        public bool Insert(rfid_burn_log data)
        {
            // Saveable inserts the record or updates the row with the same primary key. The result
            // is true when a row was affected.
            return Db.Saveable(data).ExecuteCommand() > 0;
        }
    }
}
