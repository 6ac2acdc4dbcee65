/*
 * Holds the EL test result of a module at a machine: grade, station code, image file path,
 * operator and test time, in table el of mes_level2_iface.
 */
using Apewer;
using Apewer.Source;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Caption("EL")]
    [Table("el", "mes_level2_iface", AllProperties = true)]
    [SqlSugar.SugarTable("el", "mes_level2_iface")]
	public class el
	{
        /// <summary>
        /// serial_nbr and wks_id together form SqlSugar's composite key, so each module has at most
        /// one row per machine.
        /// </summary>
        [Caption("组件序列号")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public string serial_nbr { get; set; }

        [Caption("机台号")]
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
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
