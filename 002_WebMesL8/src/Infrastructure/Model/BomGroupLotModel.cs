/*
 * Carries a batch of part type strings in one array.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class BomGroupLotModel
    {
        public string[] PartType { get; set; }
    }
}
