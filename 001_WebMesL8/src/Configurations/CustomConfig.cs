/*
 * Keeps one integer per instance, starting at 0, which Set replaces and Get returns.
 */
namespace WebMes_L8.Configurations
{
    public interface ICustomConfig
    {
        int Get();
        void Set(int i);
    }
    
    /// <summary>
    /// 自定义配置，作为测试通道
    /// </summary>
    public class CustomConfig : ICustomConfig
    {
        private int _i = 0;
        /// <summary>
        /// 获取属性
        /// </summary>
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
