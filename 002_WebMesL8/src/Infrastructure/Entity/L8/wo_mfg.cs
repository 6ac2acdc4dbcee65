/*
 * Maps wo_mfg in mes_main, the main work order row. It holds the product, area, type, customer,
 * status and quantities, plus module build attributes such as cell, busbar, junction box,
 * backsheet and packing. The class is declared partial, so other declarations of it in the same
 * assembly can add members. Both mappings use the same table name, and SqlSugar keys it by
 * workorder.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("wo_mfg", "mes_main", AllProperties = true)]
    [Caption("工单")]
    [SqlSugar.SugarTable("wo_mfg", "mes_main")]
    public partial class wo_mfg
    {
        [Caption("工单号")]
        [SugarColumn(IsPrimaryKey = true)]
        public string workorder { get; set; }

        [Caption("车间代码")]
        public string area_code { get; set; }

        [Caption("产品代码")]
        public string product_code { get; set; }

        [Caption("工单类型")]
        public string workorder_type { get; set; }

        [Caption("订单类型")]
        public string sale_order { get; set; }

        [Caption("OEM客户")]
        public string OEMcustomer { get; set; }

        [Caption("客户代码")]
        public string customer { get; set; }

        /// <summary>
        /// The caption names a status lookup and a default of O, but nothing in this class sets
        /// that default, so a new instance holds null.
        /// </summary>
        [Caption("mes_main.df.wo_status 默认O")]
        public string wo_status { get; set; }

        [Caption("工单计划数量")]
        public int plan_qty { get; set; }

        [Caption("工单总数")]
        public int target_qty { get; set; }

        [Caption("工单预警数量")]
        public int warnning_qty { get; set; }

        /// <summary>
        /// Count of serial codes generated for the work order, per its caption.
        /// </summary>
        [Caption("生码数")]
        public int sn_qty { get; set; }

        /// <summary>
        /// A byte, so the value must stay within 0 to 255.
        /// </summary>
        [Caption("包装数")]
        public byte pack_qty { get; set; }

        /// <summary>
        /// A DateTime here, while New_WorkOrder_info stores create_date as text, so copying between
        /// the two needs a conversion.
        /// </summary>
        [Caption("工单创建日期")]
        public DateTime create_date { get; set; }

        [Caption("工单创建者")]
        public string create_user { get; set; }

        /// <summary>
        /// A nullable small integer that stays null when no binning rule is set.
        /// </summary>
        [Caption("分档规则")]
        public Int16? power_grade_group_id { get; set; }

        /// <summary>
        /// Per its caption, holds the new work order number after a transfer.
        /// </summary>
        [Caption("新工单号（转工单后）")]
        public string workorder_ex { get; set; }

        /// <summary>
        /// Non-nullable, unlike plan_date in New_WorkOrder_info, so an unset value here is
        /// DateTime.MinValue.
        /// </summary>
        [Caption("计划日期")]
        public DateTime plan_date { get; set; }

        [Caption("供应商")]
        public string cell_supplier_code { get; set; }

        [Caption("供应商")]
        public string cell_supplier_desc { get; set; }

        [Caption("柜类型")]
        public byte? container_threshold { get; set; }

        [Caption("良品等级")]
        public string good_product_grade { get; set; }

        [Caption("组件颜色（注：对应工单表，区分生码表中的组件颜色）")]
        public string mod_color { get; set; }

        [Caption("组件类型")]
        public string mod_type { get; set; }

        [Caption("栅线类型")]
        public string busbar_type { get; set; }

        [Caption("电池片类型")]
        public string cell_type { get; set; }

        /// <summary>
        /// Cell count per module, held as text.
        /// </summary>
        [Caption("电池片数量（对应一块组件的数量）")]
        public string cell_qty { get; set; }

        [Caption("晶体类型")]
        public string crys_type { get; set; }

        [Caption("最大功率等级")]
        public Int16? max_power_grade { get; set; }

        [Caption("完成时间")]
        public DateTime? finish_time { get; set; }

        [Caption("订单类型")]
        public string Order_Type { get; set; }

        [Caption("铭牌代码")]
        public string Nameplate_Code { get; set; }

        [Caption("批次位置")]
        public string Lot_Places { get; set; }

        [Caption("线盒代码")]
        public string JBoxCode { get; set; }

        [Caption("背膜")]
        public string NotacoriaCode { get; set; }

        [Caption("电池片类型")]
        public string Cell_Craft_Code { get; set; }

        [Caption("厚度")]
        public string RS_AL_Thicknes { get; set; }

        [Caption("包装箱类型")]
        public string PackboxType { get; set; }

        [Caption("客户代码（未使用）")]
        public string CustomerCode { get; set; }

        [Caption("晶科工单属性")]
        public string worksheet { get; set; }

        [Caption("晶科工单号")]
        public string JKWorkorder { get; set; }

        [Caption("备注")]
        public string Remark { get; set; }

        [Caption("铭牌模板名称")]
        public string Nameplate_Template { get; set; }

        [Caption("边框模板名称")]
        public string Border_Template { get; set; }

        /// <summary>
        /// Same lower-case column name as seriallength in New_WorkOrder_info.
        /// </summary>
        [Caption("条码长度")]
        public int seriallength { get; set; }

        [Caption("ERPWork")]
        public string ERPWork { get; set; }
    }
}
