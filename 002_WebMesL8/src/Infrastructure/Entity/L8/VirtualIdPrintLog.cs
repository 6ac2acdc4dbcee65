/*
 * Stores one row per print action reported by the printing side: the printer's IP address, the
 * user, the code the module carried during welding and its serial number, plus Created/Updated
 * stamps with readable views.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 虚拟 ID 打印日志 
    /// </summary>
    [Caption("虚拟 ID 打印日志，每条记录来自打印端的打印动作")]
    [Table("virtualid_print_log", "mes_main")]
    [SugarTable("virtualid_print_log", "mes_main")]
    public class VirtualIdPrintLog : Record, IRecordStamp, IRecord
    {
        public VirtualIdPrintLog()
        {
            // New log entries start with the inherited Flag at 1.
            Flag = 1;
        }

        [Caption("创建时间")]
        [Column("_created", ColumnType.Number191)]
        public long Created { get; set; }

        /// <summary>
        /// Formatted from Created on each read.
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
        /// Held as a plain string, so this class enforces no address format.
        /// </summary>
        [Caption("执行打印的 IP 地址")]
        [Column(ColumnType.Number191)]
        public string ip { get; set; }

        [Caption("执行打印的用户名")]
        [Column(ColumnType.Number191)]
        public string username { get; set; }

        [Caption("组件在焊接期间使用的编码")]
        [Column(ColumnType.Number191)]
        public string code { get; set; }

        [Caption("组件序列号")]
        [Column(ColumnType.Number191)]
        public string serial_nbr { get; set; }
    }
}
