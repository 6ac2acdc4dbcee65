/*
 * Holds one virtual ID configuration row in mes_main.config_virtualId for a station and work
 * order. Each row stores the start and end barcodes, the serial-number part of each, a barcode
 * prefix and suffix, and a Status of 0 for unlocked or 1 for locked. Key is overridden only to
 * attach the _key column name and the primary-key attribute for the Apewer mapping. The Lucid
 * properties turn the Created and Updated stamps into readable time text each time they are read,
 * and GenerateStamp supplies the IRecordStamp value.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 虚拟Id配置信息表
    /// </summary>
    [SqlSugar.SugarTable("config_virtualId", "mes_main"), Table("config_virtualId", "mes_main"), Caption("虚拟Id配置信息表")]
    public class ConfigVirtualId : Record, IRecordStamp
    {
        /// <summary>
        /// Sets Flag to 1 on construction, so every instance built in code carries that flag value
        /// until something changes it before saving.
        /// </summary>
        public ConfigVirtualId()
        {
            this.Flag = 1;
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        [Caption("创建时间"), Column("_created", ColumnType.Int64, 191)]
        public long Created { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreatedLucid => global::Extensions.DateTime(Created).Lucid();

        /// <summary>
        /// 更新时间
        /// </summary>
        [Caption("更新时间"), Column("_updated", ColumnType.Int64, 191)]
        public long Updated { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string UpdatedLucid => global::Extensions.DateTime(Updated).Lucid();

        /// <summary>
        /// Uses the local clock through the Apewer Stamp extension, so stamps written by hosts in
        /// different time zones cannot be compared directly.
        /// </summary>
        public long GenerateStamp()
        {
            return System.DateTime.Now.Stamp();
        }

        /// <summary>
        /// 主键
        /// </summary>
        [Caption("主键"), Column("_key", ColumnType.Int64, 191), PrimaryKey]
        public override string Key { get; set; }

        /// <summary>
        /// 机台
        /// </summary>
        [Caption("机台"), Column("wks_id", ColumnType.Int64, 191)]
        public string WksId { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号"), Column("workorder", ColumnType.Int64, 191)]
        public string WorkOrder { get; set; }

        /// <summary>
        /// 开始条码
        /// </summary>
        [Caption("开始条码"), Column("start_number", ColumnType.Int64, 191)]
        public string StartNumber { get; set; }


        /// <summary>
        /// 开始条码流水号
        /// </summary>
        [Caption("开始条码流水号"), Column("start_water_code", ColumnType.Int64, 191)]
        public string StartWaterCode { get; set; }

        /// <summary>
        /// 条码前缀
        /// </summary>
        [Caption("条码前缀"), Column("prefix", ColumnType.Int64, 191)]
        public string prefix { get; set; }

        /// <summary>
        /// 条码后缀
        /// </summary>
        [Caption("条码后缀"), Column("suffix", ColumnType.Int64, 191)]
        public string suffix { get; set; }



        /// <summary>
        /// 终止条码
        /// </summary>
        [Caption("终止条码"), Column("end_number", ColumnType.Int64, 191)]
        public string EndNumber { get; set; }

        /// <summary>
        /// 终止条码流水号
        /// </summary>
        [Caption("终止条码流水号"), Column("end_water_code", ColumnType.Int64, 191)]
        public string EndWaterCode { get; set; }
        /// <summary>
        /// 状态0 未锁定 1锁定
        /// </summary>
        [Caption("状态0 未锁定 1锁定"), Column("status", ColumnType.Int64, 191)]
        public int Status { get; set; }

    }
}
