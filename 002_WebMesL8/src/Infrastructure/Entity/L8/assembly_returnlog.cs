/*
 * Maps the assembly_returnlog table, a log of module barcodes returned before lamination,
 * recording serial number, work order, process step, workstation visit text, component lot and
 * user.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("assembly_returnlog", "mes_main", AllProperties = true)]
    [SugarTable("assembly_returnlog", "mes_main")]
    [Caption("层压前条码退回记录表", null, null)]
    public class assembly_returnlog
    {
        /// <summary>
        /// SqlSugar treats ID as an identity key, so inserts through SqlSugar leave the value to
        /// the database; no Apewer key attribute is declared.
        /// </summary>
        [Caption("ID", null, null)]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }

        [Caption("组件序列号", null, null)]
        public string serial_nbr { get; set; }

        [Caption("工单号", null, null)]
        public string workorder { get; set; }

        [Caption("创建时间", null, null)]
        public DateTime create_date { get; set; }

        /// <summary>
        /// process_idx is a byte, so the step index is limited to 0 through 255.
        /// </summary>
        [Caption("流程序号", null, null)]
        public byte process_idx { get; set; }

        [Caption("流程代码", null, null)]
        public string process_code { get; set; }

        [Caption("过站", null, null)]
        [Column(ColumnType.Text, 191)]
        public string workstation_visit { get; set; }

        [Caption("子批号", null, null)]
        [Column(ColumnType.Text, 191)]
        public string componnet_lot { get; set; }

        [Caption("用户名", null, null)]
        public string username { get; set; }
    }
}
