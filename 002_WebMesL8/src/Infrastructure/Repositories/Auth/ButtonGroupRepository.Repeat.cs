/*
 * Manages button permission groups in mes_auth. It can list every group or only the groups an
 * active user belongs to, add a group, find groups by id or description, delete a group, and check
 * whether a user reaches a named button through a group. Membership is stored in
 * config_btn_group_user and the group-to-button mapping in config_button_group; both are joined
 * here against button_group.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class ButtonGroupRepository : Repository<button_group>, IButtonGroupRepository
    {
        public ButtonGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<object> GetButtonGroupList(string type, string userName)
        {
            string ssql = "";
            // Only the exact value "ALL" returns every group with no user filter. Any other type,
            // null included, takes the per-user branch.
            if (type == "ALL")
            {
                ssql = @"
SELECT btn_group_id,
       descriptions
FROM mes_auth.dbo.button_group";
                return Db.SqlQueryable<object>(ssql).ToList();
            }
            else
            {
                // DISTINCT removes repeats when a user is linked to the same group more than once.
                // The df_user join with IsActive = 1 drops inactive users, so they get an empty
                // list.
                ssql = @"
        SELECT DISTINCT
        b.btn_group_id,
        b.descriptions
        FROM config_btn_group_user a
        INNER JOIN button_group b
        ON a.btn_group_id = b.btn_group_id
        INNER JOIN mes_auth.dbo.df_user c
		ON a.username = c.username AND c.IsActive = 1
        WHERE a.username = @UserName";
                // Each row comes back as an untyped object with btn_group_id and descriptions.
                return Db.SqlQueryable<object>(ssql).AddParameters(new { UserName = userName }).ToList();
            }
        }

        public bool AddButtonGroup(button_group model)
        {
            return Db.Insertable(model).ExecuteCommand() > 0;
        }

        public List<button_group> GetButtonGroupListById(int id)
        {
            return Db.Queryable<button_group>().Where(it => it.btn_group_id == id).ToList();
        }

        public bool DeleteButtonGroup(int id)
        {
            // Removes only the button_group row. Its members and its button mappings are removed
            // by DeleteBtnGroupUserByBtnGroup and DeleteConfigButtonGroupByGroupId.
            string sSql = string.Format("DELETE FROM mes_auth.dbo.button_group WHERE btn_group_id = {0}", id);

            return Db.Ado.ExecuteCommand(sSql) > 0;
        }

        public List<button_group> GetButtonGroupUnique(string groupName)
        {
            // Returns every group with exactly this description, so a non-empty list shows the
            // name already exists.
            return Db.Queryable<button_group>().Where(it => it.descriptions == groupName).ToList();
        }

        public List<object> GetCheckBtn(string userName, string btnName)
        {
            // A non-empty result means the user is in some group that maps this button name. The
            // WHERE condition on b.btn_name makes the LEFT JOIN behave like an inner join, so
            // memberships with no matching mapping are dropped.
            string ssql = @"
                SELECT a.*
                FROM mes_auth.dbo.config_btn_group_user a
                    LEFT JOIN mes_auth.dbo.config_button_group b
                        ON a.btn_group_id = b.btn_group_id
                WHERE a.username = @username
                      AND b.btn_name = @btn_name";
            return Db.SqlQueryable<object>(ssql).AddParameters(new { username = userName, btn_name = btnName }).ToList();
        }
    }
}
