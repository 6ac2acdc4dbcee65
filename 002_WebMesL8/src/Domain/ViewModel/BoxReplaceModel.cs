/*
 * Models a lot replacement for cells. BoxReplaceModel carries the serial numbers as one string,
 * the new lot and the operator. BoxReplaceQueryModel returns one BoxReplaceCellLot row per serial
 * that was found, and separately lists the requested serials that matched nothing.
 */
using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class BoxReplaceModel 
    {

        /// <summary>
        /// 需要替换字符串
        /// </summary>
        public string SerialNbrs { get; set; }

        /// <summary>
        /// 替换的lot
        /// </summary>
        public string NewLotNbr { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string UserName { get; set; }

    }


    public class BoxReplaceCellLot
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNbr { get; set; }
        public string LotNbr { get; set; }
        public string PartNbr { get; set; }
        public string SupplierCode { get; set; }
        public string WksId { get; set; }
        /// <summary>
        /// Nullable, so a row without a visit time holds null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? WksVisitDate { get; set; }
        public string WorkOrder { get; set; }

        /// <summary>
        /// 大于0 则为刚刚替换的
        /// </summary>
        public int NewLotExists { get; set; }
    }

    public class BoxReplaceQueryModel
    {
        /// <summary>
        /// Both lists start empty, so a new result can be filled or read without a null check.
        /// </summary>
        public List<BoxReplaceCellLot> List { get; set; } = new List<BoxReplaceCellLot>();

        /// <summary>
        /// 请求查询，没查到的
        /// </summary>
        public List<string> NotFound { get; set; } = new List<string>();
    }

}
