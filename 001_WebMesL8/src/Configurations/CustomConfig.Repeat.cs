/*
 * Keeps one integer in memory. Get returns the value last passed to Set, or zero before any Set.
 */
namespace WebMes_L8.Configurations
{
    public class CustomConfig : ICustomConfig
    {
        private int _i;

        public int Get()
        {
            return _i;
        }

        public void Set(int i)
        {
            _i = i;
        }
    }
}
