namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Id identifies the option row and is used when editing. Flag carries the value described as
    /// remarks, stored as an integer.
    /// </summary>
    public class AddOptionModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 组名
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 组描述
        /// </summary>
        public string GroupDesc { get; set; }
        /// <summary>
        /// 来源描述
        /// </summary>
        public string SourceDesc { get; set; }
        /// <summary>
        /// 来源值
        /// </summary>
        public string SourceValue { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public int Flag { get; set; }
    }

    /// <summary>
    /// 选项配置删除模型
    /// </summary>
    public class DelOptionModel
    {
        /// <summary>
        /// 选项ID
        /// </summary>
        public int[] Ids { get; set; }
        /// <summary>
        /// 检查Id 1校验 2不校验
        /// </summary>
        public int IsCheck { get; set; }
    }
    /// <summary>
    /// 选项父类型删除模型
    /// </summary>
    public class DelStringOptionModel
    {
        /// <summary>
        /// 选项ID
        /// </summary>
        public string[] Codes { get; set; }
        /// <summary>
        /// 检查Id 1校验 2不校验
        /// </summary>
        public int IsCheck { get; set; }
    }
}
