using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    /// <summary>
    /// Repository for the mapping between button groups and buttons.
    /// </summary>
    public class ConfigButtonGroupRepository : Repository<config_button_group>, IConfigButtonGroupRepository
    {
        public ConfigButtonGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// 通过分组ID获取按钮组配置
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<config_button_group> GetConfigButtonGroupList(string groupId)
        {
            return Db.Queryable<config_button_group>()
                .WhereIF(!string.IsNullOrEmpty(groupId), it => it.btn_group_id == groupId).ToList();
        }

        /// <summary>
        /// 通过分组ID删除按钮组配置
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public bool DeleteConfigButtonGroupByGroupId(string groupId)
        {
            // Returns false when the group had no buttons, which happens before a group is first
            // configured.
            var sql = "DELETE FROM mes_auth.dbo.config_button_group WHERE btn_group_id = @groupId";
            var n = Db.Ado.ExecuteCommand(sql, new { groupId = groupId });
            return n > 0;
        }

        /// <summary>
        /// 新增按钮组和按钮之间的配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddConfigButtonGroup(config_button_group model)
        {
            // One row links one button to one group, so configuring a group means one insert per
            // button.
            var n = Db.Insertable<config_button_group>(model).ExecuteCommand();
            return n > 0;
        }
    }
}
