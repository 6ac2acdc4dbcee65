using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 编码段
    /// </summary>
    public interface ICodeSectionRepository : IRepository<rule_CodeSectionConfig>
    {
        /// <summary>
        /// 二十位编码规则的装配工位专用
        /// </summary>
        /// <param name="codeRule"></param>
        /// <returns></returns>
        List<dynamic> GetRuleList2(string codeRule);
        /// <param name="codeRule"></param>
        /// <param name="workOrder"></param>
        /// <param name="type">1：查询编码段，2：工单</param>
        /// <returns></returns>
        List<dynamic> GetRuleList(string codeRule, string workOrder, string type);

        /// <summary>
        /// Returns the work orders that use the given code rule.
        /// </summary>
        List<dynamic> GetRuleWorkerOrder(string code);

        /// <summary>
        /// 更新编码段备注
        /// </summary>
        /// <param name="id"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        bool UpdateRule(int id, string remark);

        /// <summary>
        /// 获取编码段
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        List<rule_CodeSectionConfig> GetCodeSectionUnique(int id);
        /// <summary>
        /// 根据 编码规则获取 编码段
        /// </summary>
        /// <param name="codeRule"></param>
        /// <returns></returns>
        List<rule_CodeSectionConfig> GetCodeSectionByCodeRule(string codeRule);
        /// <summary>
        /// 根据编码规则名称删除编码段
        /// </summary>
        /// <param name="codeRule"></param>
        /// <returns></returns>
        bool DeleteSection(string codeRule);
        /// <summary>
        /// 批量新增编码段
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool AddSection(rule_CodeSectionConfig model);
    }
}
