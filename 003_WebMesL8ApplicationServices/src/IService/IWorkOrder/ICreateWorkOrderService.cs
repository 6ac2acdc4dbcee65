/*
 * Declares work-order administration. It covers listing, creating, copying, updating, deleting and
 * signing orders. It also covers manufacturing BOMs, material-return and stock-in checks, order
 * properties and code rules, material-out audits and batch lookup. Most commands return a string,
 * while the BOM-item members return void or the created config_bom_mfg.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IWorkOrder
{
    public interface ICreateWorkOrderService
    {
        /// <summary>
        /// Returns a PageItem wrapper, whereas GetWorkOrderList returns a bare list.
        /// </summary>
        PageItem<Object> GetWorkOrderPageList(WorkOrderModel model);
        List<object> GetWorkOrderList(GetWorkOrderModel model);
        New_WorkOrder_info GetWorkOrderByWo(string workOrder);
        string IsModifyPrd(string workOrder);
        string AddWorkOrder(AddWorkOrderModel model);
        string CopyWorkOrder(CopyWorkOrderModelNew model);
        string UpdateWorkOrder(UpdateWorkOrderModel model);
        string UpdateWorkOrderAboutNum(UpdateWorkOrderAboutNumModel model);
        string DeleteWorkOrder(DeleteWorkOrderModel model);
        /// <summary>
        /// Takes the same DeleteWorkOrderModel as DeleteWorkOrder.
        /// </summary>
        string SignOutWorkOrder(DeleteWorkOrderModel model);
        string SignWorkOrder(SignWorkOrderModel model);
        /// <summary>
        /// SignWorkOrderMultiple is the list counterpart of SignWorkOrder, with its own model type.
        /// </summary>
        string SignWorkOrderMultiple(SignWorkOrderMultipleModel model);
        string AddMBom(MBomModel model);
        string DeleteMBom(DeleteMBomModel model);
        string SaveMBom(SaveMBomModel model);
        /// <summary>
        /// SaveBackMaterial, CheckPackages, CheckMaterial and CheckMaterialJalvoria take the acting
        /// user name separately from the model.
        /// </summary>
        string SaveBackMaterial(BackMaterial model,string userName);
        string CheckPackages(PackageCheck model,string userName);
        List<PackagesBatch> GetPackages(string packages, string userName);
        string CheckMaterial(BackMaterial model, string userName);
        /// <summary>
        /// The Jalvoria members run parallel to the plain ones: CheckMaterialJalvoria beside
        /// CheckMaterial, and GetSaveBatchMaterialcheckJalvoria beside GetSaveBatchMaterialcheck;
        /// they return typed lists where the plain ones return objects.
        /// </summary>
        string CheckMaterialJalvoria(BackMaterial model, string userName);
        List<object> GetSaveApply();
        List<object> GetMaterialCheck();
        List<MaterialReturninfo> GetMaterialCheckJalvoria();
        List<ErpStockIninfo> GetErpStockInJalvoria();
        List<ErpStockInDetailInfo> GetErpStockInDetailJalvoria(string backNum);
        string CheckErpStockInJalvoria(ErpStockInJalvoria model, string userName);
        /// <summary>
        /// These queries are keyed by the backNum string; GetSaveLotMaterial also needs origid.
        /// </summary>
        List<object> GetSaveBatchMaterial(string backNum);
        List<object> GetSaveBatchMaterialcheck(string backNum);
        List<MaterialReturnItem> GetSaveBatchMaterialcheckJalvoria(string backNum);
        List<object> GetSaveLotMaterial(string backNum, string origid);
        #region 工单属性
        List<config_bom_mfg> GetMBom(string workOrder);
        List<Object> GetMBomMfg(string workOrder);
        List<Object> GetWorkOrderProperty(string workOrder);
        string SaveWorkOrderProperty(WoPropertyModel model);
        /// <summary>
        /// SaveWorkOrderProperty is overloaded to take either a WoPropertyModel or a plain list of
        /// WoProperty.
        /// </summary>
        string SaveWorkOrderProperty(List<WoProperty> list);
        #endregion
        string UpdateWorkOrderCodeRule(WoCodeRuleModel model);
        /// <summary>
        /// The serial and pallet code-rule updates take the acting user, but
        /// UpdateWorkOrderCodeRule does not.
        /// </summary>
        string UpdateSerialCodeRule(WoCodeRuleModel model,string user);
        string UpdatePalletCodeRule(WoCodeRuleModel model, string user);
        #region 工单属性设置
        List<object> GetWoAttributeData(string workOrder);
        List<object> getWoNamplateGradeData(string workOrder);
        string AddWoAttributeData(AddWoAttributeDataModel model);
        string AddWoNamplateGradeData(AddNPGradeDataModel model);
        /// <summary>
        /// Grade data is deleted by a string ID, while attribute data is deleted through a model.
        /// </summary>
        string DeleteWoNamplateGradeData(string ID);
        string DeleteWoAttributeData(DeleteWoAttributeDataModel model);
        string UpdateWoAttributeData(UpdateWoAttributeDataModel model);
        #endregion
        #region 材料出库审核
        /// <summary>
        /// msg is passed by ref, so the caller must assign it before the call and may read the
        /// updated text afterwards.
        /// </summary>
        List<RStockOutLogMain> getMaterialAuditList(ref string msg);
        string auditMaterialAudit(string key);
        /// <summary>
        /// Rejecting a detail takes the audit key plus an entrykey, where auditMaterialAudit takes
        /// only the key.
        /// </summary>
        string auditMaterialAuditDetailReject(string key,string entrykey);
        #endregion
        #region BOM 明细
        /// <summary>
        /// A BOM item is identified by workorder and part_nbr. Adding it returns the created
        /// config_bom_mfg, while deleting it and setting its supplier return nothing.
        /// </summary>
        config_bom_mfg AddMBomItem(string workorder,string part_nbr, string process_code);
        void DeleteMBomItem(string workorder, string part_nbr);
        void SetMBomSupplier(string workorder, string part_nbr, string supplier_code);
        #endregion
        #region 投料明细
        List<object> GetBatchesByMaterial(string workOrder, string material, string lineid);
        #endregion
    }
}
