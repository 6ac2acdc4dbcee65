/*
 * Request and response shapes for moving pallets, serial numbers or a whole work order onto a
 * target work order. PalletTransToWoModel carries a single pallet-or-serial lookup value.
 * PalletDetailModel returns two untyped lists. The confirm and transfer models name the source
 * items and the destination order.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    public class PalletTransToWoModel
    {
        /// <summary>
        /// 托盘或得序列号
        /// </summary>
        public string PalletOrSerial { get; set; }
    }

    public class PalletDetailModel
    {
        /// <summary>
        /// Both lists hold plain objects, so their serialized shape depends entirely on the rows
        /// the caller adds.
        /// </summary>
        public List<object> PalletDetailList { get; set; }
        public List<object> SerialList { get; set; }
    }

    public class ConfirmTransToModel
    {
        /// <summary>
        /// 目标工单
        /// </summary>
        public string WorkOrder { get; set; }
        /// <summary>
        /// 要转的托盘号
        /// </summary>
        public string[] Pallets { get; set; }
    }

    public class SerialTransWoModel
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNbrs { get; set; }

        /// <summary>
        /// 目标工单号
        /// </summary>
        public string WorkOrder { get; set; }
    }

    public class WoTransWoModel
    {
        /// <summary>
        /// 原工单号
        /// </summary>
        public string WorkOrderImport { get; set; }

        /// <summary>
        /// 目标工单号
        /// </summary>
        public string WorkOrderOutput { get; set; }
    }
}
