using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    /// <summary>
    /// Repository for the links between users and button groups.
    /// </summary>
    public class ButtonGroupUserRepository : Repository<config_btn_group_user>, IButtonGroupUserRepository
    {
        public ButtonGroupUserRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// 通过登陆昵称获取对应的按钮权限
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public List<config_btn_group_user> GetConfigBtnGroupUserList(string userName)
        {
            return Db.Queryable<config_btn_group_user>().Where(it => it.username == userName).ToList();
        }

        /// <summary>
        /// 通过按钮组ID获取用户
        /// </summary>
        /// <param name="btnGroupId"></param>
        /// <returns></returns>
        public List<config_btn_group_user> GetUserListByBtnGroup(int btnGroupId)
        {
            // Same query as GetConfigBtnGroupUserByGroupId.
            return Db.Queryable<config_btn_group_user>().Where(it => it.btn_group_id == btnGroupId).ToList();
        }

        /// <summary>
        /// 通过用户名删除管理按钮
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool DeleteBtnGroupUserByUserName(string userName)
        {
            // Returns false when the user had no links, so false does not mean the delete failed.
            var sql = "DELETE FROM mes_auth.dbo.config_btn_group_user WHERE username = @username";
            var n = Db.Ado.ExecuteCommand(sql, new { username = userName });
            return n > 0;
        }

        /// <summary>
        /// 新增按钮组用户关系
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddBtnGroupUser(config_btn_group_user model)
        {
            var n = Db.Insertable<config_btn_group_user>(model).ExecuteCommand();
            return n > 0;
        }

        /// <summary>
        /// 通过分组ID获取按钮权限
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<config_btn_group_user> GetConfigBtnGroupUserByGroupId(int groupId)
        {
            return Db.Queryable<config_btn_group_user>().Where(it => it.btn_group_id == groupId).ToList();
        }

        /// <summary>
        /// 通过按钮组id删除配置
        /// </summary>
        /// <param name="btnGroupId"></param>
        /// <returns></returns>
        public bool DeleteBtnGroupUserByBtnGroup(int btnGroupId)
        {
            // The id is an int, so only digits reach the SQL. Returns false when the group had no
            // users.
            var sql = $"DELETE FROM mes_auth.dbo.config_btn_group_user WHERE btn_group_id = {btnGroupId}";
            var n = Db.Ado.ExecuteCommand(sql);
            return n > 0;
        }
    }
}
