/*
 * Plain data carriers for stock-in records: a bare list of pallet ids, a header with its pallet
 * lines, and flat header and detail rows whose fields are all strings. Member names mix snake,
 * camel and Pascal case and are kept as they stand.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class ErpStockInJalvoria
    {
        /// <summary>
        /// Holds only pallet identifiers, with no quantities or grades.
        /// </summary>
        public string[] pallets { get; set; }
    }
    public class ErpStockInfo
    {
        public string profile { get; set; }
        public string StockInNo { get; set; }
        public string Workshop { get; set; }
        public string WorkshopName { get; set; }
        public string status { get; set; }
        public string applicant { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Holds the pallet lines for this header and is null unless a caller assigns a list.
        /// </summary>
        public List<ErpStockPalletInfo> ErpStockPalletInfo { get; set; }
    }
    public class ErpStockPalletInfo
    {
        public string pallet_nbr { get; set; }
        /// <summary>
        /// Quantity and power grade are ints here but strings in ErpStockInDetailInfo, so moving
        /// values between the two needs conversion.
        /// </summary>
        public int pallet_qty { get; set; }
        public int power_grade { get; set; }
        public string current_grade { get; set; }
        public string final_grade { get; set; }
        public string workorder { get; set; }
        public string product_code { get; set; }
        public string module_size { get; set; }
        public string module_type { get; set; }
        public string suttle { get; set; }
    }
    public class ErpStockIninfo
    {
        public string key { get; set; }
        public string profile { get; set; }
        public string erpStockInNo { get; set; }
        public string status { get; set; }
        public string erpStatus { get; set; }
        public string applicant { get; set; }
        public string remark { get; set; }
        public string lucid { get; set; }

    }
    /// <summary>
    /// Each detail row carries mainKey and erpStockInNo next to its own key, with its quantity and
    /// grades stored as strings.
    /// </summary>
    public class ErpStockInDetailInfo
    {
        public string key { get; set; }
        public string mainKey { get; set; }
        public string erpStockInNo { get; set; }
        public string palletNbr { get; set; }
        public string palletQty { get; set; }
        public string workOrder { get; set; }
        public string productCode { get; set; }
        public string finalGrade { get; set; }
        public string powerGrade { get; set; }
        public string currentGrade { get; set; }
        public string erpStatus { get; set; }
        public string moduleSize { get; set; }
        public string moduleType { get; set; }
        public string Suttle { get; set; }
    }

}
