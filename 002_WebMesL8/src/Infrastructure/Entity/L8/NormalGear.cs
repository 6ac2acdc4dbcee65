using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 工单设定
    /// </summary>
    [Caption("工单设定")]
    [Table("NormalGear", "mes_main", AllProperties = true)]
    [SugarTable("NormalGear", "mes_main")]
    public class NormalGear
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        [Caption("工单")]
        public string WorkOrder { get; set; }
        /// <summary>
        /// 档位
        /// </summary>
        [Caption("档位")]
        public string Gear { get; set; }
        /// <summary>
        /// 上限
        /// </summary>
        [Caption("上限")]
        public decimal Max { get; set; }
        /// <summary>
        /// 下限
        /// </summary>
        [Caption("下限")]
        public decimal Min { get; set; }
        /// <summary>
        /// 比对类型Id（绑定option）
        /// </summary>
        [Caption("比对类型Id（绑定option）")]
        public int OptionId { get; set; }
        /// <summary>
        /// 类别
        /// </summary>
        [Caption("类别")]
        public string Type { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        [Caption("创建人")]
        public string CreateUser { get; set; }
        /// <summary>
        /// 上级Id（绑定自身）已弃用
        /// </summary>
        [Caption("上级Id（绑定自身）已弃用")]
        public int ManagerId { get; set; }
        /// <summary>
        /// 上级参数
        /// </summary>
        [Caption("上级参数")]
        public string ManagerData { get; set; }
        /// <summary>
        /// 修复后的包装规则字符串
        /// </summary>
        [Caption("修复后的包装规则字符串")]
        public string FixedPackString { get; set; }
    }
}
