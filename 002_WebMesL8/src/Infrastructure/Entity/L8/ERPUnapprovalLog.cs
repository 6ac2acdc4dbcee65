using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// ERP托盘弃审日志
    /// </summary>
    [Caption("ERP 托盘弃审日志")]
    [Table("erp_unapproval_log", "mes_main", AllProperties = true)]
    [SugarTable("erp_unapproval_log", "mes_main")]
    public class ERPUnapprovalLog
    {
        /// <summary>
        /// 托盘号
        /// </summary>
        [Caption("托盘号")]
        [Column("pallet_nbr", ColumnType.Number191)]
        public string pallet_nbr { get; set; }
        /// <summary>
        /// 托盘弃审时间
        /// </summary>
        [Caption("托盘弃审时间")]
        [Column("time_stamp", ColumnType.Number191)]
        public long time_stamp { get; set; }
        /// <summary>
        /// 托盘弃审人
        /// </summary>
        [Caption("托盘弃审人")]
        [Column("user_name", ColumnType.Number191)]
        public string user_name { get; set; }
        /// <summary>
        /// 托盘原始状态
        /// </summary>
        [Caption("旧状态")]
        [Column("old_status", ColumnType.Number191)]
        public byte old_status { get; set; }

        /// <summary>
        /// 弃审时间字符式
        /// </summary>

        public string time_lucid { get => time_stamp.DateTime().Lucid(); }
    }
}
