/*
 * Models for users, roles, menu and button permissions, and shift scheduling. Role, menu and
 * button assignments are sent as integer ids, as a list or an array, together with one user id or
 * user name. AddUserRoleBatchModel works the other way round, giving one role to many user names.
 * The scheduling models connect through keys: GroupKey links detail rows to their group, and
 * DetailKey selects a single detail row for an update.
 */
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// Assigns role ids to a user selected by integer UserId; UpdateUserRoleModel does the same
    /// with an int array keyed by user name.
    /// </summary>
    public class UpdateRoleModel
    {
        public int UserId { get; set; }
        public List<int> RoleIds { get; set; }
    }

    public class CheckAuthorityModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
    /// <summary>
    /// Credential check that also names, in BtnName, the button the check is for.
    /// </summary>
    public class CheckUserModel
    {
        public string User { get; set; }
        public string Password { get; set; }
        public string BtnName { get; set; }
    }
    public class AddRoleModel
    {
        public string Name { get; set; }
    }
    public class UpdateRoleMenuModel
    {
        public int RoleId { get; set; }
        public List<int> MenuIds { get; set; }
    }

    /// <summary>
    /// Same fields as AddUserModel without Password, so a user's password is not changed through
    /// this model.
    /// </summary>
    public class UpdateUserModel
    {

        public string UserName { get; set; }
        public string Nickname { get; set; }
        public string AreaCode { get; set; }
        public string AreaDesc { get; set; }
        public string StationCode { get; set; }
        public string StationDesc { get; set; }
        public string WksId { get; set; }
        public string ShiftCode { get; set; }
        public string DepartmentCode { get; set; }
        public int IsSpecialUser { get; set; }
    }
    public class ActiveUserModel
    {
        public string UserName { get; set; }
        public int IsActive { get; set; }
    }
    /// <summary>
    /// Batch of AddUserModel entries; a null or empty UserList carries no users.
    /// </summary>
    public class AddUserBatchModel
    {
        public AddUserModel[] UserList { get; set; }
    }
    public class SearchUserModel
    {
        public string AreaCode { get; set; }
        public string WksCode { get; set; }
        public string DeptCode { get; set; }
        /// <summary>
        /// isActive is 0 when not supplied, so an omitted value cannot be told apart from an
        /// explicit 0.
        /// </summary>
        public int isActive { get; set; }
    }
    /// <summary>
    /// Schedule header row; its GroupKey ties it to the ScheduleDetailList rows of the same group.
    /// </summary>
    public class ScheduleGroupList
    {
        public string AreaDesc { get; set; }
        public string AreaCode { get; set; }
        public string GroupKey { get; set; }
        public string ScheduleTime { get; set; }
        public string ShiftCode { get; set; }
        public string ShiftDesc { get; set; }
        public string UserName { get; set; }
        public string NickName { get; set; }
        public string CreateTime { get; set; }
    }
    /// <summary>
    /// Detail row assigning a user to a shift, process and line; DetailKey identifies the row and
    /// is the value ScheDuleDetailUpdateModel uses to address it.
    /// </summary>
    public class ScheduleDetailList
    {
        public string AreaDesc { get; set; }
        public string AreaCode { get; set; }
        public string GroupKey { get; set; }
        public string ShiftCode { get; set; }
        public string ShiftDesc { get; set; }
        public string UserName { get; set; }
        public string NickName { get; set; }
        public string ProcessCode { get; set; }
        public string ProcessDesc { get; set; }
        public string LineId { get; set; }
        public string LineDesc { get; set; }
        public string DetailKey { get; set; }
    }
    /// <summary>
    /// Adds a detail under the group named by GroupKey; shift, process and line are given by
    /// description, not by code.
    /// </summary>
    public class ScheDuleDetailSubmitModel
    {
        public string GroupKey { get; set; }
        public string UserName { get; set; }
        public string ShiftDesc { get; set; }
        public string ProcessDesc { get; set; }
        public string LineDesc { get; set; }
    }
    /// <summary>
    /// Edits the detail row selected by DetailKey, using the same description-based fields as the
    /// submit model.
    /// </summary>
    public class ScheDuleDetailUpdateModel
    {
        public string DetailKey { get; set; }
        public string UserName { get; set; }
        public string ShiftDesc { get; set; }
        public string ProcessDesc { get; set; }
        public string LineDesc { get; set; }
    }
    public class AddUserModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Nickname { get; set; }
        public string AreaCode { get; set; }
        public string AreaDesc { get; set; }
        public string StationCode { get; set; }
        public string StationDesc { get; set; }
        public string WksId { get; set; }
        public string ShiftCode { get; set; }
        public string DepartmentCode { get; set; }
        public int IsSpecialUser { get; set; }
    }
    public class ChangePasswordModel
    {
        public string UserName { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
    /// <summary>
    /// ConfirmPassword travels next to NewPassword so that the two can be compared; OldPassword is
    /// carried as well.
    /// </summary>
    public class ChangeSelfPasswordModel
    {
        public string UserName { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
    }
    public class UpdateUserRoleModel
    {
        public int[] RoleId { get; set; }
        public string UserName { get; set; }
    }
    /// <summary>
    /// Gives the single RoleId to every name in the UserName array.
    /// </summary>
    public class AddUserRoleBatchModel
    {
        public int RoleId { get; set; }
        public string[] UserName { get; set; }
    }
    /// <summary>
    /// Button-group ids for one user, given by name.
    /// </summary>
    public class UpdateBtnGroupUserModel
    {
        public int[] GroupId { get; set; }
        public string UserName { get; set; }
    }
}
