/*
 * Maps rule_Create_NewWorkorder in mes_main, the option values chosen for a work order. Each row
 * is one option with its group, code, descriptions, attribute, optional SQL, a message to show and
 * a completion value.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("rule_Create_NewWorkorder", "mes_main", AllProperties = true)]
    [Caption("规则具体信息")]
    [SqlSugar.SugarTable("rule_Create_NewWorkorder", "mes_main")]
    public class rule_Create_NewWorkorder
    {
        [Caption("ID")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [Caption("工单号")]
        public string workorder { get; set; }

        [Caption("选项组代码")]
        public string SourceGroup_Code { get; set; }

        [Caption("选项组描述")]
        public string SourceGroup_Desc { get; set; }

        [Caption("选项代码")]
        public string Source_Code { get; set; }

        [Caption("选项描述")]
        public string Source_Desc { get; set; }

        [Caption("属性")]
        public string Attribute { get; set; }

        [Caption("SQL")]
        public string SqlString { get; set; }

        [Caption("提示信息展示")]
        public string Message { get; set; }

        /// <summary>
        /// Per its caption, repeated options can only appear when this key is set; without it, rows
        /// for the same option cannot be associated.
        /// </summary>
        [Caption("选项key ,缺少无法出现重复选项，否则会无法关联")]
        public string setkey { get; set; }

        [Caption("完成")]
        public int container_complete { get; set; }
    }
}
