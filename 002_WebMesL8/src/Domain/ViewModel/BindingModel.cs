/*
 * Holds a lot number, a work order, a station id and a process code, with an integer serial count
 * and an integer shift type.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class BindingModel
    {
        public string LotNbr { set; get; }
        public string WorkOrder { set; get; }
        public int SerialCount { set; get; }
        public string WksId { set; get; }
        public string ProcessCode { set; get; }
        public int ShiftType { set; get; }

    }
}
