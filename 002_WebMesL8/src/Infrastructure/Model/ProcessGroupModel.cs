/*
 * Links a product and area code to a process group and process type, with that type's name.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class ProcessGroupModel
    {
        public string ProductCode { get; set; }

        public string AreaCode { get; set; }

        public int ProcessGroupId { get; set; }

        public int ProcessTypeId { get; set; }

        public string ProcessTypeName { get; set; }
    }
}
