namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// wms请求参数
    /// </summary>
    public class GetLine
    {
        /// <summary>
        /// 线别
        /// </summary>
        public string LineId { get; set; }
    }
    /// <summary>
    /// 包角膜请求参数
    /// </summary>
    public class CornerGuardSubmitModel
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNbr { get; set; }
        /// <summary>
        /// 线别
        /// </summary>
        public string LineId { get; set; }
    }
}
