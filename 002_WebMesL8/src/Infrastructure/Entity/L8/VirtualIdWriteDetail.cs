/*
 * Tracks each virtual-ID write to a line machine: the barcode and its serial part, the machine,
 * the key of the virtual-ID configuration it came from, a write stamp, and a result code with an
 * error message. The result code is 1 when the line has fetched the ID, 2 when the line reports
 * success and 3 when it reports failure. Key overrides the inherited Record key and is marked as
 * the primary key in column _key. WriteDate and WriteTime are both formatted from WriteStamp on
 * each read and differ only in the Lucid flags passed.
 */
using System;
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 虚拟Id写入明细表
    /// </summary>
    [Table("virtualId_write_detail", "mes_main")]
    [SugarTable("virtualId_write_detail", "mes_main")]
    [Caption("虚拟Id写入明细表")]
    public class VirtualIdWriteDetail : Record, IRecordStamp, IRecord
    {
        public VirtualIdWriteDetail()
        {
            // New detail rows start with the inherited Flag at 1.
            Flag = 1;
        }

        /// <summary>
        /// Creation stamp in column _created, kept separate from WriteStamp, which records the
        /// write itself.
        /// </summary>
        [Caption("创建时间")]
        [Column("_created", ColumnType.Number191)]
        public long Created { get; set; }

        /// <summary>
        /// Getter-only text form of Created.
        /// </summary>
        public string CreatedLucid { get => Created.DateTime().Lucid(); }

        /// <summary>
        /// Update stamp stored in column _updated.
        /// </summary>
        [Caption("更新时间")]
        [Column("_updated", ColumnType.Number191)]
        public long Updated { get; set; }

        /// <summary>
        /// Getter-only text form of Updated, formatted like CreatedLucid.
        /// </summary>
        public string UpdatedLucid { get => Updated.DateTime().Lucid(); }

        /// <summary>
        /// 自动生成戳。
        /// </summary>
        public long GenerateStamp() => DateTime.Now.Stamp();

        /// <summary>
        /// 主键
        /// </summary>
        [PrimaryKey]
        [Caption("主键")]
        [Column("_key", ColumnType.Number191)]
        public override string Key { get; set; }

        /// <summary>
        /// 机台号
        /// </summary>
        [Caption("机台号")]
        [Column("wks_id", ColumnType.Number191)]
        public string WksId { get; set; }

        /// <summary>
        /// 虚拟ID配置信息表外键
        /// </summary>
        [Caption("虚拟ID配置信息表主键")]
        [Column("config_key", ColumnType.Number191)]
        public string ConfigKey { get; set; }

        /// <summary>
        /// 条码号
        /// </summary>
        [Caption("条码号")]
        [Column("number", ColumnType.Number191)]
        public string Number { get; set; }


        /// <summary>
        /// 条码流水号
        /// </summary>
        [Caption("条码流水号")]
        [Column("water_code", ColumnType.Number191)]
        public string WaterCode { get; set; }

        /// <summary>
        /// 写入时间戳
        /// </summary>
        [Caption("写入时间戳")]
        [Column("write_stamp", ColumnType.Number191)]
        public long WriteStamp { get; set; }


        /// <summary>
        /// 写入结果: 1:流水线已获取，2：流水线返回写入成功,3:流水线写入失败,
        /// </summary>
        [Caption("写入结果: 1:流水线已获取，2：流水线返回写入成功,3:流水线写入失败,")]
        [Column("write_results", ColumnType.Number191)]
        public int WriteResults { get; set; }


        /// <summary>
        /// 错误信息
        /// </summary>
        [Caption("错误信息")]
        [Column("msg", ColumnType.Number191)]
        public string Msg { get; set; }

        /// <summary>
        /// 写入日期
        /// </summary>
        [Caption("写入日期")]
        public string WriteDate => WriteStamp.DateTime().Lucid(true, false, false, false);

        /// <summary>
        /// 写入时间
        /// </summary>
        [Caption("写入时间")]
        public string WriteTime => WriteStamp.DateTime().Lucid(true, true, true, false);
    }
}
