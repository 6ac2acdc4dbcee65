using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;
namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// PLC设置接口
    /// </summary>
    public interface IConfigPlcSettingsRepository : IRepository
    {
        /// <summary>
        /// 读取PLC集合
        /// </summary>
        /// <returns></returns>
        config_workstation_plc[] List();
    }
}
