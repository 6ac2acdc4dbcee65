/*
 * Stores packing rules and lists them, either for one workstation or all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class ConfigPackRuleRepository: Repository<config_pack_rule>, IConfigPackRuleRepository
    {
        public ConfigPackRuleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public bool Insert(config_pack_rule data)
        {
            // Saveable inserts the row or updates it by primary key, and the method returns true
            // when at least one row changed.
            return Db.Saveable(data).ExecuteCommand() > 0;
        }

        public List<config_pack_rule> GetList(string wksid)
        {
            // A null or empty wksid adds no condition, so every rule is returned.
            Expression<Func<config_pack_rule, bool>> whereExpression =
                SqlSugar.Expressionable.Create<config_pack_rule>()
                    .AndIF(!string.IsNullOrEmpty(wksid), s => s.wks_id == wksid)
                    .ToExpression();
            return Db.Queryable<config_pack_rule>()
                .Where(whereExpression).ToList();
        }
    }
}
