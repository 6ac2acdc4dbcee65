/*
 * Logs each nameplate information request from a labeling machine, per the class caption: the
 * module serial number, the call time, the caller IP, a success flag, an error message and the raw
 * API response. Apewer and SqlSugar both map it to nameplate_print_info_log in mes_level2_iface.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("铭牌打印信息日志（在贴标机获取铭牌信息的时候写入此记录）")]
    [Table("nameplate_print_info_log", "mes_level2_iface", AllProperties = true)]
    [SqlSugar.SugarTable("nameplate_print_info_log", "mes_level2_iface")]
    public class NameplatePrintInfoLog
    {
        /// <summary>
        /// Both mappers mark this as the primary key and as auto-incrementing, so the database
        /// assigns the value on insert.
        /// </summary>
        [Caption("ID")]
        [Column(ColumnType.NVarChar191)]
        [PrimaryKey]
        [Incremental]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long id { get; set; }

        [Caption("组件序列号")]
        [Column(ColumnType.NVarChar, 50)]
        public string serial_nbr { get; set; }

        [Caption("API 时间")]
        [Column(ColumnType.NVarChar191)]
        public DateTime api_visit { get; set; }

        [Caption("IP")]
        [Column(ColumnType.NVarChar191)]
        public string ip { get; set; }

        [Caption("成功")]
        [Column(ColumnType.NVarChar191)]
        public int success { get; set; }

        [Caption("错误信息")]
        [Column(ColumnType.NVarChar191)]
        public string message { get; set; }

        [Caption("API 响应")]
        [Column(ColumnType.NText)]
        public string api_response { get; set; }
    }
}
