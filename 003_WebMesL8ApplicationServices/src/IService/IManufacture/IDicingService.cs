using System.Collections.Generic;
using System.IO;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    /// <summary>
    /// 划片入库服务
    /// </summary>
    public interface IDicingService
    {
        /// <summary>
        /// 划片入库
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string DicingInfoAddHS(DicingInfoModel model);
        /// <summary>
        /// 划片删除服务
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string DicingInfoDeleteHS(string key);
        /// <summary>
        /// 划片修改服务
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string DicingInfoEditHS(DicingEditModel model);
        /// <summary>
        /// 划片查询服务HS
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        List<DicingInfoResposne> DicingInfoQueryHS(string begin, string end);
        /// <summary>
        /// 文件导入
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        string HandleFileImput(Stream stream);


    }
}
