/*
 * Wraps an array of entries, each assigning a product code and area code to a process type and
 * group id.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class ProcessGroupLotModel
    {
        public ProductProcessModel[] ProductProcess { get; set; }
    }

    public class ProductProcessModel
    {
        public string ProductCode { get; set; }

        public string AreaCode { get; set; }

        public int ProcessTypeId { get; set; }

        public int ProcessGroupId { get; set; }
    }
}
