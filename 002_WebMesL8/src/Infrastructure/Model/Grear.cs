/*
 * Pairs a power grade string with a current grade string.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class Grear
    {
        public string power_greade { get; set; }
        public string current_greade { get; set; }
    }

}
