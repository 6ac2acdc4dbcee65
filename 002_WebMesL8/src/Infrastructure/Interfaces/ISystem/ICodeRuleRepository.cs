using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 编码规则
    /// </summary>
    public interface ICodeRuleRepository : IRepository<rule_CodeRuleConfig>
    {
        /// <summary>
        /// 获取编码规则配置
        /// </summary>
        /// <param name="ruleType"></param>
        /// <returns></returns>

        List<rule_CodeRuleConfig> GetRuleOption(string ruleType);
        /// <summary>
        /// 获取编码规则
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        List<rule_CodeRuleConfig> GetRuleByCode(string code);
        /// <summary>
        /// 新增规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool AddRule(rule_CodeRuleConfig model);
        /// <summary>
        /// Saves changes to a code rule; LockRule and UnLockRule set the lock state on their own.
        /// </summary>
        bool EditRule(rule_CodeRuleConfig model);
        /// <summary>
        /// 取消关联工单，锁定字典
        /// </summary>
        /// <param name="ruleCode">字典</param>
        /// <returns></returns>
        bool LockRule(string ruleCode);

        /// <summary>
        /// 关联工单，解锁字典
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <returns></returns>
        bool UnLockRule(string ruleCode);

        /// <summary>
        /// 获取编码规则配置
        /// </summary>
        /// <param name="model"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        List<rule_CodeRuleConfig> GetCodeRulePageList(GetCodeRulePage model, ref int total);
        /// <summary>
        /// Like GetRuleOption, but keeps only the rules that match the given flag value.
        /// </summary>
        List<rule_CodeRuleConfig> GetRuleOptionByFlag(string ruleType, long flag);

        /// <summary>
        /// 根据编码规则名称删除编码规则
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        bool DeleteRuleDetail(string rule);
    }
}
