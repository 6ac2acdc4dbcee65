using Apewer;
using Source = Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 计量单位（星川）
    /// </summary>
    [Caption("计量单位（星川）")]
    [Source.Table("lq_uom", "mes_level4_iface", AllProperties = true)]
    [SqlSugar.SugarTable("lq_uom", "mes_level4_iface")]
    public class Lq_Uom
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
        /// 副单位
        /// </summary>
        [Caption("副单位")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string BaseUOM { get; set; }

        /// <summary>
        /// 主副单位转换率
        /// </summary>
        [Caption("主副单位转换率")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string RatioToBase { get; set; }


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
