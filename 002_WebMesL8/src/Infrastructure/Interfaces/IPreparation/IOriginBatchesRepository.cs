using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    /// <summary>
    /// 母体批次
    /// </summary>
    public interface IOriginBatchesRepository : IRepository<batches_OriginBatches>
    {
        /// <summary>
        /// 根据工单查询母体批次数据
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        List<dynamic> GetOriginByWo(GetOriginModel model, ref int total);

        /// <summary>
        /// 根据父母体批次查询子母体
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        List<dynamic> GetChild(GetChildModel model, ref int total);

        /// <summary>
        /// 获取材料批次列表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        List<dynamic> GetMaterialFormulaList(MaterialFormulaModel model, ref int total);

        /// <summary>
        /// 设置批次材料绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool SetMaterialLotBind(MaterialFormulaModel model);

        /// <summary>
        /// 设置批次材料解绑
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool SetMaterialLotUnBind(MaterialFormulaModel model);

        /// <summary>
        /// 设置批次材料SQ号
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        bool SetMaterialLotSqNo(List<MaterialFormulaModel> modelList);

        /// <summary>
        /// Sets the work order status from the order carried in the model; true means the change
        /// was saved.
        /// </summary>
        bool SetWorkOrderStatus(MaterialFormulaModel model);
        /// <summary>
        /// Returns the work orders offered as choices when picking an order for origin batches.
        /// </summary>
        List<dynamic> GetWorkOrderOptions();
        /// <summary>
        /// Lists the work orders that belong to the given area and production line.
        /// </summary>
        List<dynamic> GetWorkOrderList(string areaCode, string lineId);
        /// <summary>
        /// Adds one origin batch record and returns whether the insert succeeded.
        /// </summary>
        bool Insert(batches_OriginBatches data);
        /// <summary>
        /// 变更数量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool UpdateNumber(UpdateOriginModel model);
        /// <summary>
        /// Changes the lot quantity of an origin batch; the plain quantity change is handled by
        /// UpdateNumber.
        /// </summary>
        bool UpdateLotNumber(UpdateOriginModel model);
        /// <summary>
        /// Sets the quantity of one origin batch, found by its batch number, work order and part
        /// number.
        /// </summary>
        bool UpdateNumber(string origBatchNbr, decimal number, string workOrder, string partNbr);
        /// <summary>
        /// Updates the batch quantity from the model; run CheckRemainingQty first if the remaining
        /// quantity must be confirmed.
        /// </summary>
        bool UpdateBatchQty(UpdateBatchLotQty model);
        /// <summary>
        /// Checks the remaining quantity for the batch in the model; true means the check passed.
        /// </summary>
        bool CheckRemainingQty(UpdateBatchLotQty model);
        /// <summary>
        /// Updates the quantity on the origin batch itself, apart from UpdateBatchQty.
        /// </summary>
        bool UpdateOrgBatchQty(UpdateBatchLotQty model);

        /// <summary>
        /// 获取供应商原始批次
        /// </summary>
        /// <param name="workorder">工单</param>
        /// <param name="materialCode">物料编码</param>
        /// <param name="supplierCode">供应商编码</param>
        /// <returns></returns>
        List<batches_OriginBatches> GetOriginBySupplier(string workorder, string materialCode, string supplierCode);

        /// <summary>
        /// 获取原始批次
        /// </summary>
        /// <param name="workorder">工单</param>
        /// <param name="materialCode">物料编码</param>
        /// <returns></returns>
        List<batches_OriginBatches> GetOriginByMaterial(string workorder, string materialCode);

        /// <summary>
        /// 获取原始批次
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="materialCode"></param>
        /// <returns></returns>
        List<dynamic> GetOriginByMaterialDynamic(string workorder, string materialCode);

        /// <summary>
        /// 根据BATCH获取原始批次
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="batch"></param>
        /// <returns></returns>
        List<batches_OriginBatches> GetOriginBatchByBatch(string workorder, string batch);
    }
}
