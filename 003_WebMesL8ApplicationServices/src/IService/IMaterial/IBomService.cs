using System.Collections.Generic;
using System.Net.Http;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Application.Services.IService.IMaterial
{
    /// <summary>
    /// bom服务
    /// </summary>
    public interface IBomService
    {
        /// <summary>
        /// 获取bom分组树形
        /// </summary>
        /// <returns></returns>
        List<TreeData> GetBomGroupTree();

        /// <summary>
        /// 添加bom分组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddBomGroup(BomGroupModel model);

        /// <summary>
        /// 修改bom分组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateBomGroup(BomGroupModel model);


        /// <summary>
        /// 删除bom分组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteBomGroup(BomGroupLotModel model);
        /// <summary>
        /// bom/获取母件列表
        /// </summary>
        /// <returns></returns>
        PageItem<object> GetMasterPartPageList(BomSearchModel model);
        /// <summary>
        /// bom/新增bom
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string AddMasterPart(BomModel model);

        /// <summary>
        /// bom/新增bom
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string AddMasterPartLot(BomLotAddModel model);
        /// <summary>
        /// bom/新增bom
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string AddMasterPartLotOptimizing(BomLotAddModel model);
        /// <summary>
        /// bom/修改bom
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string UpdateMasterPart(BomModel model);
        /// <summary>
        /// bom/删除bom
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string DeleteMasterPart(BomLotModel model);
        /// <summary>
        /// bom/导出母件bom
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        HttpResponseMessage DownloadMasterPart(BomSearchModel model);

        /// <summary>
        /// bom/激活选择的bom
        /// </summary>
        /// <returns></returns>
        string UpdateActiveFlag(BomActiveModel model);
    }
}
