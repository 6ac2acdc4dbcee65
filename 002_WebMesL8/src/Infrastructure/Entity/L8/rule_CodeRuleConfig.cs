/*
 * Maps rule_CodeRuleConfig in mes_main, with one header row per coding rule holding its type,
 * total length, status flag, lock and starting serial number. Rows in rule_CodeSectionConfig carry
 * the same rule code.
 */
using Apewer;
using Apewer.Source;
using Source = Apewer.Source;
using SqlSugar;
using System;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    [Source.Table("rule_CodeRuleConfig", "mes_main", AllProperties = true)]
    [Caption("编码规则组")]
    [SqlSugar.SugarTable("rule_CodeRuleConfig", "mes_main")]
    public class rule_CodeRuleConfig
    {
        [Caption("规则代码")]
        [SugarColumn(IsPrimaryKey = true)]
        public string CodingRule_Code { get; set; }

        [Caption("描述")]
        public string CodingRule_Describe { get; set; }

        [Caption("类型")]
        public string CodingRule_Type { get; set; }

        [Caption("长度")]
        public int CodingRule_Length { get; set; }

        /// <summary>
        /// Defaults to 1, the valid state in the caption's 1/2/3 scheme.
        /// </summary>
        [Caption("1：有效 2：删除,3：禁用")]
        public Int64 flag { get; set; } = 1;

        /// <summary>
        /// Both stamps are taken when the object is constructed, and Updated keeps that value
        /// unless a caller sets it again.
        /// </summary>
        [Caption("创建时间")]
        public Int64 Created { get; set; } = DateTime.Now.Stamp();

        [Caption("最后更新时间")]
        public Int64 Updated { get; set; } = DateTime.Now.Stamp();

        [Caption("锁定")]
        public bool isLocking_Flag { get; set; }

        [Caption("起始流水码")]
        public string StartingSerialNbr { get; set; }
    }
}
