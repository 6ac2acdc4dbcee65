using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    /// <summary>
    /// Repository for the per-serial security code log; each serial can hold several rows, and the
    /// one with the newest create_date counts as current.
    /// </summary>
    public class WksSerialSecurityCodeLogRepository : Repository<wks_SerialSecurityCode_Log>, IWksSerialSecurityCodeLogRepository
    {
        public WksSerialSecurityCodeLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public wks_SerialSecurityCode_Log GetInfo(string serial_nbr)
        {
            // Rows are fetched before ordering, so the sort by create_date runs in memory. Null
            // when the serial has no rows.
            return Db.Queryable<wks_SerialSecurityCode_Log>().Where(s => s.serial_nbr == serial_nbr).ToList().OrderByDescending(s => s.create_date).FirstOrDefault();
        }

        /// <summary>
        /// Looks for the security code on a serial other than serial_nbr. Returns null when no
        /// other serial has it, an empty log object when that serial's latest code has since
        /// changed, or else the matching row.
        /// </summary>
        public wks_SerialSecurityCode_Log GetCode(string serial_nbr, string securityCode)
        {
            // When several other serials used this code, only the one with the newest create_date
            // is checked.
            var otherSerialLogs = Db.Queryable<wks_SerialSecurityCode_Log>().Where(s => s.SecurityCode == securityCode && s.serial_nbr != serial_nbr).ToList().OrderByDescending(x => x.create_date);
            var oldcode = otherSerialLogs.FirstOrDefault();
            if (oldcode.NotNull())
            {
                // newcode cannot be null here, because oldcode is itself a row of that serial.
                var newcode = Db.Queryable<wks_SerialSecurityCode_Log>().Where(x => x.serial_nbr == oldcode.serial_nbr).ToList().OrderByDescending(s => s.create_date).FirstOrDefault();
                // An empty object, not null, tells the caller the code was used before but has
                // been replaced, so it is no longer held by that serial.
                if (oldcode.SecurityCode != newcode.SecurityCode)
                {
                    return new wks_SerialSecurityCode_Log();
                }
            }
            return oldcode;
        }

        public bool Insert(wks_SerialSecurityCode_Log data)
        {
            // Saveable inserts or updates, depending on whether the row already exists.
            var n = Db.Saveable(data).ExecuteCommand();
            return n > 0;
        }
    }
}
