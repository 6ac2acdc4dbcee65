/*
 * Declares the contract for administering users, roles, menus, button groups and shift schedules.
 * Most commands return a string. AddOldRole, AddMenuGroup, DeleteOldRole, DeleteMenuGroup and
 * UpdateOldRole instead return a bool and pass a message back through an out parameter, so callers
 * handle two ways of reporting. Queries return either typed entity lists or untyped object lists
 * whose shape the interface does not fix.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IUser
{
    public interface IUserSettingService
    {
        List<object> GetUserRoleList(string type, string userName);
        /// <summary>
        /// This overload takes a type and a user name; a parameterless GetButtonGroupList is
        /// declared further down, and both return untyped lists.
        /// </summary>
        List<object> GetButtonGroupList(string type, string userName);
        List<object> GetUserShowList(SearchUserModel model);
        string AddUser(AddUserModel model);
        string AddUserBatch(AddUserBatchModel model);
        string UpdateUser(UpdateUserModel model);
        string ActiveUser(ActiveUserModel model);
        string ChangePassword(ChangePasswordModel model);
        string ChangeSelfPassword(ChangeSelfPasswordModel model);
        List<df_userrole> GetRoleList();
        /// <summary>
        /// GetUserRoleByUserName and GetUserNameByUserRole return the same config_userrole rows,
        /// one looked up by user name and the other by role id.
        /// </summary>
        List<config_userrole> GetUserRoleByUserName(string userName);
        List<config_userrole> GetUserNameByUserRole(int roleId);
        string UpdateUserRole(UpdateUserRoleModel model);
        /// <summary>
        /// ResetPassword takes only the user, while ResetPasswordJD also takes the password to set.
        /// </summary>
        string ResetPassword(string user);
        string ResetPasswordJD(string user, string password);
        string AddUserRoleBatch(AddUserRoleBatchModel model);
        List<object> GetButtonGroupList();
        /// <summary>
        /// GeConfigBtnGroupUserList and GetUserListByBtnGroup return the same config_btn_group_user
        /// rows, one keyed by user name and the other by button-group id.
        /// </summary>
        List<config_btn_group_user> GeConfigBtnGroupUserList(string userName);
        List<config_btn_group_user> GetUserListByBtnGroup(int btnGroupId);
        string UpdateBtnGroupUser(UpdateBtnGroupUserModel model);
        string AddBtnGroupBatch(AddBtnGroupBatchModel model);
        List<button> GetButtonList();
        string UpdateGroupBindButton(UpdateGroupBindButton model);
        /// <summary>
        /// The group id is a string here, whereas AddButtonGroup returns a string and
        /// DeleteButtonGroup takes an int id.
        /// </summary>
        List<config_button_group> GetConfigButtonGroupList(string groupId);
        #region 单新界面菜单、角色
        string AddButtonGroup(string groupName);
        string DeleteButtonGroup(int groupId);
        List<TreeData> GetMenuTree();
        List<int> GetMenuByRole(int roleId);
        string UpdateRoleMenu(UpdateRoleBindMenuModel model);
        string AddRole(string roleName);
        string DeleteRole(int roleId);
        string AddMenu(AddMenuModel model);
        string DeleteMenu(int menuId);
        List<df_menurole> GetOldRoleMenuList();
        /// <summary>
        /// For these bool members, read msg alongside the result, because the out parameter is the
        /// only channel for any text.
        /// </summary>
        bool AddOldRole(string oldRoleName, out string msg);
        bool AddMenuGroup(string menuGroupName, out string msg);
        bool DeleteOldRole(int roleId, out string msg);
        bool DeleteMenuGroup(int menuGroupId, out string msg);
        bool UpdateOldRole(int roleId, string roleName, out string msg);
        List<Object> GetMenuListByRole(int roleId);
        List<df_menurole> GetAllMenuList();
        string UpdateOldRoleMenu(UpdateRoleBindMenuModel model);
        List<TreeData> GetOldMenuTree();
        List<config_menurole> GetClientMenuByGroupName(int groupId);
        List<TreeData> GetClientMenuTree();
        string UpdateClientMenu(int groupId, List<string> menuList);
        /// <summary>
        /// CheckUser takes a user, a password and a button name; AutoCheckUser takes only a user
        /// name and a button name.
        /// </summary>
        string CheckUser(string user, string password, string btnName);
        string AutoCheckUser(string userName, string BtnName);
        #endregion
        List<ScheduleGroupList> LoadScheduleGroup();
        List<ScheduleDetailList> LoadScheduleDetail(string GroupKey);
        /// <summary>
        /// All the schedule times are passed as strings. UpdateScheduleGroup takes the same values,
        /// preceded by the groupKey that identifies the group.
        /// </summary>
        string AddScheduleGroup(string areaCode, string shiftCode, string scheduleTime, string userName, string scheduleEndTime);
        string AddScheduleDetail(ScheDuleDetailSubmitModel model);
        string DelScheduleGroup(string groupKey);
        /// <summary>
        /// Schedule details are deleted by their group's key, not by a detail id.
        /// </summary>
        string DelScheduleDetail(string groupKey);
        /// <summary>
        /// Returns only a bool for the given user name.
        /// </summary>
        bool GetuserRole(string userName);
        string UpdateScheduleGroup(string groupKey, string areaCode, string shiftCode, string scheduleTime, string userName, string scheduleEndTime);
        string UpdateScheduleDetail(ScheDuleDetailUpdateModel model);
    }
}
