/*
 * Manages coding rule definitions in rule_CodeRuleConfig: option lists filtered by type and flag,
 * paged search, lookup by code, insert, partial edit, and locking through isLocking_Flag. Rules
 * are addressed by CodingRule_Code throughout. Deleting a rule's detail rows works on
 * rule_CodeSectionConfig, a separate table keyed by the same code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 工单编码规则仓储
    /// </summary>
    public class CodeRuleRepository: Repository<rule_CodeRuleConfig>, ICodeRuleRepository
    {
        public CodeRuleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据规则类型获取规则选项
        /// </summary>
        /// <param name="ruleType"></param>
        /// <returns></returns>
        public List<rule_CodeRuleConfig> GetRuleOption(string ruleType)
        {
            // An empty or null ruleType drops the type filter. Only rows with flag 1 are offered,
            // newest Created first.
            return Db.Queryable<rule_CodeRuleConfig>().WhereIF(!string.IsNullOrEmpty(ruleType), it => it.CodingRule_Type == ruleType).Where(a => a.flag == 1)
                .OrderBy(a => a.Created, SqlSugar.OrderByType.Desc)
                .ToList();
        }

        /// <summary>
        /// 根据flag获取规则选项
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public List<rule_CodeRuleConfig> GetRuleOptionByFlag(string ruleType, long flag)
        {
            // Works like GetRuleOption, but the caller chooses the flag value.
            return Db.Queryable<rule_CodeRuleConfig>().WhereIF(!string.IsNullOrEmpty(ruleType), it => it.CodingRule_Type == ruleType).Where(a => a.flag == flag)
                .OrderBy(a => a.Created, SqlSugar.OrderByType.Desc)
                .ToList();
        }


        /// <summary>
        /// 分页查询编码规则
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<rule_CodeRuleConfig> GetCodeRulePageList(GetCodeRulePage model, ref int total)
        {
            // Unlike the option lists, this search ignores flag and applies no ordering.
            // SearchData is matched as a substring of either the code or the description, and
            // total receives the count of all matching rows, not just this page.
            var list = Db
                .Queryable<rule_CodeRuleConfig>()
                .WhereIF(!string.IsNullOrEmpty(model.RuleType), it => it.CodingRule_Type == model.RuleType)
                .WhereIF(!string.IsNullOrEmpty(model.SearchData), it => it.CodingRule_Code.Contains(model.SearchData) || it.CodingRule_Describe.Contains(model.SearchData)).ToPageList(model.Page, model.PageSize, ref total);
            return list;
        }


        /// <summary>
        /// 根据规则编码查询规则详情
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public List<rule_CodeRuleConfig> GetRuleByCode(string code)
        {
            // Returns every row with that code whatever its flag, and an empty list means the code
            // is unknown.
            var list = Db
                .Queryable<rule_CodeRuleConfig>()
                .Where(it => it.CodingRule_Code == code)
                .ToList();
            return list;
        }


        /// <summary>
        /// 添加规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddRule(rule_CodeRuleConfig model)
        {
            return Db.Insertable(model).ExecuteCommand() > 0;
        }


        /// <summary>
        /// 编辑规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool EditRule(rule_CodeRuleConfig model)
        {
            // Only the description and starting serial number are changed, and all rows sharing
            // the code are updated. Every other field of model, including its type and flags, is
            // ignored.
            string sql = "UPDATE mes_main.dbo.rule_CodeRuleConfig SET CodingRule_Describe = @describe,StartingSerialNbr = @startingSerialNbr WHERE CodingRule_Code = @code";
            return Db.Ado.ExecuteCommand(sql, new { describe = model.CodingRule_Describe, startingSerialNbr = model.StartingSerialNbr, code = model.CodingRule_Code }) > 0;
        }


        /// <summary>
        /// 锁定编码规则
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <returns></returns>
        public bool LockRule(string ruleCode)
        {
            // Updated receives the value of DateTime.Now.Stamp(true) written straight into the SQL
            // text, while the rule code stays a parameter. False means no rule had that code.
            string sql = $"UPDATE mes_main.dbo.rule_CodeRuleConfig SET isLocking_Flag = 1,Updated = {DateTime.Now.Stamp(true)} WHERE CodingRule_Code = @ruleCode";
            return Db.Ado.ExecuteCommand(sql, new { ruleCode }) > 0;
        }


        /// <summary>
        /// 解锁编码规则
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <returns></returns>
        public bool UnLockRule(string ruleCode)
        {
            // Mirrors LockRule, setting isLocking_Flag back to 0.
            string sql = $"UPDATE mes_main.dbo.rule_CodeRuleConfig SET isLocking_Flag = 0,Updated = {DateTime.Now.Stamp(true)}  WHERE CodingRule_Code = @ruleCode";
            return Db.Ado.ExecuteCommand(sql, new { ruleCode }) > 0;
        }

        /// <summary>
        /// 根据编码规则删除明细
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public bool DeleteRuleDetail(string rule)
        {
            // Removes every section row for the rule. A rule with no sections gives false even
            // though nothing failed.
            string sql = "delete mes_main.dbo.rule_CodeSectionConfig  WHERE CodingRule_Code = @rule";
            return Db.Ado.ExecuteCommand(sql, new { rule }) > 0;
        }



    }
}
