/*
 * Header of a stock-out bill: bill number, source and line stock, work order, operator, executor
 * and product application, with its detail lines in RStockOutLog.
 */
using System.Collections.Generic;


namespace WebMes_L8.Domain.ViewModel
{
    public class RStockOutLogMain
    {
        public string Key { get; set; }
        public string bill_no { get; set; }
        /// <summary>
        /// Status is the only int here, so it defaults to 0 when not set, while the string fields
        /// default to null.
        /// </summary>
        public int Status { get; set; }
        public string AreaCode { get; set; }
        public string LineStockName { get; set; }
        public string LineStockId { get; set; }
        public string WorkOrder { get; set; }
        public string SaleOrder { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }
        public string OutType { get; set; }
        public string DepartmentCodeOne { get; set; }
        public string DepartmentCodeTwo { get; set; }
        public string OperatorKey { get; set; }
        public string OperatorName { get; set; }
        public string Project { get; set; }
        public string CreateTime { get; set; }
        public string OutTime { get; set; }
        public string ExecutorKey { get; set; }

        public string ExecutorName { get; set; }

        public string ProductApplyKey { get; set; }
        public string ProductApplyNo { get; set; }

        /// <summary>
        /// Null until assigned; the property name matches its element type.
        /// </summary>
        public List<RStockOutLog> RStockOutLog { get; set; }
    }
}
