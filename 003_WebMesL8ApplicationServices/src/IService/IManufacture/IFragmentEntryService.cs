using System.IO;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    /// <summary>
    /// 碎片录入处理接口
    /// </summary>
    public interface IFragmentEntryService
    {
        /// <summary>
        /// 获取电池片信息选项数据
        /// </summary>
        /// <returns></returns>
        FragmentEntryCellInfo GetCellSuppliers();

        /// <summary>
        /// 导入选择的文件
        /// </summary>
        /// <param name="stream">选择的文件流</param>
        /// <returns>文件中的数据记录</returns>
        FragmentResponseModel hadleImportFile(Stream stream);

        /// <summary>
        /// 搜索碎片
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        FragmentResponseModel FragmentQuery(FragmentQueryRequestModel model);

        /// <summary>
        /// 执行碎片入库
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string PutFragment(DefectFragmentImportRequestModel model);
    }
}
