using Apewer;
namespace WebMes_L8.Infrastructure.Entity.MesMain
{
    /// <summary> 存储地址映射配置表 </summary> 
    [Caption("存储地址映射配置表")]
    [Apewer.Source.Table("config_store_mapping", "mes_main")]
    public class ConfigStoreMapping : Apewer.Source.Record
    {
        /// <summary> 主键 </summary> 
        [Apewer.Source.Column("_key", Apewer.Source.ColumnType.Text, 32)]
        [Apewer.Source.PrimaryKey]
        [Caption("主键")]
        override public string Key { get { return base.Key; } set { base.Key = value; } }
        /// <summary> 标记 </summary> 
        [Apewer.Source.Column("_flag", Apewer.Source.ColumnType.NVarChar, 191)]
        [Caption("标记")]
        override public long Flag { get { return base.Flag; } set { base.Flag = value; } }
        /// <summary> 网页主机 </summary>
        [Apewer.Source.Column("web_host", Apewer.Source.ColumnType.NVarChar, 191)]
        [Caption("网页主机")]
        public string WebHost { get; set; }
        /// <summary> 存储源 </summary>
        [Apewer.Source.Column("store_origin", Apewer.Source.ColumnType.NVarChar, 191)]
        [Caption("存储源")]
        public string StoreOrigin { get; set; }
    }
}
