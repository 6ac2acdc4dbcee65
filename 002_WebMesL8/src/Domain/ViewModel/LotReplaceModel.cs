/*
 * Models for replacing the material of individual lots: a request naming the lots and the new
 * batch, a preview row per lot, and a query result that also returns unmatched entries in
 * NotFound.
 */
using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 片级更换物料请求模型（按工单号）
    /// </summary>
    public class SubLotReplaceModel
    {
        /// <summary>
        /// LotNbrs is a single string, not an array, so any list of lot numbers arrives packed into
        /// one value.
        /// </summary>
        public string LotNbrs { get; set; }
        public string NewOrigBatchNbr { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// 片级更换物料-批次号行（用于预览）
    /// </summary>
    public class SubLotReplaceItem
    {
        public string LotNbr { get; set; }
        public string OrigBatchNbr { get; set; }
        public string WorkOrder { get; set; }
        public string PartNbr { get; set; }
        public string SupplierCode { get; set; }
        public decimal? LotQtyRemaining { get; set; }
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// NewBatchExists and NewBatchTypeMatch are integers rather than booleans.
        /// </summary>
        public int NewBatchExists { get; set; }
        public int NewBatchTypeMatch { get; set; }
    }

    /// <summary>
    /// 片级更换物料-工单查询结果（含未找到的工单）
    /// </summary>
    public class SubLotReplaceQueryModel
    {
        /// <summary>
        /// Both lists start empty rather than null, so a reader can iterate them, and code can add
        /// to them, without a null check.
        /// </summary>
        public List<SubLotReplaceItem> List { get; set; } = new List<SubLotReplaceItem>();
        public List<string> NotFound { get; set; } = new List<string>();
    }
}
