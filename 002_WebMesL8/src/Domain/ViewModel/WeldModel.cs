/*
 * Carries the first and last serial, class time, station, shift type, process code, class type
 * name and operation info, all as strings.
 */
namespace WebMes_L8.Domain.ViewModel
{
     public class WeldModel
    {
        public string FirstSerial { get; set; }
        public string LastSerial { get; set; }
        public string ClassTime { get; set; }
        public string WksId { set; get; }
        public string ShiftType { set; get; }
        public string ProcessCode { set; get; }
        public string ClassTypeName { set; get; }

        public string OperationInfo { set; get; }
    }
}
