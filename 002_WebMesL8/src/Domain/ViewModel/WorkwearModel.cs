/*
 * Holds a station and a user, with serial and workwear numbers that start as empty text.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class WorkwearModel
    {
        public string wks_id { get; set; }
        public string user { get; set; }
        public string serial_nbr { get; set; } = "";
        public string workwear_nbr { get; set; } = "";
    }
}
