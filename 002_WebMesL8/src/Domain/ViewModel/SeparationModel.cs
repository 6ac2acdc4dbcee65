using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Request for a sorting run between two serials.
    /// </summary>
    public class SeparationModel
    {
        public string FirstSerial { get; set; }
        public string LastSerial { get; set; }
        public string ClassTime { get; set; }
        public string WksId { get; set; }
        /// <summary>
        /// 白班1 中班2 夜班3 标准0 加班4
        /// </summary>
        public string ShiftType { get; set; }
        public string ProcessCode { get; set; }
        /// <summary>
        ///  重复次数
        /// </summary>
        public int RepeatTime { get; set; } = 1;
        /// <summary>
        ///  是否打印
        /// </summary>
        public bool IsPrint { get; set; }
        /// <summary>
        ///  打印类型
        /// </summary>
        public string TemplateCode { get; set; }
        /// <summary>
        ///  操作工
        /// </summary>
        public string Operators { get; set; }
        /// <summary>
        ///  班次描述
        /// </summary>
        public string ClassTypeName { get; set; }
    }
    /// <summary>
    /// Result of a sorting run. LastSerial is the last serial that was processed.
    /// </summary>
    public class SeparationReturnModel
    {
        public List<object> HistoryList { get; set; }
        /// <summary>
        /// Total count, which can differ from the size of HistoryList.
        /// </summary>
        public int TotalNumber { get; set; }
        /// <summary>
        ///  打印文本
        /// </summary>
        public string PrintText { get; set; }
        /// <summary>
        ///  打印其类型
        /// </summary>
        public string TemplateCode { get; set; }
        /// <summary>
        ///  分选时的最后一颗号码
        /// </summary>
        public string LastSerial { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrder { get; set; }
        /// <summary>
        /// 产品型号
        /// </summary>
        public string ProductCode { get; set; }
        /// <summary>
        ///  流程类型
        /// </summary>
        public string ProcessType { get; set; }
        /// <summary>
        ///  产品数量
        /// </summary>
        public string CellQty { get; set; }
        /// <summary>
        /// WATT MOD CLASS VOC ISC VMP IMP POWERSORTING
        /// </summary>
        public string ModSpec { get; set; }
        /// <summary>
        /// 模块类型
        /// </summary>
        public string CryType { get; set; }
    }
}
