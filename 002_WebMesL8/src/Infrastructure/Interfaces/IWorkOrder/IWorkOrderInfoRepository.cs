using System.Collections.Generic;
using System.Net.NetworkInformation;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    /// <summary>
    /// Repository for work orders, lot binding, batches and customers.
    /// </summary>
    public interface IWorkOrderInfoRepository : IRepository<New_WorkOrder_info>
    {
        /// <summary>
        /// The total parameter is set by ref to the full count of matching work orders.
        /// </summary>
        List<object> GetWorkOrderList(WorkOrderModel model, ref int total);

        /// <summary>
        /// 计划排产界面获取表格数据接口
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<object> GetWorkOrderList(GetWorkOrderModel model);

        /// <summary>
        /// Returns a list for a single work order number.
        /// </summary>
        List<New_WorkOrder_info> GetWorkOrderInfoByWo(string workOrder);

        /// <summary>
        /// 查询是否可以修改料单
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        string IsModifyPrd(string workOrder);

        /// <summary>
        /// Adds one work order.
        /// </summary>
        int AddWorkOrderInfo(New_WorkOrder_info model);

        /// <summary>
        /// Total quantity of all work orders under one sales order.
        /// </summary>
        int GetTotalCountBySaleOrder(string saleOrder);

        /// <summary>
        /// 根据销售订单获得工单列表
        /// </summary>
        /// <param name="saleOrder"></param>
        /// <returns></returns>
        List<New_WorkOrder_info> GetWorkOrderInfoBySaleOrder(string saleOrder);


        /// <summary>
        /// Updates the fields carried by the update model.
        /// </summary>
        bool UpdateWorkOrderInfo(UpdateWorkOrderModel model);

        /// <summary>
        /// Updates only the quantity-related fields.
        /// </summary>
        bool UpdateWorkOrderInfoAboutNum(UpdateWorkOrderAboutNumModel model);

        /// <summary>
        /// 添加用量表的信息，不管用量表有没有添加过。
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool InsertWorkOrderDosage(UpdateWorkOrderAboutNumModel model);

        /// <summary>
        /// 每次更新wo_mfg表对应的工单(有工单注销和取消的不更新mfg)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool Updatemfg(UpdateWorkOrderModel model);

        /// <summary>
        /// Deletes a work order by its number.
        /// </summary>
        bool DeleteWorkOrderInfo(string workOrder);

        /// <summary>
        /// Sets the rule code of the work order.
        /// </summary>
        bool UpdateWoRuleCode(string workOrder, string ruleCode);

        /// <summary>
        /// The serial code rule and the pallet code rule are set by separate methods.
        /// </summary>
        bool UpdateSerialCodeRule(string workOrder, string codeRule);

        /// <summary>
        /// Sets the pallet code rule of the work order.
        /// </summary>
        bool UpdatePalletCodeRule(string workOrder, string codeRule);

        /// <summary>
        /// Work orders that already use this code rule.
        /// </summary>
        List<New_WorkOrder_info> CheckCodeRule(string codeRule);

        /// <summary>
        /// Work orders that match the source value.
        /// </summary>
        List<New_WorkOrder_info> GetOptionCheck(string sourceValue);

        #region 绑定Lot

        /// <summary>
        /// 根据工单和工站获取已改制单搜索选框中值，未选择时显示所有被工单对应工艺路由绑定的工单
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        List<object> GetSelectedWo(string areaCode);

        /// <summary>
        /// 获取切割工单的切割方式
        /// </summary>
        /// <param name="wo">工单</param>
        /// <returns></returns>
        List<LotModel> GetDicingList(string wo);

        /// <summary>
        /// 切割数量加1个片源
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="field"></param>
        /// <param name="offset"></param>
        void PlusDicingCount(string lotNbr, string field, long offset);

        /// <summary>
        /// Records dicing for a lot; the count is a long, like the offset in PlusDicingCount.
        /// </summary>
        void DoDicing(string lotNbr, long count);

        /// <summary>
        /// 获取对应工单工站绑定信息
        /// </summary>
        /// <param name="wo"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        List<LotListModel> GetLotList(string wo, string wks_id);

        /// <summary>
        /// 解绑
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="lot"></param>
        void UnBindLot(string wks, string lot);

        /// <summary>
        /// 是否已经绑定过
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="wo"></param>
        /// <param name="lot"></param>
        /// <returns></returns>
        bool CheckLotBinded(string wks, string wo, string lot);

        /// <summary>
        /// 获取该lot号详细信息
        /// </summary>
        /// <param name="lot"></param>
        /// <param name="wo"></param>
        /// <returns></returns>
        pack_material_lot GetLotInfo(string lot, string wo);

        /// <summary>
        /// Workstation information for binding.
        /// </summary>
        config_workstation GetWksInfo(string wks);

        /// <summary>
        /// 获取当前待绑定物料
        /// </summary>
        /// <param name="partType"></param>
        /// <returns></returns>
        MaterialBindStation GetMaterialBindInfo(string partType);

        /// <summary>
        /// 获取该工艺工序下的所有绑定物料类型
        /// </summary>
        /// <param name="processCode"></param>
        /// <returns></returns>
        List<string> GetMaterialTyoeList(string processCode);

        /// <summary>
        /// 获取上次绑定信息，用于判定待绑定物料类型
        /// </summary>
        /// <param name="partType"></param>
        /// <returns></returns>
        wks_component_auto GetLastBindLot(string partType, string wo, string wks);

        /// <summary>
        /// 获取物料编号对应的物料信息
        /// </summary>
        /// <param name="partNbr"></param>
        /// <returns></returns>
        master_part GetMaterialInfo(string partNbr);

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="info"></param>
        void BindLot(wks_component_auto info);

        /// <summary>
        /// Current bindings for the work order and workstation pair.
        /// </summary>
        List<ComponentWksInfo> GetBindList(string wo, string wks);

        /// <summary>
        /// Inserts a workstation component and returns a string result rather than a count.
        /// </summary>
        string InsertWksComponent(wks_component_auto wks_Component);

        #endregion

        /// <summary>
        /// 获取客户列表
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        List<customers> GetCustomers(string customer);


        /// <summary>
        /// 根据识别位获取对应的工单数量
        /// </summary>
        /// <param name="prefix">客户识别位</param>
        /// <param name="number">对应数量</param>
        /// <returns></returns>
        List<New_WorkOrder_info> GetWorkOrderInfoByRule(string prefix, int number);

        /// <summary>
        /// 根据年-月获取中工单列表
        /// </summary>
        /// <param name="yearMonth"></param>
        /// <returns></returns>
        List<New_WorkOrder_info> GetWorkOrderListByYearMonth(string yearMonth);


        /// <summary>
        /// Unlike GetWorkOrderListByYearMonth, returns a single string instead of a list.
        /// </summary>
        string GetWorkOrderListByYearMonth2(string yearMonth);

        /// <summary>
        /// 插入批次表
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        string InsertBatchList(batches_OriginBatches batch);

        /// <summary>
        /// 插入批次座号表
        /// </summary>
        /// <param name="lot"></param>
        /// <returns></returns>
        string InsertLotList(pack_material_lot lot);

        /// <summary>
        /// 插入批次ATTR表
        /// </summary>
        /// <param name="cell_attr"></param>
        /// <returns></returns>
        string InsertCellAttr(config_mat_cell_attr cell_attr);


        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        bool UpdateExecuteSql(string sql);

        /// <summary>
        /// 获取绑定列表
        /// </summary>
        /// <param name="wo"></param>
        /// <param name="lots">Lot列表</param>
        /// <param name="lineid">线别</param>
        /// <returns></returns>
        List<wks_component_auto> GetBindListByLots(string wo, string[] lots, string lineid);
    }
}
