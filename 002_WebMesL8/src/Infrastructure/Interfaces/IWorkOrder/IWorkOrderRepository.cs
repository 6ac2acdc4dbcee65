/*
 * Declares data access for work orders on top of the generic repository for wo_mfg. It adds
 * lookups by area, product, process group or work order number, plus writes for orders, status,
 * properties and serial state. It also exposes code-rule, sequence and serial-range queries used
 * for barcode and pallet numbering. Paged queries return one page of rows and report the overall
 * count through a ref parameter.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IWorkOrderRepository : IRepository<wo_mfg>
    {
        List<wo_mfg> GetWoListWithProductAndArea(string productCode, string areaCode, int processgroupid);

        bool UpdateWorkOrder(UpdateWorkOrderModel model);

        bool DeleteWorkOrder(string workOrder);

        List<wo_mfg> GetWoListByWorkOrder(string workOrder);

        /// <summary>
        /// Returns an int, unlike the update and delete methods here, which report only true or
        /// false.
        /// </summary>
        int AddWorkOrder(wo_mfg model);

        bool UpdateProperty(WoPropertyModel model);

        List<wo_mfg> GetWoOption(string areaCode);

        List<wo_mfg> GetWoOrderByTime(string areaCode);

        List<wo_mfg> GetWoOrderForSeparator(string areaCode);

        List<wo_mfg> CheckOption(DeleteSourceModel model);

        List<object> GetWoInfo(string WorkOrder);
        bool UpdateWoStatus(DisWoModel model);

        /// <summary>
        /// total is passed by ref, so one call gives back both the page of rows and the full match
        /// count; callers must supply a variable.
        /// </summary>
        List<object> GetWoForBarCodePage(SearchWoForBarCodeModel model, ref int total);

        List<object> GetWoForBarCode(string areaCode);

        List<customers> GetExGrade(string workOrder);
        bool UpdateSn(string workOrder);

        List<object> GetWorkOrderSmRuleCode(string workOrder);

        List<object> GetWorkOrderPackRuleCode(string workOrder);
        string GetWorkOrderSeq(string workOrder, string type);
        string GetMaxWaterCode(int prefixLength, int waterCodeLength, string palletNbr, Dictionary<int, int> subDic);
        string GetMaxWaterCodeForPallet(int prefixLength, int waterCodeLength, string palletNbr, Dictionary<int, int> subDic);
        /// <param name="prefix">前缀</param>
        /// <param name="suffix">后缀</param>
        /// <param name="waterCode">水号长度</param>
        /// <param name="beginSeries">起始序列号</param>
        /// <param name="endSeries">结束序列号</param>
        List<object> CheckDuplicate(string prefix, string suffix, int waterCode, string beginSeries, string endSeries);

        List<object> GetWoForIssue(GetWoForIssueModel model, ref int total);

        List<object> GetUsingMaterial(string workOrder);
        List<object> GetUsingMaterialLot(string workOrder);

        /// <summary>
        /// Takes a whole SQL string from the caller and returns untyped rows.
        /// </summary>
        List<object> GetDataBysql(string sql);

        int AddCtrlPallet(seq_ctrl_container_pallet model);
        bool UpdateSeqContainer(string key, string now_container, string nbr);
        /// <summary>
        /// 获取工单配置的编码规则
        /// </summary>
        List<rule_CodeRuleConfig> GetWorkOrderRule(string workOrder);
    }
}
