/*
 * Adds an insert, a list read by workstation id, and a per-serial pack rule read that returns
 * dynamic rows.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    public interface IConfigPackRuleRepository : IRepository<config_pack_rule>
    {
        bool Insert(config_pack_rule data);

        List<config_pack_rule> GetList(string wksid);

        /// <summary>
        /// 组件过站工位的包装规则（packrule、组件 final_grade、technology、template）；没有时为 null
        /// </summary>
        dynamic[] GetPackRuleObj(string serial);
    }
}
