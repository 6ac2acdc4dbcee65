namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 工序代码（返修记录的不良来源工序）
    /// </summary>
    public enum ProcessCodeEnum
    {
        /// <summary>
        /// 串返修
        /// </summary>
        R13,

        /// <summary>
        /// 中EL
        /// </summary>
        MEL
    }
}
