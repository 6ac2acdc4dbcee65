/*
 * Repository contract for PackCornerProtector records: a list per line, and a check that takes the
 * pack scan search model and returns an int instead of a bool.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IPackCornerProtectorRepository : IRepository<PackCornerProtector>
    {
        /// <summary>
        /// 获取包角纸提示表
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        List<PackCornerProtector> GetList(string line);

        /// <summary>
        /// 判断是否插入PackScanQty数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        int CheckInsertData(SearchPackMainModel model);
    }
}
