namespace WebMes_L8
{
    /// <summary>
    /// Default means the caller applies no ordering at all. It is not the same as Ascend.
    /// </summary>
    public enum Sort
    {
        /// <summary>
        /// 默认排序(不做任何处理)
        /// </summary>
        Default,
        /// <summary>
        /// 升序排序
        /// </summary>
        Ascend,
        /// <summary>
        /// 降序排序
        /// </summary>
        Descend
    }
}
