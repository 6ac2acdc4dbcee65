/*
 * Repository contract for WoSettingOption records. It adds lookups by option type, the fixed
 * dropdown options of work orders (for one work order or for all), and deletion by id.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    public interface IWoSettingOptionRepository : IRepository<WoSettingOption>
    {
        List<WoSettingOption> GetWoSettingOption(string type);
        List<SettingOption> GetFixSettingOption(string workorder); //包含工单表固有属性选项

        List<SettingOption> GetFixSettingOptionWo();//获取所有工单固有下拉选项

        bool DelWoSettingOption(int id);

        /// <summary>
        /// 选项类型的值；未设置时 Value 为空
        /// </summary>
        WoSettingOption GetValue(string type);
    }
}
