namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Station id plus a status code; Code is text, not a number.
    /// </summary>
    public class PrintRequestModel
    {
        /// <summary>
        /// 工作站标识
        /// </summary>
        public string WksId { set; get; }
        /// <summary>
        /// 异常状态码
        /// </summary>
        public string Code { set; get; }


    }
}
