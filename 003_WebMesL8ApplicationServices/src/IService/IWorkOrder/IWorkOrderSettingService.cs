using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IWorkOrder
{
    /// <summary>
    /// Work order settings, pack conditions, code-rule details, nameplate printing and workstation
    /// assignment.
    /// </summary>
    public interface IWorkOrderSettingService
    {
        List<Object> GetSettingData(GetWoSettingModel model);
        List<Object> GetSettingData(string workOrder);
        string AddSettingData(AddWoSettingModel model);
        string DeleteSettingData(DelWoSettingModel model);
        #region 工单包装条件
        List<WoPackCondition> GetWoPackCondition(string workOrder);
        string UpdateWoPackCondition(UpdateWoPackConditionModel model);
        string DeleteWoPackCondition(string workOrder);
        #endregion
        #region 工单生成规则
        List<Object> GetRuleDetailList2(string codeRule);
        /// <summary>
        /// Each rule-detail overload takes a different set of context; the area info and, in one
        /// overload, the work order record are passed in by the caller.
        /// </summary>
        List<object> GetRuleDetailList3(string codeRule, string areaCode, df_areas areaCodeInfo, string saleorderType,
            string workType, string startTime);
        List<Object> GetRuleDetailList(string codeRule, string workOrder, string type);
        List<Object> GetRuleDetailList2(string codeRule, string workOrder, string type, df_areas areaCodeInfo,
            New_WorkOrder_info workorderInfo);
        string UpdateRuleDetail(UpdateCodeRuleDetailModel model);
        string UpdateRuleDetailNew(UpdateCodeRuleDetailNewModel model);
        #endregion
        #region 铭牌打印设置
        List<Object> GetList();
        List<Object> GetDetailList(string model);
        /// <summary>
        /// Unlike the other members, returns an int result rather than a message string.
        /// </summary>
        int AddTWOData(config_transfer_wo model);
        string UpdateData(config_transfer_wo model);
        string DelData(config_transfer_wo model);
        List<object> GetWorkOrderList();
        List<Object> GetNamePlatePower(string workOrder);
        string UpdateNampeplatPowerGrade(UpdateNamePlatePowernModel model);
        string AddNameplateModel(List<NampeplatModel> list);
        string UpdateNampeplatLabel(string workorder, string label);
        string UpdateBorderLabel(string workorder, string label);
        List<Object> GetNampeplateLabel(string workOrder);
        List<Object> GetNameplateTemplateCode();
        bool AddNameplateTemplateCode(string system_nmber, string description);
        bool AddNamePlateModle(List<nameplateTemplateModel> model);
        bool DeleteNameplateTemplateCode(string system_number);
        /// <summary>
        /// Entries arrive as untyped objects, so the shape must match what the implementation
        /// reads.
        /// </summary>
        bool DeleteNamePlateModle(List<object> list);
        List<Object> GetNamePlateModle(string workOrder);

        /// <summary>
        /// Returns a single string for the work order, where GetNamePlateModle returns a list.
        /// </summary>
        string GetNamePlateModleNow(string workOrder);
        #endregion
        #region 分配工作站
        List<distributeWksByWo> GetdistributeWksByWo(string workorder);
        List<config_workstation> GetdistributeWks();
        string SavedistributeWks(distributeWksByWo model);
        string DeletedistributeWks(int Id);
        #endregion

        #region 铭牌参数复制
        /// <summary>
        /// Copies nameplate settings from the reference work order into workorder, recording
        /// username.
        /// </summary>
        string CopyNamePlateModleSetting(string workorder, string reference,string username);
        #endregion
    }
}
