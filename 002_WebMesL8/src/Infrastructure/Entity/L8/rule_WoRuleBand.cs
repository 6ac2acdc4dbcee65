using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{

    /// <summary>
    /// 工单的生码规则和包装规则
    /// </summary>
    [Caption("工单的生码规则和包装规则")]
    [Table("rule_WoRuleBand", "mes_main", AllProperties = true)]
    [SugarTable("rule_WoRuleBand", "mes_main")]
    public class rule_WoRuleBand
    {
        /// <summary>
        /// ID
        /// </summary>
        [Caption("ID")]        
        [SugarColumn(IsPrimaryKey =true,IsIdentity =true)]       
        public int id { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        [Caption("工单号")]
        public string workorder { get; set; }
        /// <summary>
        /// 生码编码规则
        /// </summary>
        [Caption("生码编码规则")]
        public string CodingRule_SM { get; set; }
        /// <summary>
        /// 包装编码规则
        /// </summary>
        [Caption("包装编码规则")]
        public string CodingRule_Pack { get; set; }
    }
}
