namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Response envelope. clock and status are strings, and data is object, so its shape varies by
    /// call.
    /// </summary>
    public class WMSResponse
    {
        /// <summary>
        /// 时间
        /// </summary>
        public string clock { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public object data { get; set; }
    }
}
