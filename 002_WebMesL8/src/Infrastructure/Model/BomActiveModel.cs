/*
 * Carries a set of BOM part numbers with one active flag, plus a product code response.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class BomActiveModel
    {
        public string[] BomPartNbr { get; set; }

        public int ActiveFlag { get; set; }
    }

    public class responseMode
    {
        public string productCode { get; set; }
    }
}
