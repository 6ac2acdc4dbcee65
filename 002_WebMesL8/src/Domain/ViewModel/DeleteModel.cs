/*
 * Names one lot, station, process and work order, all by string, in a single delete request.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class DeleteModel
    {
        public string LotNbr { get; set; }

        public string WksId { get; set; }

        public string ProcessCode { get; set; }

        public string WorkOrder { get; set; }
    }
}
