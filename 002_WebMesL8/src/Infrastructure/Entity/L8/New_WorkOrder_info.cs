/*
 * Maps the New_WorkOrder_info table in mes_main, with one row per work order keyed by its number.
 * Besides the fields it shares with New_WorkOrder_Log, it holds the work order, serial and pallet
 * rule codes, two power range bounds, a remark, and the completion and inbound warehouse and bin.
 * The Apewer.Source and SqlSugar attributes name the same table.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("New_WorkOrder_info", "mes_main", AllProperties = true)]
    [Caption("新工单")]
    [SqlSugar.SugarTable("New_WorkOrder_info", "mes_main")]

    public class New_WorkOrder_info
    {
        /// <summary>
        /// SqlSugar treats this as the primary key; this class gives the Apewer mapping no key
        /// attribute.
        /// </summary>
        [Caption("工单号")]
        [SugarColumn(IsPrimaryKey = true)]
        public string workorder { get; set; }

        [Caption("车间代码")]
        public string area_code { get; set; }

        [Caption("产品代码")]
        public string product_code { get; set; }

        [Caption("工单类型")]
        public string workorder_type { get; set; }

        [Caption("订单号")]
        public string sale_order { get; set; }

        [Caption("OEM客户")]
        public string OEMcustomer { get; set; }

        [Caption("客户")]
        public string customer { get; set; }

        [Caption("客户等级")]
        public string GoodProductGrade { get; set; }

        [Caption("计划数量")]
        public int plan_qty { get; set; }

        [Caption("工单数量")]
        public int target_qty { get; set; }

        [Caption("预计数量")]
        public int warnning_qty { get; set; }

        /// <summary>
        /// Stored as a string while FinalOperatingTime is a DateTime, so callers must format the
        /// creation time themselves.
        /// </summary>
        [Caption("工单建立时间")]
        public string create_date { get; set; }

        [Caption("操作人（建工单的人）")]
        public string create_user { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        [Caption("最后操作时间")]
        public DateTime FinalOperatingTime { get; set; }

        [Caption("认证状态")]
        public bool Authorized_state { get; set; }

        [Caption("完成时间")]
        public DateTime? finish_time { get; set; }

        [Caption("订单类型")]
        public string Order_Type { get; set; }

        [Caption("工单计划开始日期")]
        public DateTime? plan_date { get; set; }

        [Caption("流程组")]
        public string ProcessGroupId { get; set; }

        [Caption("工单规则")]
        public string CodeRule { get; set; }

        [Caption("编码规则")]
        public string SerialCodeRule { get; set; }

        [Caption("包装规则")]
        public string PalletCodeRule { get; set; }

        [Caption("功率范围")]
        public string PowerGearRange1 { get; set; }

        [Caption("功率范围")]
        public string PowerGearRange2 { get; set; }

        [Caption("备注")]
        public string Remark { get; set; }

        [Caption("完工存储仓库")]
        public string CompleteWh { get; set; }

        [Caption("完工存储库位")]
        public string CompleteBin { get; set; }

        [Caption("入库存储仓库")]
        public string SCVWh { get; set; }

        [Caption("入库存储库位")]
        public string SCVBin { get; set; }

        [Caption("包护角 1：是  0：防尘塞")]
        public int? IsFootGuard { get; set; }

        /// <summary>
        /// Spelled in lower case here but SerialLength in New_WorkOrder_Log. No column attribute
        /// renames either one, so the property name is the column name and the two tables differ in
        /// casing.
        /// </summary>
        [Caption("长度")]
        public int seriallength { get; set; }

        [Caption("ERP工单号")]
        public string ERPWork { get; set; }

        [Caption("工单顺序号")]
        public string workSeqNbr { get; set; }
    }
}
