using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 电芯异常等级配置
    /// </summary>
    public interface ICellDefectDetailRepository : IRepository<cell_defect_detail>
    {
        /// <summary>
        /// 获取电芯异常等级配置表
        /// </summary>
        /// <param name="requst"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        List<cell_defect_detail> ListGetCellDefectInfo(CellDefecListResquest requst, string userName);
        /// <summary>
        /// 增改电芯异常等级
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        string OperateCellDefect(CellDefectAddOrEditRequest request, string userName);
        /// <summary>
        /// 删除电芯异常等级
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        string DeleteCellDefect(CellDefectDetailDeleteRequest request);
    }
}
