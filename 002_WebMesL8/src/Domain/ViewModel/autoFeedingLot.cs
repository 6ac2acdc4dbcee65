/*
 * Pairs a process code and part type with one pack_material_lot instance carried as insertLot.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Domain.ViewModel
{
    public class autoFeedingLot
    {
        public string process_code { get; set; }
        public string part_type { get; set; }
        public pack_material_lot insertLot { get; set; }
    }
}
