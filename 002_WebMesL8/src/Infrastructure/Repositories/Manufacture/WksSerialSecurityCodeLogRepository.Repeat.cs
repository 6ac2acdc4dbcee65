/*
 * Keeps a log that binds security codes to product serial numbers, using the unit of work's Db
 * client. For any one serial, the row with the newest create_date counts as its current code.
 * GetCode checks whether a code was already logged under a different serial. It returns that row
 * only while the code is still that serial's current one.
 */
using SqlSugar;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class WksSerialSecurityCodeLogRepository : Repository<wks_SerialSecurityCode_Log>, IWksSerialSecurityCodeLogRepository
    {
        public WksSerialSecurityCodeLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }



        public wks_SerialSecurityCode_Log GetInfo(string serial_nbr)
        {
            // SQL filters by serial, then all matching rows are sorted in memory and the newest is
            // taken. The result is null when the serial has no log rows.
            return Db.Queryable<wks_SerialSecurityCode_Log>().Where(s=>s.serial_nbr== serial_nbr).ToList().OrderByDescending(s=>s.create_date).FirstOrDefault();
        }

        public wks_SerialSecurityCode_Log GetCode(string serial_nbr, string securityCode)
        {
            // Finds the newest row that holds this code under any other serial. With no such row,
            // oldcode is null and null is returned.
            var codeList = Db.Queryable<wks_SerialSecurityCode_Log>().Where(s => s.SecurityCode==securityCode && s.serial_nbr != serial_nbr).ToList().OrderByDescending(x => x.create_date);
            var oldcode = codeList.FirstOrDefault();
            if (oldcode.NotNull())
            {
                // Reloads the other serial's history. It always contains oldcode itself, so id is
                // never null here.
                var newList = Db.Queryable<wks_SerialSecurityCode_Log>().Where(x => x.serial_nbr == oldcode.serial_nbr).ToList().OrderByDescending(s => s.create_date);
                var id = newList.FirstOrDefault();
                // Example: serial A logged code X, then A was logged again with code Y. A's newest
                // code is Y, not X, so a blank entity is returned instead of the A/X row.
                if(oldcode.SecurityCode != id.SecurityCode)
                {
                    return new wks_SerialSecurityCode_Log();
                }
            }
            return oldcode;
        }


        public bool Insert(wks_SerialSecurityCode_Log data)
        {
            // Saveable inserts or updates depending on whether the primary key already exists. It
            // returns true when at least one row changed.
            return Db.Saveable(data).ExecuteCommand() > 0;
        }
    }
}
