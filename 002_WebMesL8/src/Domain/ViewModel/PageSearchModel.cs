using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 分页查询的基础类
    /// </summary>
    public class BasePageSearchModel
    {
        /// <summary>
        /// 总记录数
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// 当前页码
        /// </summary>
        public int Page { get; set; } = 1;

        /// <summary>
        /// 每页的记录数
        /// </summary>
        public int PageSize { get; set; } = 50;
    }
    /// <summary>
    /// 选项集模型
    /// </summary>
    public class SelectItem
    {
        /// <summary>
        /// 显示值
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 选择值
        /// </summary>
        public string Value { get; set; }
    }
    /// <summary>
    /// 树结构模型
    /// </summary>
    public class TreeData
    {
        /// <summary>
        /// 显示文本
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 唯一主键
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 属性值
        /// </summary>
        public string Mark1 { get; set; }
        /// <summary>
        /// 语言值
        /// </summary>
        public int Lang_id { get; set; }

        /// <summary>
        /// 子节点集合
        /// </summary>
        public List<TreeData> Children { get; set; }
    }
}
