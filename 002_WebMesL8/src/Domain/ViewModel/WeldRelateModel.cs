/*
 * Declares two holders. CheckWeldData holds work order, status, process and product text. Lotdata
 * holds lot, batch, part and supplier text plus two doubles.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class CheckWeldData
    {
        public string workorder { get; set; }
        public string serial_status { get; set; }
        public string ProcessGroupId { get; set; }
        public string process_code { get; set; }
        public string process_idx { get; set; }
        public string product_code { get; set; }
        public string nextwksdesc { get; set; }
        public string nextprocessidx { get; set; }
    }

    public class Lotdata
    {
        public string lot_nbr { get; set; }
        public string orig_batch_nbr { get; set; }
        public string part_type { get; set; }
        public string bom_part_nbr { get; set; }
        /// <summary>
        /// lot_qty_remaining and serial_requirement are doubles, so fractional quantities are kept.
        /// </summary>
        public double lot_qty_remaining { get; set; }
        public double serial_requirement { get; set; }
        public string supplier_code { get; set; }
    }
}
