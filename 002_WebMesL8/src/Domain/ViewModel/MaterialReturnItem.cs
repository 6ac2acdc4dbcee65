/*
 * One material return line tied to a work order and a batch. backNum is text, so callers must
 * parse it before computing with it.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class MaterialReturnItem
    {
        public string workOrder { get; set; }
        public string batchNo { get; set; }
        public string materialCode { get; set; }
        public string materialDesc { get; set; }
        public string backNum { get; set; }
        public string unit { get; set; }
        public string partType { get; set; }
    }
}
