namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Work-order bill-of-materials row. The number and serial_requirement fields are decimal, so
    /// fractional quantities such as 0.5 per unit are kept without rounding.
    /// </summary>
    public class BomList
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string workorder { get; set; }
        /// <summary>
        /// 产品代码
        /// </summary>
        public string product_code { get; set; }
        /// <summary>
        /// 物料代码
        /// </summary>
        public string bom_part_nbr { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public string part_type { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal number { get; set; }
        /// <summary>
        /// 组件工单
        /// </summary>
        public string process_code { get; set; }
        /// <summary>
        /// 组件工单名称
        /// </summary>
        public string process_name { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string supplier_code { get; set; }
        /// <summary>
        /// 批次
        /// </summary>
        public decimal serial_requirement { get; set; }
        /// <summary>
        /// 物料单位
        /// </summary>
        public string uom { get; set; }

    }
}
