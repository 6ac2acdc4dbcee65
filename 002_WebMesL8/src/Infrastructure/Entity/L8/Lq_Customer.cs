using Apewer;
using Apewer.Source;
using Source = Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 客户（星川）
    /// </summary>
    [Caption("客户（星川）")]
    [Source.Table("lq_customer", "mes_level4_iface", AllProperties = true)]
    [SqlSugar.SugarTable("lq_customer", "mes_level4_iface")]
    public class Lq_Customer
    {
        /// <summary>
        /// 客户主键
        /// </summary>
        [Caption("客户主键")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string ID { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        [Caption("客户编码")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Code { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        [Caption("客户名称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Name { get; set; }

        /// <summary>
        /// 客户简称
        /// </summary>
        [Caption("客户简称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string ShortName { get; set; }

        /// <summary>
        /// 组织
        /// </summary>
        [Caption("组织")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Org { get; set; }

        /// <summary>
        /// 分类编码
        /// </summary>
        [Caption("分类编码")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string CustomerCategory { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        [Caption("分类名称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string CustomerCategory_Name { get; set; }

        /// <summary>
        /// 地区编码
        /// </summary>
        [Caption("地区编码")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Territory { get; set; }

        /// <summary>
        /// 地区名称
        /// </summary>
        [Caption("地区名称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Territory_Name { get; set; }

        /// <summary>
        /// 行业编码
        /// </summary>
        [Caption("行业编码")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string TradeCategory { get; set; }

        /// <summary>
        /// 行业名称
        /// </summary>
        [Caption("行业名称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string TradeCategory_Name { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [Caption("状态")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string State { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        [Source.Column("Effective_EffectiveDate", Source.ColumnType.VARCHAR, 191)]
        public string Created { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [Caption("更新时间")]
        [Source.Column("ModifiedOn", Source.ColumnType.VARCHAR, 191)]
        public string Updated { get; set; }
    }
}
