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
            var query = Db.Queryable<config_pack_rule>().Where(whereExpress).ToList();
            return query;
        }
    }
}
