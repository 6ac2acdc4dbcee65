/*
 * Holds a single work order for a lookup, and separately a batch of work orders with one status
 * string.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class GetWoInfoModel
    {
        public string WorkOrder { get; set; }
    }

    public class DisWoModel
    {
        public string[] WorkOrderInfo { get; set; }

        public string Status { get; set; }
    }
}
