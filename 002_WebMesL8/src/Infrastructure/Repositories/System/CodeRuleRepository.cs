using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using Microsoft.AspNetCore.Http;
using FluentValidation.Internal;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 编码规则数据层
    /// </summary>
    public class CodeRuleRepository : Repository<rule_CodeRuleConfig>,ICodeRuleRepository
    {
        public CodeRuleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Only rules with flag 1 are returned, newest first; a null or empty ruleType returns all
        /// types.
        /// </summary>
        public List<rule_CodeRuleConfig> GetRuleOption(string ruleType = null)
        {
            return Db.Queryable<rule_CodeRuleConfig>().WhereIF(!string.IsNullOrEmpty(ruleType), it => it.CodingRule_Type == ruleType).Where(a=>a.flag==1)
                .OrderBy(a=>a.Created,OrderByType.Desc)
                .ToList();
        }

        /// <summary>
        /// Same as above but with the flag chosen by the caller.
        /// </summary>
        public List<rule_CodeRuleConfig> GetRuleOptionByFlag(string ruleType = null,long flag=1)
        {
            return Db.Queryable<rule_CodeRuleConfig>().WhereIF(!string.IsNullOrEmpty(ruleType), it => it.CodingRule_Type == ruleType).Where(a => a.flag == flag)
                .OrderBy(a => a.Created, OrderByType.Desc)
                .ToList();
        }

        /// <summary>
        /// SearchData matches code or description by substring; total receives the count before
        /// paging.
        /// </summary>
        public List<rule_CodeRuleConfig> GetCodeRulePageList(GetCodeRulePage model,ref int total)
        {
            return Db.Queryable<rule_CodeRuleConfig>().WhereIF(!string.IsNullOrEmpty(model.RuleType), it => it.CodingRule_Type == model.RuleType)
                .WhereIF(!string.IsNullOrEmpty(model.SearchData), it => it.CodingRule_Code.Contains(model.SearchData) || it.CodingRule_Describe.Contains(model.SearchData))
                .ToPageList(model.Page, model.PageSize, ref total);
        }

        /// <summary>
        /// Returns a list because code is not enforced unique here; an empty list means no rule.
        /// </summary>
        public List<rule_CodeRuleConfig> GetRuleByCode(string code)
        {
            return Db.Queryable<rule_CodeRuleConfig>().Where(it => it.CodingRule_Code == code).ToList();
        }

        public bool AddRule(rule_CodeRuleConfig model)
        {
            return Db.Insertable(model).ExecuteCommand()>0;
        }

        /// <summary>
        /// Only the description and starting serial number change; type, flag and lock state are
        /// left alone.
        /// </summary>
        public bool EditRule(rule_CodeRuleConfig model)
        {
            string sql =
                @"UPDATE mes_main.dbo.rule_CodeRuleConfig SET CodingRule_Describe = @CodingRule_Describe,StartingSerialNbr = @StartingSerialNbr WHERE CodingRule_Code = @CodingRule_Code";
                return Db.Ado.ExecuteCommand(sql, new { CodingRule_Describe = model.CodingRule_Describe, StartingSerialNbr = model.StartingSerialNbr, CodingRule_Code = model.CodingRule_Code }) > 0;
        }

        /// <summary>
        /// Sets the lock and stamps Updated with the current local time in the form produced by
        /// Stamp.
        /// </summary>
        public bool LockRule(string ruleCode)
        {
            string sql =
                $@"UPDATE mes_main.dbo.rule_CodeRuleConfig SET isLocking_Flag = 1,Updated = {DateTime.Now.Stamp()} WHERE CodingRule_Code = @ruleCode";
            return Db.Ado.ExecuteCommand(sql, new { ruleCode = ruleCode }) > 0;
        }

        /// <summary>
        /// Clears the lock and refreshes Updated the same way as locking.
        /// </summary>
        public bool UnLockRule(string ruleCode)
        {
            string sql =
                $@"UPDATE mes_main.dbo.rule_CodeRuleConfig SET isLocking_Flag = 0,Updated = {DateTime.Now.Stamp()}  WHERE CodingRule_Code = @ruleCode";
            return Db.Ado.ExecuteCommand(sql, new { ruleCode = ruleCode }) > 0;
        }

        /// <summary>
        /// Deletes the section rows of the rule, not the rule itself; false when the rule had no
        /// sections.
        /// </summary>
        public bool DeleteRuleDetail(string rule)
        {
            string sql =
                @"delete mes_main.dbo.rule_CodeSectionConfig  WHERE CodingRule_Code = @rule";
            return Db.Ado.ExecuteCommand(sql, new { rule = rule }) > 0;
        }
    }
}
