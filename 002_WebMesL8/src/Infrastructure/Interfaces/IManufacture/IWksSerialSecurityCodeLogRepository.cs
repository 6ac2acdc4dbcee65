/*
 * Adds serial security code log lookups by serial number alone or by serial number plus code, each
 * returning one record, and a bool-returning insert.
 */
#region using

using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface IWksSerialSecurityCodeLogRepository : IRepository<wks_SerialSecurityCode_Log>
    {
        wks_SerialSecurityCode_Log GetInfo(string serial_nbr);

        wks_SerialSecurityCode_Log GetCode(string serial_nbr, string securityCode);

        bool Insert(wks_SerialSecurityCode_Log data);
    }
}
