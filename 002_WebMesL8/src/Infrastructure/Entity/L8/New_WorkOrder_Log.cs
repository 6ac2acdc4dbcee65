/*
 * Describes one row of the New_WorkOrder_Log table in the mes_main schema. Both the Apewer.Source
 * and the SqlSugar attribute sets map it, so either data layer can read and write it. The columns
 * mirror most of New_WorkOrder_info but leave out its rule codes, power ranges, warehouse and bin
 * fields, customer and remark. No property is marked as a key in either mapping.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("New_WorkOrder_Log", "mes_main", AllProperties = true)]
    [Caption("新工单")]
    [SqlSugar.SugarTable("New_WorkOrder_Log", "mes_main")]
    public class New_WorkOrder_Log
    {

        [Caption("工单号")]
        public string workorder { get; set; }

        [Caption("车间")]
        public string area_code { get; set; }

        [Caption("产品编码")]
        public string product_code { get; set; }

        [Caption("工单类型")]
        public string workorder_type { get; set; }

        [Caption("订单号")]
        public string sale_order { get; set; }

        [Caption("OEM 客户")]
        public string OEMcustomer { get; set; }

        [Caption("计划数量")]
        public int plan_qty { get; set; }

        [Caption("目标数量")]
        public int target_qty { get; set; }

        [Caption("预警数量")]
        public int warnning_qty { get; set; }

        /// <summary>
        /// Kept as text, unlike the DateTime FinalOperatingTime, so no date parsing or format check
        /// happens on this value.
        /// </summary>
        [Caption("创建时间")]
        public string create_date { get; set; }

        [Caption("创建人")]
        public string create_user { get; set; }

        [Caption("修改时间")]
        public DateTime FinalOperatingTime { get; set; }

        [Caption("认证类型")]
        public Boolean Authorized_state { get; set; }

        [Caption("完成时间")]
        public DateTime? finish_time { get; set; }

        [Caption("订单类型")]
        public string Order_Type { get; set; }

        [Caption("计划日期")]
        public DateTime? plan_date { get; set; }

        [Caption("流程组")]
        public string ProcessGroupId { get; set; }

        /// <summary>
        /// Per the caption, 1 or null selects corner guards and 0 selects dust plugs.
        /// </summary>
        [Caption("包护角 1|| null   防尘塞 0")]
        public int? IsFootGuard { get; set; }

        [Caption("长度")]
        public int SerialLength { get; set; }

        [Caption("ERP 工单号")]
        public string ERPWork { get; set; }

        [Caption("工单顺序号")]
        public string workSeqNbr { get; set; }
    }
}
