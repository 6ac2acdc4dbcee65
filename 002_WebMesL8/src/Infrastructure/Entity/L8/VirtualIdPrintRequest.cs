/*
 * Stores one row per print request coming from the production line. Each row records the
 * requesting IP and machine (wks_id), the welding-stage code, and the serial number as it stood
 * when the request was made. username is filled only when it is entered manually. Created/Updated
 * stamps come with readable views.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// 虚拟 ID 打印请求 
    /// </summary>
    [Caption("虚拟 ID 打印请求，每条记录来自流水线的每次打印请求")]
    [Table("virtualid_print_request", "mes_main")]
    [SugarTable("virtualid_print_request", "mes_main")]
    public class VirtualIdPrintRequest : Record, IRecordStamp, IRecord
    {
        public VirtualIdPrintRequest()
        {
            // Sets the inherited Flag to 1 on construction.
            Flag = 1;
        }

        [Caption("创建时间")]
        [Column("_created", ColumnType.Number191)]
        public long Created { get; set; }

        public string CreatedLucid { get => Created.DateTime().Lucid(); }

        [Caption("修改时间")]
        [Column("_updated", ColumnType.Number191)]
        public long Updated { get; set; }

        public string UpdatedLucid { get => Updated.DateTime().Lucid(); }

        /// <summary>
        /// 自动生成戳。
        /// </summary>
        public long GenerateStamp() => DateTime.Now.Stamp();

        [Caption("发起打印请求的 IP 地址")]
        [Column(ColumnType.Number191)]
        public string ip { get; set; }

        [Caption("执行打印的用户名（仅限于手动输入）")]
        [Column(ColumnType.Number191)]
        public string username { get; set; }

        [Caption("发起打印请求的机台")]
        [Column(ColumnType.Number191)]
        public string wks_id { get; set; }

        [Caption("组件在焊接期间使用的编码")]
        [Column(ColumnType.Number191)]
        public string code { get; set; }

        /// <summary>
        /// The serial is captured at request time, so this row keeps that value even if the
        /// module's serial changes later.
        /// </summary>
        [Caption("组件序列号，以请求时为准")]
        [Column(ColumnType.Number191)]
        public string serial_nbr { get; set; }
    }
}
