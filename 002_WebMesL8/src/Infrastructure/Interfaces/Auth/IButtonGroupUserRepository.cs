/*
 * Extends the config_btn_group_user repository with reads and bulk deletes keyed either by user
 * name or by button group id, plus adding one row at a time.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
   public interface IButtonGroupUserRepository : IRepository<config_btn_group_user>, IRepository
    {
        List<config_btn_group_user> GetConfigBtnGroupUserList(string userName);
        List<config_btn_group_user> GetUserListByBtnGroup(int btnGroupId);
        bool DeleteBtnGroupUserByUserName(string userName);
        bool AddBtnGroupUser(config_btn_group_user model);
        List<config_btn_group_user> GetConfigBtnGroupUserByGroupId(int groupId);
        bool DeleteBtnGroupUserByBtnGroup(int btnGroupId);
    }
}
