/*
 * Reads RFID burn log entries and inserts a single new entry, reporting success as bool.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    public interface IRfidBurnLogRepository : IRepository<rfid_burn_log>
    {
        List<rfid_burn_log> ListGetRfidBurnInfo();

        bool Insert(rfid_burn_log data);
    }
}
