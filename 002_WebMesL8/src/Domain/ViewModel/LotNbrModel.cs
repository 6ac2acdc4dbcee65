/*
 * Row that pairs a lot number with its original batch number, cell power and supplier description,
 * keyed by an integer Id.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class LotNbrModel
    {
        public int Id { get; set; }
        public string Orig_Batch_Nbr { get; set; }
        public string lot_nbr { get; set; }
        public string cell_power { get; set; }
        public string supplier_desc { get; set; }
    }
}
