using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 功率等级表
    /// </summary>
    public interface IConfigPowerRepository : IRepository<config_power>
    {
        /// <summary>
        /// 获取功率等级表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<dynamic> GetPowerForSeparator(string workOrder);
    }
}
