/*
 * Describes one row of the dicing information entry table in mes_main, mapped under the same table
 * name for both Apewer.Source and SqlSugar. Each instance carries Created/Updated stamps with
 * readable text views, plus the machine, shift, cell supplier and cell size, and per-shift
 * quantity counts.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("dicing_info_input", "mes_main", AllProperties = true)]
    [SugarTable("dicing_info_input", "mes_main")]
    [Caption("划片信息录入（calrovik）")]
    public class DicingInfoInput : Record, IRecordStamp, IRecord
    {
        public DicingInfoInput()
        {
            // New instances start with the inherited Flag set to 1.
            Flag = 1;
        }

        [Caption("创建时间")]
        [Column("_created", ColumnType.Number191)]
        public long Created { get; set; }

        /// <summary>
        /// Getter-only text form of Created, rebuilt from it on each read, so it always matches the
        /// current stamp.
        /// </summary>
        public string CreatedLucid { get => Created.DateTime().Lucid(); }

        [Caption("更新时间")]
        [Column("_updated", ColumnType.Number191)]
        public long Updated { get; set; }

        public string UpdatedLucid { get => Updated.DateTime().Lucid(); }

        /// <summary>
        /// 自动生成戳。
        /// </summary>
        public long GenerateStamp() => DateTime.Now.Stamp();

        /// <summary>
        /// Held as a long number, not as a DateTime.
        /// </summary>
        [Caption("录入日期")]
        public long input_date { get; set; }

        [Caption("机台号")]
        public string wks_id { get; set; }

        [Caption("班次")]
        public string class_type { get; set; }

        [Caption("电池片厂家")]
        public string cell_supplier { get; set; }

        [Caption("电池片规格")]
        public string cell_size { get; set; }

        /// <summary>
        /// Like the other counts below, this is a double, so fractional quantities are accepted.
        /// </summary>
        [Caption("投产数量")]
        public double production_number { get; set; }

        [Caption("返修领料")]
        public double rework_receive_number { get; set; }

        [Caption("来料不良")]
        public double purchase_defect { get; set; }

        [Caption("机损破片")]
        public double machine_defect { get; set; }

        [Caption("ng片")]
        public double ng_defect { get; set; }

        [Caption("记录人")]
        public string recorder { get; set; }

        [Caption("备注")]
        public string remark { get; set; }
    }
}
