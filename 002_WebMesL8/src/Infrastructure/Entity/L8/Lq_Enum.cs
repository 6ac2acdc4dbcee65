using Apewer;
using Source = Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 枚举值（星川）
    /// </summary>
    [Caption("枚举值（星川）")]
    [Source.Table("lq_enum", "mes_level4_iface")]
    [SqlSugar.SugarTable("lq_enum", "mes_level4_iface")]
    public class Lq_Enum
    {
        /// <summary>
        /// 编码
        /// </summary>
        [Caption("编码")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string EValue { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Caption("名称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string EName { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [Caption("类型")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string EType { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        [Caption("类型名称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string ETypeName { get; set; }
    }
}
