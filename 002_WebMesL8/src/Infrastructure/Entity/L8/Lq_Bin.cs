using Apewer;
using Source = Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 库位（星川）
    /// </summary>
    [Caption("库位（星川）")]
    [Source.Table("lq_bin", "mes_level4_iface", AllProperties = true)]
    [SqlSugar.SugarTable("lq_bin", "mes_level4_iface")]
    public class Lq_Bin
    {
        /// <summary>
        /// 库位主键
        /// </summary>
        [Caption("库位主键")]
        [Source.Column("Bin", Source.ColumnType.VARCHAR, 191)]
        public string Id { get; set; }

        /// <summary>
        /// 仓库 ID
        /// </summary>
        [Caption("仓库 ID")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string Warehouse { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [Caption("编码")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string BinCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Caption("名称")]
        [Source.Column(Source.ColumnType.VARCHAR, 191)]
        public string BinName { get; set; }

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
