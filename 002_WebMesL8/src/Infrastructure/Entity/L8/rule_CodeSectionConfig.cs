/*
 * Maps rule_CodeSectionConfig in mes_main, the sections of a coding rule. Each section is tied to
 * its rule by CodingRule_Code, placed by CodeSection_Seq and given its own length. A section can
 * also carry SQL text, a start position, a message, and date calculation and replacement settings.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("rule_CodeSectionConfig", "mes_main", AllProperties = true)]
    [Caption("编码数据记录")]
    [SqlSugar.SugarTable("rule_CodeSectionConfig", "mes_main")]
    public class rule_CodeSectionConfig
    {
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [Caption("规则代码")]
        public string CodingRule_Code { get; set; }

        [Caption("节代码")]
        public string CodeSection_Code { get; set; }

        [Caption("节描述")]
        public string CodeSection_Decs { get; set; }

        [Caption("备注")]
        public string remark { get; set; }

        [Caption("编码集")]
        public string CodeCategory { get; set; }

        /// <summary>
        /// The name stands as spelled, and because no column attribute renames it, the property
        /// name is the column name.
        /// </summary>
        [Caption("节长度")]
        public int CodeSection_Lenght { get; set; }

        [Caption("节变更")]
        public bool CodeSection_Change { get; set; }

        [Caption("节顺序")]
        public int CodeSection_Seq { get; set; }

        /// <summary>
        /// Stores SQL as plain text; this class only carries the string.
        /// </summary>
        [Caption("SQL")]
        public string Sqlstring { get; set; }

        [Caption("起始位")]
        public string startfrom { get; set; }

        [Caption("信息")]
        public string Message { get; set; }

        [Caption("时间计算")]
        public string operation { get; set; }

        [Caption("时间替换")]
        public string replace { get; set; }
    }
}
