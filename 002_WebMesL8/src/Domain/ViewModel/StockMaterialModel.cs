/*
 * Declares serializable holders for a stock return. StockBack carries header text plus a list of
 * PBatchInfo and a list of BatchMaterialCheck. Each PBatchInfo nests its own list of CBatchInfo.
 * CheckBatchPackage pairs a profile and a batch number with an array of package strings.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Serializable applies to each type separately, so each of the four classes here carries the
    /// attribute itself.
    /// </summary>
    [Serializable]
    public class StockBack
    {
        public string profile { get; set; }
        public string Remark { set; get; }
        public string StockReturnNo { set; get; }
        public string Workshop { set; get; }
        public string WorkshopName { set; get; }
        public string workOrder { get; set; }
        public string productCode { get; set; }
        public string NworkOrder { get; set; }
        /// <summary>
        /// type and status are text here, not ints.
        /// </summary>
        public string type { set; get; }

        public string status { get; set; }

        public string applicant { get; set; }

        public List<PBatchInfo> Plist { set; get; }
        public List<BatchMaterialCheck> materialList { get; set; }

        public string StockReturnDepartment { set; get; }
        public string OutReturnDepartment { set; get; }
    }
    [Serializable]
    public class PBatchInfo
    {
        public string PBatchCode { set; get; }
        public string PBatchNumber { set; get; }

        public string secondeSupper { set; get; }

        public List<CBatchInfo> CBlist { set; get; }

    }
    [Serializable]
    public class CBatchInfo
    {
        public string secondeSupper { set; get; }
        public string CBatchCode { get; set; }
        public string CBatchNumber { get; set; }
    }
    [Serializable]
    public class CheckBatchPackage
    {
        public string profile { get; set; }
        public string batch_no { get; set; }
        public string[] packages { get; set; }
    }
}
