/*
 * Declares one call that maps a serial number and a line to a string.
 */
namespace WebMes_L8.Application.Services.IService.IEL
{
    public interface ISerchPackService
    {
        string SetBarcodeInfo(string SerialNum, string Line);
    }
}
