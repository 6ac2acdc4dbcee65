using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IPreparation
{
    /// <summary>
    /// 物料备料服务
    /// </summary>
    public interface IMaterialIssueService
    {
        /// <summary>
        /// 获取工单信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        PageItem<object> GetWoPage(GetWoForIssueModel model);
        /// <summary>
        /// 获取工作站选项
        /// </summary>
        /// <returns></returns>
        List<object> GetWorkStationOption();
        /// <summary>
        /// 获取工作站点
        /// </summary>
        /// <param name="areaCode">线体</param>
        /// <param name="lineId">组</param>
        /// <returns></returns>
        List<ProcessModel> GetWorkStationList(string areaCode,string lineId);

        /// <summary>
        /// AGV叫料纸
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="wksId"></param>
        /// <param name="lineId"></param>
        /// <param name="agvCode"></param>
        /// <returns></returns>
        List<LotNbrModel> GetCallPackMaterialLot(string areaCode,string wksId, string lineId, string agvCode, string workOrder);

        /// <summary>
        /// Sets the AGV status and task ID for the material lot with the given id.
        /// </summary>
        int UpdateMaterialLotAgvStatus(int id, int status, string taskId);
        /// <summary>
        /// 获取工作站选项
        /// </summary>
        /// <returns></returns>
        List<object> GetWorkStationOptionDc();
        /// <summary>
        /// 获取来源分页列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        PageItem<object> GetOriginPage(GetOriginModel model);
        /// <summary>
        /// 获取来源属性分页列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        PageItem<object> GetIssueAttrPage(GetIssueAttrModel model);
        /// <summary>
        /// 获取子源分页列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        PageItem<object> GetChildPage(GetChildModel model);

        /// <summary>
        /// Paged material formula list.
        /// </summary>
        PageItem<object> GetMaterialFormulaList(MaterialFormulaModel model);

        /// <summary>
        /// 获取工单
        /// </summary>
        /// <returns></returns>
        List<object> GetWorkOrderOptions();

        /// <summary>
        /// 获取工单列表
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="lineId"></param>
        /// <returns></returns>
        List<object> GetWorkOrderList(string areaCode, string lineId);

        /// <summary>
        /// 锡带-锡带批次绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string SetMaterialLotBind(MaterialFormulaModel model);

        /// <summary>
        /// 锡带-锡带槽号解除绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string SetMaterialLotUnBind(MaterialFormulaModel model);

        /// <summary>
        /// 批量保存锡带批次排序号
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        string SetMaterialLotSqNo(List<MaterialFormulaModel> modelList);

        /// <summary>
        /// 设置工单状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string SetWorkOrderStatus(MaterialFormulaModel model);

        /// <summary>
        /// Paged child attribute list.
        /// </summary>
        PageItem<object> GetChildAttrPage(GetChildAttrModel model);

        /// <summary>
        /// 根据工单获取零件条码列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        List<object> GetBomPartNbrOption(string workOrder);

        /// <summary>
        /// 获取零件类型
        /// </summary>
        /// <returns></returns>
        List<df_part_type> GetPartTypeOption();

        /// <summary>
        /// 获取单位
        /// </summary>
        /// <returns></returns>
        List<object> GetUomOption();

        /// <summary>
        /// 创建单个来源
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string CreateOrigin(CreateOriginModel model, string user);

        /// <summary>
        /// 修改来源料号数量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string UpdateOriginNumber(UpdateOriginModel model);

        /// <summary>
        /// 更新批量锡带数量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string UpdateBatchLotQty(UpdateBatchLotQty model);

        /// <summary>
        /// 保存属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string SaveAttr(SaveAttrModel model, string user);

        /// <summary>
        /// 保存子料属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string SaveChildAttr(SaveAttrModel model, string user);

        /// <summary>
        /// 批量导入子料属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string ImportChildAttr(SaveAttrModel model, string user);

        /// <summary>
        /// 批量导入物料属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string ImportMaterialAttr(SaveMaterialAttrModel model, string user);


        /// <summary>
        /// Lists all suppliers.
        /// </summary>
        List<object> GetAllSupplier();


        /// <summary>
        /// 去皮
        /// </summary>
        /// <param name="item"></param>
        /// <param name="user"></param>
        void Partial(PartialModel item, string user);

        /// <summary>
        /// 批次去皮
        /// </summary>
        /// <param name="items"></param>
        /// <param name="user"></param>
        void Partial(PartialModel[] items, string user);

        /// <summary>
        /// 合并
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>

        string Union(UnionModel model, string user);

        /// <summary>
        /// 通过批次号获取物料批次信息
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <returns></returns>
        object GetMaterialLotByLotNbr(string lotNbr, string workorder);

        /// <summary>
        /// 报废
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string DestroyByLotNbr(string lotNbr, string user, string workorder);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="user"></param>
        void DeleteLotNbr(string lotNbr, string user, string workorder);


        /// <summary>
        /// 隐藏
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string HideLotNbr(string lotNbr, string user, string workorder);

        /// <summary>
        /// 物料自动投料
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string AutoFeeding(AutoFeedingModel model, string user);

        /// <summary>
        /// 从将托盘上的物料还库中
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string ReturnMaterial(AutoFeedingModel model, string user);

        /// <summary>
        /// 载入绑锡带机
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        string LoadingMaterial(AutoFeedingModel model, string user);
    }
}
