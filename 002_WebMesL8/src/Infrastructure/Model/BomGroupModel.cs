/*
 * Describes one part type by its PartType, Desc, Uom and ManagerType strings.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class BomGroupModel
    {
        public string PartType { get; set; }

        public string Desc { get; set; }

        public string Uom { get; set; }

        public string ManagerType { get; set; }
    }
}
