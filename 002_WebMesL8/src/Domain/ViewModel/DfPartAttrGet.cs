namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 物料属性获取模型
    /// </summary>
    public class DfPartAttrGet :PageRequest
    {
        /// <summary>
        /// 生效码
        /// </summary>
        public string ActiveFlag { get; set; }
        /// <summary>
        /// 物料类型
        /// </summary>
        public string[] PartType { get; set; }
        /// <summary>
        /// 搜索值
        /// </summary>
        public string Search { get; set; }

    }

    /// <summary>
    /// Looks up a part attribute by part type and attribute code. Both values are plain strings,
    /// and the shown code does not check them for null.
    /// </summary>
    public class PartGetRequest
    {
        /// <summary>
        /// 物料类型
        /// </summary>
        public string part_type { get; set; }
        /// <summary>
        /// 属性代码
        /// </summary>
        public string attr_code { get; set; }
    }
}
