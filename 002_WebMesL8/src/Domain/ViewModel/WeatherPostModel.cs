/*
 * Holds a name and a whole-number temperature.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class WeatherPostModel
    {
        public string Name { get; set; }

        public int Temperature { get; set; }
    }
}
