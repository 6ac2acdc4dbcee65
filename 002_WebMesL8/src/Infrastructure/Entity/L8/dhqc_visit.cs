/*
 * Logs stacking-welding re-judgment results by virtual id and module serial number, with line,
 * area, result, judge and judgment time stored as strings.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("dhqc_visit", "mes_main", AllProperties = true)]
    [SugarTable("dhqc_visit", "mes_main")]
    [Caption("叠焊复判记录", null, null)]
    public class dhqc_visit
    {

        /// <summary>
        /// Id is a long auto-incrementing key declared for both libraries, unlike the int key of
        /// dh_defects.
        /// </summary>
        [Caption("ID", null, null)]
        [PrimaryKey, Incremental]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public long Id { get; set; }

        [Caption("虚拟id", null, null)]
        public string vid { get; set; }

        [Caption("组件序列号", null, null)]
        public string serial_nbr { get; set; }

        [Caption("线别", null, null)]
        public string line { get; set; }

        [Caption("车间", null, null)]
        public string areacode { get; set; }

        [Caption("判定结果", null, null)]
        public string result { get; set; }

        [Caption("判定人", null, null)]
        public string create_user { get; set; }

        [Caption("判定时间", null, null)]
        public string create_date { get; set; }
    }
}
