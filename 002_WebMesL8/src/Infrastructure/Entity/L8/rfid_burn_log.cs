/*
 * Maps one RFID burn log entry to rfid_burn_log for both data layers. An entry records when the
 * call and the burn happened, the outcome, and the module serial number, model, origin, electrical
 * and certification data written with it. Every value except the key and the two times is a
 * string.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("RFID 烧录日志"), Table("rfid_burn_log", "mes_level2_iface", AllProperties = true), SugarTable("rfid_burn_log", "mes_level2_iface")]
    public class rfid_burn_log
    {
        /// <summary>
        /// Here the Apewer column type is INTEGER rather than Bytes as in the other tables; the
        /// database still assigns id on insert.
        /// </summary>
        [Caption("主键id"), SugarColumn(IsPrimaryKey = true, IsIdentity = true), Column("id", ColumnType.INTEGER), Incremental, PrimaryKey()]
        public int id { get; set; }

        /// <summary>
        /// Both times are non-nullable DateTime, so an entry saved without setting them carries
        /// DateTime's default value rather than null.
        /// </summary>
        [Caption("车间")]
        public DateTime api_time { get; set; }

        [Caption("线别")]
        public DateTime burn_time { get; set; }

        /// <summary>
        /// The outcome is text, not a bool, so checks against it are string comparisons.
        /// </summary>
        [Caption("日期")]
        public string success { get; set; }

        [Caption("班次")]
        public string message { get; set; }

        [Caption("组件序列号")]
        public string sn { get; set; }

        [Caption("型号")]
        public string model { get; set; }

        [Caption("制造商信息")]
        public string module_country { get; set; }

        [Caption("制造商信息")]
        public string module_manufacturer { get; set; }

        [Caption("制造商信息")]
        public string module_date { get; set; }

        [Caption("制造商信息")]
        public string cell_country { get; set; }

        [Caption("制造商信息")]
        public string cell_manufacturer { get; set; }

        [Caption("制造商信息")]
        public string cell_date { get; set; }

        /// <summary>
        /// Electrical readings are kept as text exactly as supplied; parse them before any
        /// arithmetic.
        /// </summary>
        [Caption("pmax")]
        public string pmax { get; set; }

        [Caption("isc")]
        public string isc { get; set; }

        [Caption("voc")]
        public string voc { get; set; }

        [Caption("iv")]
        public string iv { get; set; }

        [Caption("imp")]
        public string imp { get; set; }

        [Caption("vmp")]
        public string vmp { get; set; }

        [Caption("ff")]
        public string ff { get; set; }

        [Caption("认证信息")]
        public string iec_date { get; set; }

        [Caption("认证信息")]
        public string iec_lab { get; set; }

        [Caption("BIS")]
        public string bis { get; set; }

        [Caption("ISO")]
        public string iso { get; set; }

    }
}
