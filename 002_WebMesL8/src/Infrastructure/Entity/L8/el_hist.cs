/*
 * Holds the same columns as el in table el_hist, keyed by a database-generated aiid instead of
 * serial number and machine. A module can therefore have any number of rows per machine.
 */
using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("EL 历史")]
    [Table("el_hist", "mes_level2_iface", AllProperties = true)]
    [SqlSugar.SugarTable("el_hist", "mes_level2_iface")]
	public class el_hist
	{
        /// <summary>
        /// This is an identity column for SqlSugar, so the database assigns the value on insert.
        /// </summary>
        [Caption("ID")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int aiid { get; set; }

        [Caption("组件序列号")]
        public string serial_nbr { get; set; }

        [Caption("机台号")]
        public string wks_id { get; set; }

        [Caption("测试时间")]
        public DateTime wks_visit_date { get; set; }

        [Caption("等级")]
        public string el_grade { get; set; }

        [Caption("站点编码")]
        public string process_code { get; set; }

        [Caption("文件路径")]
        public string el_path { get; set; }

        [Caption("用户")]
        public string Operator { get; set; }
    }
}
