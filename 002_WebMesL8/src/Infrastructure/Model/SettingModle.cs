/*
 * Holds one setting entry: a gear with Min and Max bounds, a type, value, ManagerData and
 * pallet_nbr.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class SettingModle
    {
        public string Gear { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public string ManagerData { get; set; }
        public string pallet_nbr { get; set; }

    }
}
