/*
 * Maps imported nameplate electrical parameters, keyed by label form in family_code, to
 * nameplate_check for both data layers. Every measured value, including the STC and BNPI power,
 * voltage and current figures, is a string. The values are therefore stored exactly as imported
 * and must be parsed before comparison or arithmetic.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("名牌检测电性能参数导入"), Table("nameplate_check", "mes_level2_iface", AllProperties = true), SugarTable("nameplate_check", "mes_level2_iface")]
    public class nameplate_check
    {
        /// <summary>
        /// The database generates id on insert for both layers, so leave it unset on new records.
        /// </summary>
        [Caption("主键id"), SugarColumn(IsPrimaryKey = true, IsIdentity = true), Column("id", ColumnType.Bytes, 191), Incremental, PrimaryKey()]
        public int id { get; set; }

         [Caption("标签形式")]
        public string family_code { get; set; }

        [Caption("尺寸")]
        public string module_size { get; set; }

        [Caption("电流")]
        public string series_fuse { get; set; }

        [Caption("重量")]
        public string weight { get; set; }

        [Caption("stc-power")]
        public string stc_power { get; set; }

        [Caption("stc-vmp")]
        public string stc_vmp { get; set; }

        [Caption("stc-imp")]
        public string stc_imp { get; set; }

        [Caption("stc-voc")]
        public string stc_voc { get; set; }

        [Caption("stc-isc")]
        public string stc_isc { get; set; }

        [Caption("bnpi_pmax")]
        public string bnpi_pmax { get; set; }

        [Caption("bnpi_vmp")]
        public string bnpi_vmp { get; set; }

        [Caption("bnpi_imp")]
        public string bnpi_imp { get; set; }

        [Caption("bnpi_voc")]
        public string bnpi_voc { get; set; }

        [Caption("bnpi_isc")]
        public string bnpi_isc { get; set; }

        [Caption("bsi_isc")]
        public string bsi_isc { get; set; }

        /// <summary>
        /// The timestamps are strings too, so their format is whatever the importer wrote, and they
        /// compare as text, not as times.
        /// </summary>
        [Caption("创建时间")]
        public string createTime { get; set; }

        [Caption("更新时间")]
        public string updateTime { get; set; }

        /// <summary>
        /// Per its caption, this holds the label record that adds power-based replacement; it is
        /// kept apart from family_code.
        /// </summary>
        [Caption("增加功率替换的标签记录")]
        public string family_code_power { get; set; }

    }
}
