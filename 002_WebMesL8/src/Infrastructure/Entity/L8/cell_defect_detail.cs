/*
 * Maps one row of cell_defect_detail, a tally of cell defects and breakage per area, line, date
 * and shift, for both the Apewer.Source and SqlSugar data layers, each reading its own attributes
 * on this class. The counts run stage by stage: incoming material, scribing, suction breakage at
 * welders 1 to 9, bad strings and breakage per machine, then the lab group, other breakage and
 * totals. Each stage has a free-text remark. The class only holds values and derives nothing.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// Both table attributes name the same table, so a read through either data layer returns the
    /// same rows.
    /// </summary>
    [Caption("电池片不良明细"), Table("cell_defect_detail", "mes_level2_iface", AllProperties = true), SugarTable("cell_defect_detail","mes_level2_iface")]
    public class cell_defect_detail
    {
        /// <summary>
        /// The database generates the key on insert (identity for SqlSugar, Incremental for
        /// Apewer), so leave id at 0 when you create a record rather than choosing a value.
        /// </summary>
        [Caption("主键id"), SugarColumn(IsPrimaryKey = true, IsIdentity = true), Column("id", ColumnType.Bytes, 191), Incremental, PrimaryKey()]
        public int id { get; set; }

        /// <summary>
        /// Under SqlSugar's default mapping, a property without a SugarColumn attribute binds to
        /// the column with the same name, so renaming any property below changes the column it
        /// reads and writes.
        /// </summary>
        [Caption("车间")]
        public string area_code { get; set; }

        [Caption("线别")]
        public string line_id { get; set; }

        [Caption("日期")]
        public string belong_date { get; set; }

        [Caption("班次")]
        public string shift_type { get; set; }

        [Caption("厂家")]
        public string supplier_name { get; set; }

        /// <summary>
        /// The counts are doubles, so a fractional value stored in the table reads back without
        /// being truncated.
        /// </summary>
        [Caption("投入数")]
        public double input_num { get; set; }

        [Caption("崩边脱晶")]
        public double material_bbtj_num { get; set; }

        [Caption("缺角")]
        public double material_qj_num { get; set; }

        [Caption("氧化")]
        public double material_yh_num { get; set; }

        [Caption("其它")]
        public double materia_other_num { get; set; }

        [Caption("吸附破片数")]
        public double scribing_xf_num { get; set; }

        [Caption("划片破片数")]
        public double scribing_hp_num { get; set; }

        /// <summary>
        /// The suffix is the machine number, 1 to 9, and the weldp_ and lab_ groups use the same
        /// numbering, so adding a machine means adding a property to each of the three groups.
        /// </summary>
        [Caption("1号焊接机吸附破片数")]
        public double weld_fragment_num1 { get; set; }

        [Caption("2号焊接机吸附破片数")]
        public double weld_fragment_num2 { get; set; }

        [Caption("3号焊接机吸附破片数")]
        public double weld_fragment_num3 { get; set; }

        [Caption("4号焊接机吸附破片数")]
        public double weld_fragment_num4 { get; set; }

        [Caption("5号焊接机吸附破片数")]
        public double weld_fragment_num5 { get; set; }

        [Caption("6号焊接机吸附破片数")]
        public double weld_fragment_num6 { get; set; }

        [Caption("7号焊接机吸附破片数")]
        public double weld_fragment_num7 { get; set; }

        [Caption("8号焊接机吸附破片数")]
        public double weld_fragment_num8 { get; set; }

        [Caption("9号焊接机吸附破片数")]
        public double weld_fragment_num9 { get; set; }

        [Caption("1号机不良串")]
        public double weldp_bd_num1 { get; set; }

        [Caption("1号机破片数")]
        public double weldp_fragment_num1 { get; set; }

        [Caption("2号机不良串")]
        public double weldp_bd_num2 { get; set; }

        [Caption("2号机破片数")]
        public double weldp_fragment_num2 { get; set; }

        [Caption("3号机不良串")]
        public double weldp_bd_num3 { get; set; }

        [Caption("3号机破片数")]
        public double weldp_fragment_num3 { get; set; }

        [Caption("4号机不良串")]
        public double weldp_bd_num4 { get; set; }

        [Caption("4号机破片数")]
        public double weldp_fragment_num4 { get; set; }

        [Caption("5号机不良串")]
        public double weldp_bd_num5 { get; set; }

        [Caption("5号机破片数")]
        public double weldp_fragment_num5 { get; set; }

        [Caption("6号机不良串")]
        public double weldp_bd_num6 { get; set; }

        [Caption("6号机破片数")]
        public double weldp_fragment_num6 { get; set; }

        [Caption("7号机不良串")]
        public double weldp_bd_num7 { get; set; }

        [Caption("7号机破片数")]
        public double weldp_fragment_num7 { get; set; }

        [Caption("8号机不良串")]
        public double weldp_bd_num8 { get; set; }

        [Caption("8号机破片数")]
        public double weldp_fragment_num8 { get; set; }

        [Caption("9号机不良串")]
        public double weldp_bd_num9 { get; set; }

        [Caption("9号机破片数")]
        public double weldp_fragment_num9 { get; set; }

        [Caption("1号焊接机")]
        public double lab_back_num1 { get; set; }

        [Caption("1号机破片数")]
        public double lab_fragment_num1 { get; set; }

        [Caption("2号焊接机")]
        public double lab_back_num2 { get; set; }

        [Caption("2号机破片数")]
        public double lab_fragment_num2 { get; set; }

        [Caption("3号焊接机")]
        public double lab_back_num3 { get; set; }

        [Caption("3号机破片数")]
        public double lab_fragment_num3 { get; set; }

        [Caption("4号焊接机")]
        public double lab_back_num4 { get; set; }

        [Caption("4号机破片数")]
        public double lab_fragment_num4 { get; set; }

        [Caption("5号焊接机")]
        public double lab_back_num5 { get; set; }

        [Caption("5号机破片数")]
        public double lab_fragment_num5 { get; set; }

        [Caption("6号焊接机")]
        public double lab_back_num6 { get; set; }

        [Caption("6号机破片数")]
        public double lab_fragment_num6 { get; set; }

        [Caption("6号焊接机")]
        public double lab_back_num7 { get; set; }

        [Caption("6号机破片数")]
        public double lab_fragment_num7 { get; set; }

        [Caption("6号焊接机")]
        public double lab_back_num8 { get; set; }

        [Caption("6号机破片数")]
        public double lab_fragment_num8 { get; set; }

        [Caption("6号焊接机")]
        public double lab_back_num9 { get; set; }

        [Caption("6号机破片数")]
        public double lab_fragment_num9 { get; set; }

        [Caption("其它破片数")]
        public double other_fragment_num { get; set; }

        /// <summary>
        /// This total is stored, not computed: nothing here sums the per-stage counts, so it agrees
        /// with them only if the writer makes it agree.
        /// </summary>
        [Caption("总破片数")]
        public double total_count { get; set; }

        /// <summary>
        /// The rate is text, so its format is whatever the writer produced; parse it before doing
        /// any arithmetic.
        /// </summary>
        [Caption("总破片率")]
        public string total_fragment_rate { get; set; }

        [Caption("创建人")]
        public string create_user { get; set; }

        /// <summary>
        /// Nullable, so a record created without a time stores null rather than DateTime's default
        /// value.
        /// </summary>
        [Caption("时间")]
        public DateTime? create_time { get; set; }

        [Caption("来料备注")]
        public string llremark { get; set; }

        [Caption("划片备注")]
        public string hpremark { get; set; }

        [Caption("焊机吸附备注")]
        public string hjxfremark { get; set; }

        [Caption("焊接串备注")]
        public string hjcremark { get; set; }

        [Caption("叠返备注")]
        public string dfremark { get; set; }

        /// <summary>
        /// A new object starts with _flag set to 1, so records built in code carry 1 unless the
        /// caller changes it. Rows read back hold whatever the table has.
        /// </summary>
        [Caption("标记是否有效")]
        public int _flag { get; set; } = 1;

    }
}
