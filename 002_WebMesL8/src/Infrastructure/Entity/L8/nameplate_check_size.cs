/*
 * Maps imported size and weight parameters per label form to nameplate_check_size for both data
 * layers. Every value, createTime included, is a string, so units such as the millimetres in the
 * module_size caption are not enforced.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("名牌检测尺寸重量参数导入"), Table("nameplate_check_size", "mes_level2_iface", AllProperties = true), SugarTable("nameplate_check_size", "mes_level2_iface")]
    public class nameplate_check_size
    {
        /// <summary>
        /// The database generates id on insert; leave it unset on new records.
        /// </summary>
        [Caption("主键id"), SugarColumn(IsPrimaryKey = true, IsIdentity = true), Column("id", ColumnType.Bytes, 191), Incremental, PrimaryKey()]
        public int id { get; set; }

        [Caption("标签形式")]
        public string family_code { get; set; }

        [Caption("电流（25A）")]
        public string series_fuse { get; set; }

        [Caption("module_size(mm)")]
        public string module_size { get; set; }

        [Caption("weight_nh")]
        public string weight_nh { get; set; }

        [Caption("weight_nb")]
        public string weight_nb { get; set; }

        [Caption("createTime")]
        public string createTime { get; set; }

    }
}
