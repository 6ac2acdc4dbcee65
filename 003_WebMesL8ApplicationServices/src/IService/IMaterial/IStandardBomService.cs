using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IMaterial
{
    /// <summary>
    /// 标准bom服务
    /// </summary>
    public interface IStandardBomService
    {
        /// <summary>
        /// 获取标准bom列表
        /// </summary>
        /// <returns></returns>
        List<master_part> GetBomIdList();

        /// <summary>
        /// 新增标准BOMId
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string AddBomId(AddBomIdModel model);

        /// <summary>
        /// 删除标准BOMId
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string DeleteBomId(DeleteBomIdModel model);

        /// <summary>
        /// 获取标准bomId详情
        /// </summary>
        /// <param name="bomId"></param>
        /// <returns></returns>
        List<object> GetBomIdDetailList(string bomId);

        /// <summary>
        /// 新增标准BOM详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string AddBomIdDetail(AddBomIdDetailModel model);

        /// <summary>
        /// 删除标准BOM详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string DeleteBomIdDetail(DeleteBomIdDetailModel model);

        /// <summary>
        /// 导入标准BOM详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string ImportBomIdDetail(ImportBomIdDetailModel model);

        /// <summary>
        /// 获取供应商列表
        /// </summary>
        /// <returns></returns>
        List<object> GetSupplierList();
    }
}
