using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 车间表
    /// </summary>
    public interface IAreaRepository : IRepository<df_areas>
    {
        /// <summary>
        /// 根据 级别 获取 生产区间信息
        /// </summary>
        /// <returns></returns>
        List<df_areas> GetAreaForOption();
    }
}
