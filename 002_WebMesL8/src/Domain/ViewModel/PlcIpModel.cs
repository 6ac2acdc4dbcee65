/*
 * Holds two address strings, plc_ip and scanner_ip, with no format checks.
 */
namespace WebMes_L8.Domain.ViewModel
{
     public class PlcIpModel
    {
        public string plc_ip { get; set; }

        public string scanner_ip { get; set; }
    }
}
