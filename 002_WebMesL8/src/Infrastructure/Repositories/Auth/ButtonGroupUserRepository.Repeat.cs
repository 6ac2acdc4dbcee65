/*
 * Maintains membership rows in config_btn_group_user that link usernames to button groups. Rows
 * can be read by user or by group, inserted one at a time, or deleted in bulk for a whole user or
 * a whole group. No method updates a row in place; rows are only inserted or deleted.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class ButtonGroupUserRepository : Repository<config_btn_group_user>, IButtonGroupUserRepository
    {
        public ButtonGroupUserRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<config_btn_group_user> GetConfigBtnGroupUserList(string userName)
        {
            return Db.Queryable<config_btn_group_user>().Where(it => it.username == userName).ToList();
        }

        public List<config_btn_group_user> GetUserListByBtnGroup(int btnGroupId)
        {
            // Runs the same query as GetConfigBtnGroupUserByGroupId; both return every member row
            // of the group.
            return Db.Queryable<config_btn_group_user>().Where(it => it.btn_group_id == btnGroupId).ToList();
        }

        public bool DeleteBtnGroupUserByUserName(string userName)
        {
            string sSql = "DELETE FROM mes_auth.dbo.config_btn_group_user WHERE username = @userName";
            // Returns false when the user had no memberships, which is not treated as an error.
            return Db.Ado.ExecuteCommand(sSql, new { userName }) > 0;
        }

        public bool AddBtnGroupUser(config_btn_group_user model)
        {
            return Db.Insertable(model).ExecuteCommand() > 0;
        }

        public List<config_btn_group_user> GetConfigBtnGroupUserByGroupId(int groupId)
        {
            return Db.Queryable<config_btn_group_user>().Where(it => it.btn_group_id == groupId).ToList();
        }

        public bool DeleteBtnGroupUserByBtnGroup(int btnGroupId)
        {
            string sSql = string.Format("DELETE FROM mes_auth.dbo.config_btn_group_user WHERE btn_group_id = {0}", btnGroupId);

            // Clears every member of the group at once. It returns false when the group had no
            // members.
            return Db.Ado.ExecuteCommand(sSql) > 0;
        }
    }
}
