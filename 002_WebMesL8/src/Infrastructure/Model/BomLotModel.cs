/*
 * Carries a batch of part codes as a single string array.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class BomLotModel
    {
        public string[] PartCode { get; set; }
    }
}
