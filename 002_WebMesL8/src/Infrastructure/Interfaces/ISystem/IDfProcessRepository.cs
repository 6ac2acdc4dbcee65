using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 工艺路线表
    /// </summary>
    public interface IDfProcessRepository : IRepository<df_processes>
    {
        /// <summary>
        /// 获取工艺路线
        /// </summary>
        /// <returns></returns>
        List<df_processes> GetProcessesOption();
        /// <summary>
        /// 获取工艺路线
        /// </summary>
        /// <returns></returns>
        List<dynamic> GetProcessesOptionByAreaCodeForQTime(string areaCode);
    }
}
