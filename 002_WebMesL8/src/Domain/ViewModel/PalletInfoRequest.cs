namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 获取托盘信息的请求类
    /// </summary>
    public class PalletInfoRequest
    {
        /// <summary>
        /// 托盘状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 托盘代码数组
        /// </summary>
        public string[] Pallets { get; set; }
    }
}
