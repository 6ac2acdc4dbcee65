/*
 * Maintains the button-to-group mapping in config_button_group, where btn_group_id is handled as a
 * string. It lists mappings, clears all mappings of one group, and adds single mappings.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class ConfigButtonGroupRepository : Repository<config_button_group>, IConfigButtonGroupRepository
    {
        public ConfigButtonGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<config_button_group> GetConfigButtonGroupList(string groupId)
        {
            // A null or empty groupId drops the filter and returns every mapping of every group.
            return Db.Queryable<config_button_group>().WhereIF(!string.IsNullOrEmpty(groupId),it => it.btn_group_id == groupId).ToList();
        }

        public bool DeleteConfigButtonGroupByGroupId(string groupId)
        {
            string sSql = "DELETE FROM mes_auth.dbo.config_button_group WHERE btn_group_id = @groupId";
            // Removes all of the group's buttons in one statement. It returns false when the group
            // had none.
            return Db.Ado.ExecuteCommand(sSql, new { groupId }) > 0;
        }

        public bool AddConfigButtonGroup(config_button_group model)
        {
            return Db.Insertable(model).ExecuteCommand() > 0;
        }
    }
}
