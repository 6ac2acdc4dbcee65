/*
 * Declares one lookup that returns wks_SerialSecurityCode_Log records for a workstation id.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    public interface ITripleBarcodeService
    {
        wks_SerialSecurityCode_Log[] QueryLatestRecord(string wksId);
    }
}
