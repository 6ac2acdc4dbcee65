/*
 * Wraps an array of entries, each pairing a work order and product code with one BOM part number.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class EBomLotModel
    {
        public UniqueEBomLot[]  EBomLot { get; set; }
    }

    public class UniqueEBomLot
    {
        public string WorkOrder { get; set; }
        public string ProductCode { get; set; }
        public string BomPartNbr { get; set; }
    }

}
