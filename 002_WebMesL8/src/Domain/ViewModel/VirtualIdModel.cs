/*
 * Declares property-only holders for virtual id ranges. VirtualCheckRequestModel carries a work
 * order with start and end numbers as text. VirtualIdConfigAddModel extends it with area, line and
 * WkdId. VirtualIdConfigModel and VirtualIdConfigEditModel both extend VirtualIdConfigAddModel, so
 * each has all six inherited fields plus its own Key. Queries, status changes and number listings
 * use separate flat classes.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class VirtualIdModel
    {
        /// <summary>
        /// Has only an empty constructor and no members.
        /// </summary>
        public VirtualIdModel() { }
    }

    public class VirtualCheckRequestModel
    {
        public string WorkOrder { set; get; }
        /// <summary>
        /// StartNumber and EndNumber are strings, so nothing here checks that the start does not
        /// come after the end.
        /// </summary>
        public string StartNumber { set; get; }
        public string EndNumber { set; get; }
    }

    public class VirtualIdConfigAddModel : VirtualCheckRequestModel
    {
        public string Area { set; get; }
        public string Line { set; get; }
        public string WkdId { set; get; }
    }

    public class VirtualIdConfigQueryModel
    {
        public string Area { set; get; }
        public string Line { set; get; }
        public string WksId { set; get; }
        public string WorkOrder { set; get; }
    }


    public class VirtualIdConfigModel : VirtualIdConfigAddModel
    {
        /// <summary>
        /// 最后已写入
        /// </summary>
        public string LastWriteNumber { set; get; }
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string Key { set; get; }
        /// <summary>
        /// 状态
        /// </summary>
        public int Status { set; get; }

        /// <summary>
        /// 生成状态(1:已生成,2：不足,0准备生成)
        /// </summary>
        public int NumberCount { set; get; }

        /// <summary>
        /// 作业类型
        /// </summary>
        public string WorkType { set; get; }
    }

    /// <summary>
    /// This Key starts as empty text, while the Key in VirtualIdConfigModel stays null until set.
    /// </summary>
    public class VirtualIdConfigEditModel : VirtualIdConfigAddModel
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string Key { set; get; } = "";
    }

    public class VirtualIdChangeModel
    {
        public string Key { set; get; }
        public int Status { set; get; }

    }

    public class NumberQueryModel
    {
        /// <summary>
        /// Both time bounds are text, not DateTime.
        /// </summary>
        public string BeginTime { set; get; }
        public string EndTime { set; get; }
        public string Number { set; get; }
    }

    public class SerialLineGet
    {
        public string serialNbr { get; set; }
        public string key { get; set; }
        public string msg { get; set; }

    }

    public class NumberListResponse
    {
        /// <summary>
        /// seq is an int, next to string key, number, work order and time fields.
        /// </summary>
        public int seq { get; set; }
        public string Key { set; get; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Number { set; get; }

        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrder { set; get; }

        /// <summary>
        /// 生成时间
        /// </summary>
        public string WriteTime { set; get; }
    }
}
