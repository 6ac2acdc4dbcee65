using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository for IV test data.
    /// </summary>
    public interface IIvRepository : IRepository<iv>
    {
        /// <summary>
        /// 获取IV数据
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        List<iv> GetDataBySerialNbr(string serial_nbr);

        /// <summary>
        /// IV返回数据
        /// 传过来sql参数
        /// sql = "SELECT serial_nbr FROM iv	WHERE serial_nbr IN (@serials) GROUP BY serial_nbr HAVING Count(*) > 1";
        /// 返回iv
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        List<object> GetDataBySql(string sqlParam);

        /// <summary>
        /// 组件最近一次过站的过站类型
        /// </summary>
        string GetLastStatus(string serial);
    }
}
