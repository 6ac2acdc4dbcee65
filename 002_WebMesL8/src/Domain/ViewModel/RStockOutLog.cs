/*
 * One stock-out line: which batch and sub-batch of a material left which stock for which work
 * order, with its quantity, units and rate. RStockOutLogMain groups these lines in its
 * RStockOutLog list.
 */
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Domain.ViewModel
{
    public class RStockOutLog
    {
        public string Id { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNumber { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 底下批次号
        /// </summary>
        public string SubBatchNumber { get; set; }

        /// <summary>
        /// 出库数量
        /// </summary>
        public string StockOutQty { get; set; }

        /// <summary>
        /// Kept beside StockOutQty. Like the other quantities and vchangerate, it is text, so any
        /// arithmetic needs parsing first.
        /// </summary>
        public string cast_stockout_qty { get; set; }

        public string WorkOrder { get; set; }

        public string MaterialCode { get; set; }

        public string MaterialDesc { get; set; }

        public string StockName { get; set; }

        public string AreaCode { get; set; }

        public string LineStockName { get; set; }

        /// <summary>
        /// 计量单位ID
        /// </summary>
        public string cunitid { get; set; }

        /// <summary>
        /// 计价单位ID
        /// </summary>
        public string castunitid { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public string vchangerate { get; set; }

        /// <summary>
        /// Both supplier names are plain text and stay null when not set.
        /// </summary>
        public string SupplierName { get; set; }
        public string AgentSupplierName { get; set; }


    }
}
