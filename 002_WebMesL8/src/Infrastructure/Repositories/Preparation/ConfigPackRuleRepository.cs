using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Repositories.Preparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class ConfigPackRuleRepository : Repository<config_pack_rule>, IConfigPackRuleRepository
    {
        public ConfigPackRuleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Saveable inserts the rule when its key is new and updates it otherwise, so a repeated
        /// call overwrites the earlier rule rather than failing.
        /// </summary>
        public bool Insert(config_pack_rule data)
        {
            return Db.Saveable(data).ExecuteCommand() > 0;
        }

        /// <summary>
        /// With a null or empty workstation id the filter is skipped and every pack rule is
        /// returned.
        /// </summary>
        public List<config_pack_rule> GetList(string wksid)
        {
            var whereExpress = SqlSugar.Expressionable.Create<config_pack_rule>()
             .AndIF(!string.IsNullOrEmpty(wksid), s => s.wks_id == wksid)
             .ToExpression();
            return Db.Queryable<config_pack_rule>().Where(whereExpress).ToList();
        }

        public dynamic[] GetPackRuleObj(string serial)
        {
            var module = Db.Queryable<assembly_status>().First(it => it.serial_nbr == serial);
            if (module == null)
                return null;
            var stations = Db.Queryable<trace_workstation_visit>().Where(it => it.serial_nbr == serial).ToList().Select(it => it.wks_id).Distinct().ToList();
            var rules = Db.Queryable<config_pack_rule>().Where(it => stations.Contains(it.wks_id) && it.packrule != null).ToList();
            if (rules.Count == 0)
                return null;
            return rules.Select(it => (dynamic)new { it.packrule, module.final_grade, it.technology, it.template }).ToArray();
        }
    }
}
