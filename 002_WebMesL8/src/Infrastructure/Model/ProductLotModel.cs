/*
 * Applies one operator and one integer state to several product codes.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class ProductLotModel
    {
        public string[] ProductCode { get; set; }

        public string Operator { get; set; }

        public int State { get; set; }
    }
}
