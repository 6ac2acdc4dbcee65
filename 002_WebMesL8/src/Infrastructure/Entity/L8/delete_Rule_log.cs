/*
 * Logs deletions of a work order's coding and packing rules, storing the rule, the user and the
 * deletion time as text.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Table("delete_Rule_log", "mes_main", AllProperties = true)]
    [SugarTable("delete_Rule_log", "mes_main")]
    [Caption("记录工单的生码规则和包装规则删除记录", null, null)]
    public class delete_Rule_log
    {

        /// <summary>
        /// id is an auto-incrementing key for both Apewer and SqlSugar.
        /// </summary>
        [Caption("ID", null, null)]
        [PrimaryKey, Incremental]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [Caption("编码规则", null, null)]
        public string CodingRule { get; set; }

        [Caption("用户名", null, null)]
        public string username { get; set; }

        [Caption("删除时间", null, null)]
        public string delete_time { get; set; }
    }
}
