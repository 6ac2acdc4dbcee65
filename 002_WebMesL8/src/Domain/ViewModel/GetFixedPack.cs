namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Request for fixed-pack data by type for one work order.
    /// </summary>
    public class GetFixedPack
    {
        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string workOrder { get; set; }
    }
}
