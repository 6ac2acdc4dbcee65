using Apewer;
using Apewer.Source;
using Source = Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 料品分类（星川）
    /// </summary>
    [Caption("料品分类（星川）")]
    [Source.Table("lq_category", "mes_level4_iface", AllProperties = true)]
    [SqlSugar.SugarTable("lq_category", "mes_level4_iface")]
    public class lq_Category
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Caption("主键")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string ID { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [Caption("编码")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Caption("名称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Name { get; set; }

        /// <summary>
        /// 组织
        /// </summary>
        [Caption("组织")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Org { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Created { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [Caption("更新时间")]
        [Source.Column("ModifiedOn", Source.ColumnType.VARCHAR, 191)]
        public string Updated { get; set; }
    }
}
