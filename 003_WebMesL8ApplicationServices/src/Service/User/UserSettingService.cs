/*
 * Administers users, roles, menus, button groups and shift schedules on top of many injected
 * repositories. Most methods validate their input, call one or more repositories, and report the
 * outcome as a string: empty means success and any other text is the error shown to the caller.
 * Read methods return an empty list when the repository throws, after logging the exception.
 * Methods that change several tables bracket the work with the shared unit of work's BeginTran,
 * CommitTran and RollBackTran, rolling back when a step fails. Every password path goes through
 * CalculateHashedPassword, so stored and compared values always use the same hash. The
 * GenerateTree overloads build the menu trees returned by the tree getters, and UpdateClientMenu
 * splits the keys the df_menu tree produces.
 */
using Apewer;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Application.Utils;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.User
{
    /// <summary>
    /// Keeps no state besides the injected logger, unit of work and repositories, so each call's
    /// effect comes only from those collaborators and the arguments passed in.
    /// </summary>
    public class UserSettingService : IUserSettingService
    {
        private readonly ILogger<UserSettingService> _logger;

        /// <summary>
        /// Shared transaction handle used by the multi-step deletes and rebinds; every BeginTran
        /// here is paired with either CommitTran or RollBackTran on each path that returns from the
        /// try.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        //用户菜单绑定
        private readonly IUserRoleRepository _userRoleRepository;

        private readonly IButtonGroupRepository _buttonGroupRepository;
        private readonly IDfUserRepository _dfUserRepository;
        private readonly IRoleRepository _roleRepository;

        //用户按钮绑定
        private readonly IButtonGroupUserRepository _buttonGroupUserRepository;

        private readonly IButtonRepository _buttonRepository;
        private readonly IConfigButtonGroupRepository _configButtonGroupRepository;

        //菜单
        private readonly IMenuRepository _menuRepository;

        private readonly IRoleMenuRepository _roleMenuRepository;

        private readonly IDfMenuRoleRepository _dfMenuRoleRepository;
        private readonly IConfigUserRoleMenuRoleRepository _configUserRoleMenuRoleRepository;
        private readonly IConfigUserRoleRepository _configUserRoleRepository;
        private readonly IDfUserRoleRepository _dfUserRoleRepository;
        private readonly IConfigMenuRoleRepository _configMenuRoleRepository;
        private readonly IDfMenuRepository _dfMenuRepository;

        //班组
        private readonly IScheduleGroupRepository _scheduleGroupRepository;

        private readonly IScheduleDetailRepository _scheduleDetailRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IDfProcessRepository _dfProcessRepository;
        private readonly IDfLinesRepository _dfLinesRepository;

        /// <summary>
        /// The constructor only stores each injected dependency; nothing is queried or opened until
        /// a service method runs.
        /// </summary>
        public UserSettingService(ILogger<UserSettingService> logger, IUnitOfWork unitOfWork, IUserRoleRepository userRoleRepository,
            IButtonGroupRepository buttonGroupRepository, IDfUserRepository dfUserRepository, IRoleRepository roleRepository,
            IButtonGroupUserRepository buttonGroupUserRepository, IButtonRepository buttonRepository,
            IConfigButtonGroupRepository configButtonGroupRepository, IMenuRepository menuRepository, IRoleMenuRepository roleMenuRepository,
            IDfMenuRoleRepository dfMenuRoleRepository, IConfigUserRoleMenuRoleRepository configUserRoleMenuRoleRepository,
            IConfigUserRoleRepository configUserRoleRepository, IDfUserRoleRepository dfUserRoleRepository,
            IConfigMenuRoleRepository configMenuRoleRepository, IDfMenuRepository dfMenuRepository,
            IScheduleGroupRepository scheduleGroupRepository, IScheduleDetailRepository scheduleDetailRepository,
            IDfShiftTypeRepository dfShiftTypeRepository,
            IDfProcessRepository dfProcessRepository,
            IDfLinesRepository dfLinesRepository
            )
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _userRoleRepository = userRoleRepository;
            _buttonGroupRepository = buttonGroupRepository;
            _dfUserRepository = dfUserRepository;
            _roleRepository = roleRepository;
            _buttonGroupUserRepository = buttonGroupUserRepository;
            _buttonRepository = buttonRepository;
            _configButtonGroupRepository = configButtonGroupRepository;
            _menuRepository = menuRepository;
            _roleMenuRepository = roleMenuRepository;
            _dfMenuRoleRepository = dfMenuRoleRepository;
            _configUserRoleMenuRoleRepository = configUserRoleMenuRoleRepository;
            _configUserRoleRepository = configUserRoleRepository;
            _dfUserRoleRepository = dfUserRoleRepository;
            _configMenuRoleRepository = configMenuRoleRepository;
            _dfMenuRepository = dfMenuRepository;
            _scheduleGroupRepository = scheduleGroupRepository;
            _scheduleDetailRepository = scheduleDetailRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _dfProcessRepository = dfProcessRepository;
            _dfLinesRepository = dfLinesRepository;
        }

        /// <summary>
        /// 根据用户拉去角色列表
        /// </summary>
        /// <param name="type">拉取类型ALL/BY_USER根据用户拉取，ADD已选中的角色</param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public List<object> GetUserRoleList(string type, string userName)
        {
            // Initialised to an empty list so a repository exception yields an empty result
            // instead of null. Callers cannot tell a failure from "no rows" except through the
            // error log; the other read methods below follow the same pattern.
            List<object> result = new List<object>();
            try
            {
                result = _userRoleRepository.GetUserRoleList(type, userName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 根据用户拉去按钮组列表
        /// </summary>
        /// <param name="type">拉取类型ALL/BY_USER根据用户拉取，ADD已选中的组</param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public List<object> GetButtonGroupList(string type, string userName)
        {
            List<object> result = new List<object>();
            try
            {
                // The type argument is passed through unchanged (ALL, BY_USER or ADD per the
                // summary), so its meaning is decided entirely by the button group repository.
                result = _buttonGroupRepository.GetButtonGroupList(type, userName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 查看用户列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<object> GetUserShowList(SearchUserModel model)
        {
            List<object> result = new List<object>();
            try
            {
                // The search model goes to the repository as is; no validation happens at this
                // layer.
                result = _dfUserRepository.GetUserShowList(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 新增用户基本信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddUser(AddUserModel model)
        {
            string result = "";
            // Only the first validation error is returned, so a model with several problems is
            // reported one problem per call.
            AddUserModelValidator validator = new AddUserModelValidator();
            var valRes = validator.Validate(model);
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }
            try
            {
                // An active account that GetUserByName can find blocks the insert. This check runs
                // before the password rule, so a taken name is reported even when the password
                // would also fail.
                if (null != _dfUserRepository.GetUserByName(model.UserName))
                {
                    return Lang.KH2(131786, "用户已存在");
                }

                // The password strength rule is applied only under two specific configuration
                // profiles; elsewhere any password the model validator accepts is stored. A
                // non-null result from CheckValid is the reason text, prefixed here with the user
                // name.
                if (Config.Profile == "norvanix" || Config.Profile == "bribelix")
                {
                    var res = PasswordValidator.CheckValid(model.Password);
                    if (global::Extensions.NotNull(res)) return $"【用户：{model.UserName}】" +  res;
                }

                // Looked up so a deactivated account with the same name can be reused. When one is
                // found, the new values go through UpdateUser, which sets IsActive back to true,
                // instead of AddUser inserting a duplicate row.
                var oldUser = _dfUserRepository.GetUnActiveUserByName(model.UserName);

                // The clear password is hashed before it is stored; ChangePassword, CheckUser and
                // the reset methods compare against this same hash form.
                string hashedPwd = CalculateHashedPassword(model.Password);
                // Accounts created here are always non-domain and active. IsSpecialUser is copied
                // from the model, which is what GetuserRole later reads.
                df_user itm = new df_user()
                {
                    username = model.UserName,
                    nickname = model.Nickname,
                    pwd = hashedPwd,
                    IsDomainUser = "N",
                    area_code = model.AreaCode,
                    area_desc = model.AreaDesc,
                    station_code = model.StationCode,
                    station_desc = model.StationDesc,
                    IsActive = true,
                    wks_id = model.WksId,
                    shift_code = model.ShiftCode,
                    Department_Code = model.DepartmentCode,
                    IsSpecialUser = model.IsSpecialUser
                };

                // Empty string on success. The two failure texts tell the caller whether the
                // insert branch or the reactivation branch failed.
                if (null == oldUser) return _dfUserRepository.AddUser(itm) ? "" : "新增失败";
                else return _dfUserRepository.UpdateUser(itm) ? "" : "修改失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Any exception in the lookups, hashing or write becomes the generic
                // execution-error message after being logged.
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// Runs the same checks as AddUser for each entry, one at a time. Unlike AddUser, a
        /// deactivated account with the same name is not reused and IsSpecialUser is not copied.
        /// Users that pass are inserted immediately, so earlier successes stay in place when later
        /// entries fail.
        /// </summary>
        public string AddUserBatch(AddUserBatchModel model)
        {
            // A null UserList would throw here, before any per-user try block, so the exception
            // reaches the caller.
            var list = model.UserList.ToList();
            if (!list.Any())
            {
                return Lang.KH2(131787, "没有用户");
            }

            List<string> errorUserList = new List<string>();
            // Each user has its own try/catch, so one exception is logged and recorded while the
            // loop continues with the next user.
            foreach (var itm in list)
            {
                //参数矫正
                try
                {
                    AddUserModelValidator validator = new AddUserModelValidator();
                    var valRes = validator.Validate(itm);
                    if (!valRes.IsValid)
                    {
                        // Only the first validation error per user is recorded, wrapped with that
                        // user's name.
                        errorUserList.Add(Lang.KH2(21067, "用户【{0}】{1}", itm.UserName, valRes.Errors[0].ErrorMessage));
                        continue;
                    }

                    if (null != _dfUserRepository.GetUserByName(itm.UserName))
                    {
                        errorUserList.Add("【用户：" + itm.UserName + "】用户已存在");
                        continue;
                    }

                    if (Config.Profile == "norvanix" || Config.Profile == "bribelix")
                    {
                        var res = PasswordValidator.CheckValid(itm.Password);
                        if (global::Extensions.NotNull(res))
                        {
                            errorUserList.Add("【用户：" + itm.UserName + "】" + res);
                            continue;
                        }
                    }

                    string hashedPwd = CalculateHashedPassword(itm.Password);
                    df_user user = new df_user()
                    {
                        username = itm.UserName,
                        nickname = itm.Nickname,
                        pwd = hashedPwd,
                        IsDomainUser = "N",
                        area_code = itm.AreaCode,
                        area_desc = itm.AreaDesc,
                        station_code = itm.StationCode,
                        station_desc = itm.StationDesc,
                        IsActive = true,
                        wks_id = itm.WksId,
                        shift_code = itm.ShiftCode,
                        Department_Code = itm.DepartmentCode,
                    };

                    // A false return from AddUser is recorded as a failure for this user only; the
                    // loop carries on.
                    if (!_dfUserRepository.AddUser(user))
                    {
                        errorUserList.Add("【用户：" + itm.UserName + "】新增失败");
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    errorUserList.Add(Lang.KH2(130450, "【用户：【{0}】】执行异常", itm.UserName));
                }
            }

            // The failures are joined with commas. For example, two failing users give
            // "messageA,messageB", and an all-success batch returns the empty string that callers
            // treat as success.
            return string.Join(",", errorUserList);
        }

        /// <summary>
        /// 更新用户基本信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateUser(UpdateUserModel model)
        {
            string result = "";
            UpdateUserModelValidator validator = new UpdateUserModelValidator();
            // Only the first validation error is returned.
            var valRes = validator.Validate(model);
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }
            try
            {
                // Existence is the only check made here; the model is passed straight to the
                // repository's UpdateUser overload, which decides which columns change.
                if (null == _dfUserRepository.GetUserByName(model.UserName))
                {
                    return "用户不存在";
                }
                return _dfUserRepository.UpdateUser(model) ? "" : "修改失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 注销或启用用户基本信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string ActiveUser(ActiveUserModel model)
        {
            string result = "";
            ActiveUserModelValidator validator = new ActiveUserModelValidator();
            var valRes = validator.Validate(model);
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }
            try
            {
                // The account must resolve through GetUserByName before the repository toggles its
                // active flag using the model.
                if (null == _dfUserRepository.GetUserByName(model.UserName))
                {
                    return "用户不存在";
                }
                return _dfUserRepository.ActiveUser(model) ? "" : "执行失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        ///管理员修改密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string ChangePassword(ChangePasswordModel model)
        {
            string result = "";
            ChangePasswordModelValidator validator = new ChangePasswordModelValidator();
            // The model validator runs first and returns its first error, before anything is
            // hashed or read.
            var valRes = validator.Validate(model);
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }
            try
            {
                // Both passwords are hashed up front so the old one can be compared directly
                // against the stored hash. A wrong old password leaves the record untouched.
                string hashedPwd = CalculateHashedPassword(model.NewPassword);
                string hashedOldPwd = CalculateHashedPassword(model.OldPassword);

                // A null result means no account by that name and is reported before any
                // comparison.
                df_user maybeHavedPwd = _dfUserRepository.GetUserByName(model.UserName);
                if (maybeHavedPwd == null)
                {
                    return Lang.KH2(131788, "数据获取不到");
                }

                // Ordinal comparison of two uppercase hex strings. The old password must hash to
                // exactly the stored value; a stored value created by any other scheme never
                // matches.
                if (maybeHavedPwd.pwd != hashedOldPwd)
                {
                    return Lang.KH2(131789, "旧密码输入错误");
                }

                // Only the new hash is written, through UpdatePassword by user name. A false
                // return is reported as the update-failed message.
                return _dfUserRepository.UpdatePassword(model.UserName, hashedPwd) ? "" : Lang.KH2(132365, "修改失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 用户修改自己密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string ChangeSelfPassword(ChangeSelfPasswordModel model)
        {
            // Same steps as ChangePassword, except that no model validator runs before hashing and
            // lookup.
            string result = "";
            try
            {
                string hashedPwd = CalculateHashedPassword(model.NewPassword);
                string hashedOldPwd = CalculateHashedPassword(model.OldPassword);

                df_user maybeHavedPwd = _dfUserRepository.GetUserByName(model.UserName);
                if (maybeHavedPwd == null)
                {
                    return Lang.KH2(131788, "数据获取不到");
                }

                if (maybeHavedPwd.pwd != hashedOldPwd)
                {
                    return Lang.KH2(131789, "旧密码输入错误");
                }

                return _dfUserRepository.UpdatePassword(model.UserName, hashedPwd) ? "" : Lang.KH2(132365, "修改失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 根据用户拉取角色
        /// </summary>
        /// <returns></returns>
        public List<df_userrole> GetRoleList()
        {
            List<df_userrole> result = new List<df_userrole>();
            try
            {
                // Returns every role row from the role repository; the user-name wording in the
                // summary does not apply, as no user filter is passed.
                result = _roleRepository.GetRoleList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 根据用户获取配置用户角色
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public List<config_userrole> GetUserRoleByUserName(string userName)
        {
            List<config_userrole> result = new List<config_userrole>();
            try
            {
                // Reads the config_userrole binding rows for one user name, as used by
                // UpdateUserRole's replace step.
                result = _userRoleRepository.GetUserRole(userName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 根据角色获取配置用户角色
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public List<config_userrole> GetUserNameByUserRole(int roleId)
        {
            List<config_userrole> result = new List<config_userrole>();
            try
            {
                // The reverse lookup of GetUserRoleByUserName: binding rows for one role id.
                // DeleteRole uses the same repository call to decide whether a role is still in
                // use.
                result = _userRoleRepository.GetUserRoleByRoleId(roleId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public string ResetPassword(string user)
        {
            // 检查用户名
            if (user.IsEmpty())
                return Lang.KH2(132615, "用户名输入为空");

            // 数据库操作：查询
            df_user mUser = _dfUserRepository.QuerySingle(x => x.username == user);
            // There is no try/catch in this method, so repository exceptions propagate to the
            // caller instead of becoming the generic error text.
            if (mUser == null)
                return Lang.KH2(131792, "未查询到用户{user}", user);

            // 重置密码
            var passWord = "123456";
            // The stored value becomes the hash of a fixed default literal, so the user signs in
            // with that default until it is changed. The whole loaded entity is written back
            // through UpdateSingle.
            string hashedPwd = CalculateHashedPassword(passWord);
            mUser.pwd = hashedPwd;
            bool isReset = _dfUserRepository.UpdateSingle(mUser);
            if (!isReset)
                return Lang.KH2(131793, "密码重置失败");

            return ""; // 返回空字符表示执行成功
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string ResetPasswordJD(string user, string password)
        {
            // 检查用户名
            if (user.IsEmpty())
                return Lang.KH2(132615, "用户名输入为空");

            // 数据库操作：查询
            df_user mUser = _dfUserRepository.QuerySingle(x => x.username == user);
            // Same flow as ResetPassword, but the caller-supplied password is hashed instead of
            // the fixed default. No strength rule is applied on this path, whatever the profile.
            if (mUser == null)
                return Lang.KH2(131792, "未查询到用户{user}", user);

            // 重置密码
            string hashedPwd = CalculateHashedPassword(password);
            mUser.pwd = hashedPwd;
            bool isReset = _dfUserRepository.UpdateSingle(mUser);
            if (!isReset)
                return Lang.KH2(131793, "密码重置失败");

            return ""; // 返回空字符表示执行成功
        }

        /// <summary>
        /// 根据用户修改角色绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateUserRole(UpdateUserRoleModel model)
        {
            var validator = new UpdateUserRoleModelValidator();
            var valRes = validator.Validate(model);
            // Only the first validation error is returned.
            if (!valRes.IsValid) return valRes.Errors[0].ErrorMessage;

            var roleList = model.RoleId.ToList();
            List<string> errorRoleNameList = new List<string>();

            // The existing bindings are loaded only to decide whether a delete is needed. When
            // there are none, the delete is skipped, so a false result from deleting nothing
            // cannot abort the call.
            var userRoles = _userRoleRepository.GetUserRoleList("BY_USER", model.UserName);
            // A failed delete aborts before any insert. Once the delete succeeds, the old bindings
            // are gone and are not restored if later inserts fail; the call is a replace, not a
            // merge.
            if (userRoles.Any() && !_userRoleRepository.DeleteUserRole(model.UserName)) return "执行失败";

            // An empty RoleId list simply leaves the user with no role bindings and returns an
            // empty string.
            if (roleList.Any())
            {
                foreach (var itm in roleList)
                {
                    try
                    {
                        // Ids are narrowed to short in the default unchecked context. A value
                        // outside short range wraps; for example, 32768 becomes -32768.
                        config_userrole itm2 = new config_userrole()
                        {
                            userrole_id = (short)itm,
                            username = model.UserName,
                        };

                        if (!_userRoleRepository.AddUserRole(itm2))
                        {
                            errorRoleNameList.Add(Lang.KH2(130444, "【用户：【{0}】】新增角色（角色ID：【{1}】）失败", model.UserName, itm.ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errorRoleNameList.Add(Lang.KH2(130445, "【用户：【{0}】】新增角色（角色ID：【{1}】）异常", model.UserName, itm.ToString()));
                    }
                }
            }

            // Failures are joined with commas, so an empty string means every submitted role was
            // bound.
            return string.Join(",", errorRoleNameList);
        }

        /// <summary>
        /// 批量添加用户角色
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddUserRoleBatch(AddUserRoleBatchModel model)
        {
            var validator = new AddUserRoleBatchModelValidator();
            var valRes = validator.Validate(model);
            // Only the first validation error is returned.
            if (!valRes.IsValid) return valRes.Errors[0].ErrorMessage;

            var userList = model.UserName.ToList();
            List<string> errorRoleNameList = new List<string>();
            // Clears every user bound to this role first, so the submitted user list replaces the
            // role's whole membership rather than adding to it.
            _userRoleRepository.DeleteUserRoleByRoleId(model.RoleId);

            foreach (var itm in userList)
            {
                try
                {
                    // The role id is narrowed to short the same way as in UpdateUserRole. Each
                    // user gets its own binding row with the same role.
                    config_userrole itm2 = new config_userrole()
                    {
                        userrole_id = (short)model.RoleId,
                        username = itm,
                    };

                    if (!_userRoleRepository.AddUserRole(itm2))
                    {
                        // A false insert records a message for that user only, and the loop
                        // continues with the remaining users.
                        errorRoleNameList.Add($"【用户：{itm}】新增角色（角色ID：{model.RoleId}）失败");
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    errorRoleNameList.Add(Lang.KH2(130445, "【用户：【{0}】】新增角色（角色ID：【{1}】）异常", itm, model.RoleId.ToString()));
                }
            }

            return string.Join(",", errorRoleNameList);
        }

        /// <summary>
        /// 拉取按钮组
        /// </summary>
        /// <returns></returns>
        public List<object> GetButtonGroupList()
        {
            List<object> result = new List<object>();
            try
            {
                // Same query as the two-argument overload with type ALL and an empty user name, so
                // every group is returned regardless of user.
                result = _buttonGroupRepository.GetButtonGroupList("ALL", "");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 根据用户获取配置用户按钮组
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public List<config_btn_group_user> GeConfigBtnGroupUserList(string userName)
        {
            List<config_btn_group_user> result = new List<config_btn_group_user>();
            try
            {
                // Binding rows between this user and button groups; UpdateBtnGroupUser checks this
                // list before deleting.
                result = _buttonGroupUserRepository.GetConfigBtnGroupUserList(userName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 根据按钮组组获取按钮组关联
        /// </summary>
        /// <param name="btnGroupId"></param>
        /// <returns></returns>
        public List<config_btn_group_user> GetUserListByBtnGroup(int btnGroupId)
        {
            List<config_btn_group_user> result = new List<config_btn_group_user>();
            try
            {
                // Binding rows for one group. DeleteButtonGroup uses the sibling query
                // GetConfigBtnGroupUserByGroupId for its in-use check, not this method.
                result = _buttonGroupUserRepository.GetUserListByBtnGroup(btnGroupId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 根据用户修改按钮组绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateBtnGroupUser(UpdateBtnGroupUserModel model)
        {
            var validator = new UpdateBtnGroupUserModelValidator();
            var valRes = validator.Validate(model);
            // Only the first validation error is returned.
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }
            var groupList = model.GroupId.ToList();
            List<string> errorGroupNameList = new List<string>();
            // The delete runs only when bindings exist. A failed delete returns before inserting,
            // and a successful one means the submitted list fully replaces the user's groups.
            if (_buttonGroupUserRepository.GetConfigBtnGroupUserList(model.UserName).Any())
            {
                if (!_buttonGroupUserRepository.DeleteBtnGroupUserByUserName(model.UserName))
                {
                    return "执行失败";
                }
            }

            if (groupList.Any())
            {
                foreach (var itm in groupList)
                {
                    try
                    {
                        config_btn_group_user itm2 = new config_btn_group_user()
                        {
                            btn_group_id = (byte)itm,
                            username = model.UserName,
                        };

                        if (!_buttonGroupUserRepository.AddBtnGroupUser(itm2))
                        {
                            errorGroupNameList.Add(Lang.KH2(130442, "【用户：【{0}】】新增按钮组（按钮组ID：【{1}】失败）", model.UserName, itm.ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errorGroupNameList.Add(Lang.KH2(130443, "【用户：【{0}】】新增按钮组（按钮组ID：【{1}】异常）", model.UserName, itm.ToString()));
                    }
                }
            }

            // Comma-joined per-group failures; empty means all groups were bound.
            return string.Join(",", errorGroupNameList);
        }

        /// <summary>
        /// 批量添加按钮组用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddBtnGroupBatch(AddBtnGroupBatchModel model)
        {
            var validator = new AddBtnGroupBatchModelValidator();
            var valRes = validator.Validate(model);
            if (!valRes.IsValid) return valRes.Errors[0].ErrorMessage;

            var userList = model.UserName.ToList();
            List<string> errorUserNameList = new List<string>();
            // Removes every user from this button group before re-adding the submitted users, so
            // the list becomes the group's complete membership.
            _buttonGroupUserRepository.DeleteBtnGroupUserByBtnGroup(model.BtnGroupId);

            foreach (var itm in userList)
            {
                try
                {
                    config_btn_group_user itm2 = new config_btn_group_user()
                    {
                        btn_group_id = (byte)model.BtnGroupId,
                        username = itm,
                    };

                    if (!_buttonGroupUserRepository.AddBtnGroupUser(itm2))
                    {
                        errorUserNameList.Add($"【用户：{itm}】新增按钮组（按钮组ID：{model.BtnGroupId}）失败");
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    errorUserNameList.Add(Lang.KH2(130443, "【用户：【{0}】】新增按钮组（按钮组ID：【{1}】异常）", itm, model.BtnGroupId.ToString()));
                }
            }

            return string.Join(",", errorUserNameList);
        }

        /// <summary>
        /// 获取按钮列表
        /// </summary>
        /// <returns></returns>
        public List<button> GetButtonList()
        {
            List<button> result = new List<button>();
            try
            {
                // Returns the full button list with no filter.
                result = _buttonRepository.GetButtonList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 根据组修改按钮绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateGroupBindButton(UpdateGroupBindButton model)
        {
            var validator = new UpdateGroupBindButtonValidator();
            var valRes = validator.Validate(model);
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }

            var buttonList = model.BtnName.ToList();
            List<string> errorButtonNameList = new List<string>();
            // GroupId is a string in this model and is passed as is to both the lookup and the
            // delete. The existing button bindings are removed only when some exist.
            if (_configButtonGroupRepository.GetConfigButtonGroupList(model.GroupId).Any())
            {
                if (!_configButtonGroupRepository.DeleteConfigButtonGroupByGroupId(model.GroupId))
                {
                    return "执行失败";
                }
            }

            // An empty BtnName list leaves the group with no buttons and returns an empty string.
            if (buttonList.Any())
            {
                foreach (var itm in buttonList)
                {
                    try
                    {
                        config_button_group itm2 = new config_button_group()
                        {
                            btn_group_id = model.GroupId,
                            btn_name = itm,
                        };

                        if (!_configButtonGroupRepository.AddConfigButtonGroup(itm2))
                        {
                            errorButtonNameList.Add(Lang.KH2(130441, "【按钮组：【{0}】】新增按钮（按钮名：【{1}】失败）", model.GroupId, itm.ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        // The exception message reuses the user/button-group text, with the group
                        // id and button name as its two arguments.
                        errorButtonNameList.Add(Lang.KH2(130443, "【用户：【{0}】】新增按钮组（按钮组ID：【{1}】异常）", model.GroupId, itm.ToString()));
                    }
                }
            }

            return string.Join(",", errorButtonNameList);
        }

        /// <summary>
        /// 根据组获取按钮
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<config_button_group> GetConfigButtonGroupList(string groupId)
        {
            List<config_button_group> result = new List<config_button_group>();
            try
            {
                result = _configButtonGroupRepository.GetConfigButtonGroupList(groupId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 添加组
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public string AddButtonGroup(string groupName)
        {
            string result = "";
            // A null or empty name is rejected before any query; whitespace-only names pass this
            // check.
            if (string.IsNullOrEmpty(groupName))
            {
                return "组名不能为空";
            }

            try
            {
                // Any existing group with this description blocks the insert, so group names stay
                // unique at this layer.
                var nameList = _buttonGroupRepository.GetButtonGroupUnique(groupName);
                if (nameList.Any())
                {
                    return "组名已存在";
                }
                button_group itm = new button_group()
                {
                    descriptions = groupName,
                };

                return _buttonGroupRepository.AddButtonGroup(itm) ? "" : "新增失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 删除按钮组
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public string DeleteButtonGroup(int groupId)
        {
            string result = "";
            // Only negative ids are rejected here; zero goes on to the existence check inside the
            // transaction.
            if (groupId < 0)
            {
                return "请选择要删除的组";
            }

            try
            {
                // The existence and usage checks run inside the transaction together with the two
                // deletes, and each early return rolls back before leaving.
                _unitOfWork.BeginTran();
                var groupList = _buttonGroupRepository.GetButtonGroupListById(groupId);
                if (!groupList.Any())
                {
                    _unitOfWork.RollBackTran();
                    return "组不存在";
                }

                var userList = _buttonGroupUserRepository.GetConfigBtnGroupUserByGroupId(groupId);
                // A group still bound to any user is never deleted; callers must unbind users
                // first, for example through AddBtnGroupBatch with an empty list.
                if (userList.Any())
                {
                    _unitOfWork.RollBackTran();
                    return "组已被使用，无法删除";
                }

                // The button bindings are keyed by a string group id in this repository, so the
                // int id is converted before the lookup and the delete.
                var configList = _configButtonGroupRepository.GetConfigButtonGroupList(groupId.ToString());
                if (configList.Any())
                {
                    // The group's button bindings are removed before the group row itself, so no
                    // binding row is left pointing at a deleted group.
                    if (!_configButtonGroupRepository.DeleteConfigButtonGroupByGroupId(groupId.ToString()))
                    {
                        _unitOfWork.RollBackTran();
                        return "删除组内按钮失败";
                    }
                }

                var deleteRes = _buttonGroupRepository.DeleteButtonGroup(groupId);
                if (!deleteRes)
                {
                    _unitOfWork.RollBackTran();
                    return "删除失败";
                }
                // The commit is reached only when every step succeeded; result is still empty at
                // that point, which signals success.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
                // The rollback runs after logging, so the generic error text is returned with no
                // partial delete kept.
                _unitOfWork.RollBackTran();
            }
            return result;
        }

        /// <summary>
        /// 构建菜单树形数据
        /// </summary>
        /// <returns></returns>
        public List<TreeData> GetMenuTree()
        {
            var menuList = _menuRepository.GetAll();
            // Menus whose ManagerId is 0 form the roots; see GenerateTree for how children attach.
            return GenerateTree(menuList, 0);
        }

        /// <summary>
        /// 根据角色id获取配置菜单
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public List<int> GetMenuByRole(int roleId)
        {
            List<int> result = new List<int>();
            try
            {
                // The single role id is wrapped in a list because the repository query takes
                // several roles at once.
                result = _roleMenuRepository.GetRoleMenu(new List<int>() { roleId });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 根据角色修改菜单绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateRoleMenu(UpdateRoleBindMenuModel model)
        {
            var validator = new UpdateRoleBindMenuModelValidator();
            var valRes = validator.Validate(model);
            // Only the first validation error is returned.
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }
            var menuList = model.MenuId.ToList();
            List<string> errorMenuNameList = new List<string>();
            var menus = _roleMenuRepository.GetRoleMenu(new List<int>() { model.RoleId });
            // Same replace semantics as UpdateUserRole: existing menu bindings for the role are
            // deleted only when present, and a failed delete stops before any insert.
            if (menus.Any() && !_roleMenuRepository.DeleteRoleMenuRoleId(model.RoleId))
            {
                return "执行失败";
            }

            if (menuList.Any())
            {
                foreach (var itm in menuList)
                {
                    try
                    {
                        var itm2 = new RoleMenu()
                        {
                            RoleId = (short)model.RoleId,
                            MenuId = itm
                        };

                        if (!_roleMenuRepository.AddRoleMenu(itm2))
                        {
                            errorMenuNameList.Add(Lang.KH2(130453, "【角色Id：【{0}】】新增菜单（菜单Id：【{1}】）失败", model.RoleId.ToString(), itm.ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errorMenuNameList.Add(Lang.KH2(130454, "【角色Id：【{0}】】新增菜单（菜单Id：【{1}】）异常", model.RoleId.ToString(), itm.ToString()));
                    }
                }
            }

            // Comma-joined per-menu failures; empty means every menu was bound.
            return string.Join(",", errorMenuNameList);
        }

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        public string AddRole(string roleName)
        {
            string result = "";
            // A null or empty role name is rejected before any query is made.
            if (string.IsNullOrEmpty(roleName))
            {
                return "角色名不能为空";
            }

            try
            {
                // Any role already using this name blocks the insert, so role names stay unique at
                // this layer.
                var roleExists = _roleRepository.GetRoleByName(roleName).Any();
                if (roleExists)
                {
                    return "角色已存在";
                }
                df_userrole itm = new df_userrole()
                {
                    userrole_name = roleName
                };
                // A false result from AddData is reported as the insert-failed message; the new
                // role starts with no menus and no users.
                return _roleRepository.AddData(itm) ? "" : "新增失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public string DeleteRole(int roleId)
        {
            string result = "";
            // Zero and negative ids are rejected before the transaction starts.
            if (roleId <= 0)
            {
                return "请选择要删除的角色";
            }

            try
            {
                // All checks and both deletes share one transaction, and every early return rolls
                // it back.
                _unitOfWork.BeginTran();
                var role = _roleRepository.GetRoleById(roleId);
                if (role == null)
                {
                    _unitOfWork.RollBackTran();
                    return "角色不存在";
                }

                var userRoleList = _userRoleRepository.GetUserRoleByRoleId(roleId);
                // A role still bound to any user is never deleted; users must be unbound first,
                // for example through AddUserRoleBatch with an empty list.
                if (userRoleList.Any())
                {
                    _unitOfWork.RollBackTran();
                    return "角色正被使用，无法删除";
                }

                var roleMenuList = _roleMenuRepository.GetRoleMenu(new List<int>() { roleId });
                // The role's menu bindings are removed before the role row, so no RoleMenu row is
                // left referring to a deleted role.
                if (roleMenuList.Any())
                {
                    if (!_roleMenuRepository.DeleteRoleMenuRoleId(roleId))
                    {
                        _unitOfWork.RollBackTran();
                        return "删除角色菜单失败";
                    }
                }

                var deleteRes = _roleRepository.DeleteRole(roleId);
                if (!deleteRes)
                {
                    _unitOfWork.RollBackTran();
                    return "删除失败";
                }
                // Reached only when every step succeeded; result is still empty, which means
                // success.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }
            return result;
        }

        /// <summary>
        /// 添加菜单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddMenu(AddMenuModel model)
        {
            string result = "";
            var validator = new AddMenuModelValidator();
            var valRes = validator.Validate(model);
            // Only the first validation error is returned.
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }

            try
            {
                //判断菜单是否存在
                var nameGetPath = _menuRepository.GetMenuUnique(0, model.Name, "");
                var pathList = _menuRepository.GetMenuUnique(0, "", model.Path);
                if ((pathList.Any()) || (nameGetPath.Any()))
                {
                    return "菜单已存在";
                }

                Menu itm = new Menu()
                {
                    Name = model.Name,
                    Path = model.Path,
                    ManagerId = model.ManagerId,
                    Status = 1
                };

                return _menuRepository.Add(itm) ? "" : "新增失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 删除菜单
        /// </summary>
        /// <param name="menuId"></param>
        /// <returns></returns>
        public string DeleteMenu(int menuId)
        {
            string result = "";
            // Zero and negative ids are rejected before any lookup.
            if (menuId <= 0)
            {
                return "请选择要删除的菜单";
            }

            try
            {
                var menuList = _menuRepository.GetMenuUnique(menuId, "", "");
                if (!menuList.Any())
                {
                    return "菜单不存在";
                }

                // A menu still bound to any role is never deleted; UpdateRoleMenu can remove the
                // binding first.
                var roleMenu = _roleMenuRepository.GetRoleMenuByMenuId(menuId);
                if (roleMenu.Any())
                {
                    return "已被使用，无法删除";
                }

                // No transaction is used here, because only a single row is deleted.
                return _menuRepository.DeleteById(menuId) ? "" : "删除失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 核查用户
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="btnName"></param>
        /// <returns></returns>
        public string CheckUser(string user, string password, string btnName)
        {
            // Returns empty only when the account exists, is active, the password matches and the
            // user holds the button. Each failure returns its own message, checked in that order.
            string result = "";

            try
            {
                var userObj = _dfUserRepository.QuerySingle(it => it.username == user);
                if (userObj == null)
                {
                    return Lang.KH2(131319, "用户不存在");
                }

                // A deactivated account is refused before the password is even hashed, so its
                // password is never compared.
                if (userObj.IsActive == false)
                {
                    return Lang.KH2(131811, "账号已注销");
                }

                // The supplied password goes through the same hash as stored passwords and must
                // match the stored value exactly.
                string hashedPwd = CalculateHashedPassword(password);
                if (hashedPwd != userObj.pwd)
                {
                    return Lang.KH2(131812, "密码错误");
                }

                //核查按钮权限
                var btnPower = _buttonGroupRepository.GetCheckBtn(user, btnName);
                if (btnPower.Count < 1)
                {
                    return Lang.KH2(131813, "没有权限");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 无密码核查权限
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="BtnName"></param>
        /// <returns></returns>
        public string AutoCheckUser(string userName, string BtnName)
        {
            //核查按钮权限
            var btnPower = _buttonGroupRepository.GetCheckBtn(userName, BtnName);
            // The same permission test as the final step of CheckUser, with no existence, activity
            // or password check. Repository exceptions are not caught here.
            if (btnPower.Count < 1)
            {
                return Lang.KH2(131949, "没有权限");
            }
            return "";
        }

        #region 班组权限

        public List<ScheduleGroupList> LoadScheduleGroup()
        {
            // Pass-through to the schedule group repository, with no filtering at this layer.
            return _scheduleGroupRepository.GetScheduleGroup();
        }

        public List<ScheduleDetailList> LoadScheduleDetail(string GroupKey)
        {
            // Details are read through the group repository by the group key, not through the
            // detail repository.
            return _scheduleGroupRepository.GetScheduleDetail(GroupKey);
        }

        //添加班组
        public string AddScheduleGroup(string areaCode, string shiftCode, string scheduleTime, string userName, string scheduleEndTime)
        {
            // All five inputs must be non-empty; the first empty one returns its own message.
            if (areaCode.IsEmpty())
                return Lang.KH2(132608, "车间代码输入为空");
            if (shiftCode.IsEmpty())
                return Lang.KH2(132609, "班次代码输入为空");
            if (scheduleTime.IsEmpty())
                return Lang.KH2(132610, "班组开始时间输入为空");
            if (scheduleEndTime.IsEmpty())
                return Lang.KH2(132611, "班组结束时间输入为空");
            if (userName.IsEmpty())
                return Lang.KH2(132612, "操作人检测为空，请重新登陆");
            ScheduleGroup mSchIns = new ScheduleGroup();
            mSchIns.area_code = areaCode;
            mSchIns.scheduleDate = scheduleTime;
            // Convert.ToDateTime parses with the current culture. Unparseable text throws a
            // FormatException, which is not caught in this method and reaches the caller. Each
            // date is kept both as the caller's text and as a stamp computed from the parsed
            // value.
            mSchIns.scheduleStamp = global::Extensions.Stamp(Convert.ToDateTime(scheduleTime));
            mSchIns.scheduleEndDate = scheduleEndTime;
            mSchIns.scheduleEndStamp = global::Extensions.Stamp(Convert.ToDateTime(scheduleEndTime));
            mSchIns.shiftCode = shiftCode;
            mSchIns.user = userName;
            // The creation date text uses the server's local time and current culture format,
            // alongside a stamp computed from the same moment.
            mSchIns.createDate = DateTime.Now.ToString();
            mSchIns.createStamp = global::Extensions.Stamp(DateTime.Now);

            // A false result from the insert becomes the insert-failed message; there is no
            // duplicate check for the same area, shift and time.
            bool isAdd = _scheduleGroupRepository.AddSingleBool(mSchIns);
            if (!isAdd)
                return Lang.KH2(132613, "班组记录插入失败");

            return "";
        }

        //添加详细班组
        public string AddScheduleDetail(ScheDuleDetailSubmitModel model)
        {
            // All five inputs must be non-empty; the first empty one returns its own message.
            if (model.GroupKey.IsEmpty())
                return Lang.KH2(132614, "班组标识输入为空");
            if (model.UserName.IsEmpty())
                return Lang.KH2(132615, "用户名输入为空");
            if (model.ShiftDesc.IsEmpty())
                return Lang.KH2(132616, "班组描述输入为空");
            if (model.ProcessDesc.IsEmpty())
                return Lang.KH2(132617, "站点描述输入为空");
            if (model.LineDesc.IsEmpty())
                return Lang.KH2(132618, "线别描述输入为空");

            // The parent group must already exist. Each description is then resolved to its
            // entity, and the first lookup that finds nothing stops the insert with a message
            // naming the missing value.
            var omSchIns = _scheduleGroupRepository.QuerySingle(x => x.Key == model.GroupKey);
            if (omSchIns == null)
                return Lang.KH2(132619, "未查询到该条班组记录，新增失败");

            var omUseIns = _dfUserRepository.QuerySingle(x => x.username == model.UserName);
            if (omUseIns == null)
                return Lang.KH2(132620, "未查询到用户【{0}】的记录，新增失败", model.UserName);

            // Shifts, processes and lines are matched by their description text, so the
            // descriptions must be unique for the right row to be picked.
            var omShiftIns = _dfShiftTypeRepository.QuerySingle(x => x.descriptions == model.ShiftDesc);
            if (omShiftIns == null)
                return Lang.KH2(132621, "未查询到班组【{0}】的记录，新增失败", model.ShiftDesc);

            var omProcessIns = _dfProcessRepository.QuerySingle(x => x.descriptions == model.ProcessDesc);
            if (omProcessIns == null)
                return Lang.KH2(132622, "未查询到站点【{0}】的记录，新增失败", model.ProcessDesc);

            var omLineIns = _dfLinesRepository.QuerySingle(x => x.descriptions == model.LineDesc);
            if (omLineIns == null)
                return Lang.KH2(132623, "未查询到线别【{0}】的记录，新增失败", model.LineDesc);

            ScheduleDetail mSchDIns = new ScheduleDetail();
            mSchDIns.group_key = model.GroupKey;
            mSchDIns.user = omUseIns.username;
            // The detail stores codes rather than descriptions: the shift type is converted to
            // text, and the process code and line id are copied from the resolved rows.
            mSchDIns.shift_code = omShiftIns.shift_type.ToString();
            mSchDIns.process_code = omProcessIns.process_code;
            mSchDIns.line_id = omLineIns.line_id;

            // The insert goes through the detail repository; its failure reuses the group
            // insert-failed message.
            bool isAdd = _scheduleDetailRepository.AddSingleBool(mSchDIns);
            if (!isAdd)
                return Lang.KH2(132613, "班组记录插入失败");

            return "";
        }

        //删除班组
        public string DelScheduleGroup(string groupKey)
        {
            if (groupKey.IsEmpty())
                return Lang.KH2(132614, "班组标识输入为空");

            // The transaction starts before the try, so both deletes below are covered by it and
            // the catch can always roll back.
            _unitOfWork.BeginTran();
            try
            {
                // The group row and all detail rows carrying its key are deleted together. Their
                // boolean results are not inspected; only an exception causes a rollback.
                _scheduleGroupRepository.DeleteExact(x => x.Key == groupKey);
                _scheduleDetailRepository.Delete(x => x.group_key == groupKey);
                _unitOfWork.CommitTran();
                return "";
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                // This path logs through the static Logger rather than the injected logger, with
                // the method name and the exception message only.
                Logger.Write("DelScheduleGroup", ex.Message);
                return Lang.KH2(131832, "班组删除失败");
            }
        }

        //删除详细班组
        public string DelScheduleDetail(string groupKey)
        {
            if (groupKey.IsEmpty())
                return Lang.KH2(132624, "班组标识输入为空");

            // Matches ScheduleDetail rows on their own Key field, not on group_key, so the
            // argument must be the detail's key despite its parameter name.
            bool isDel = _scheduleDetailRepository.DeleteExact(x => x.Key == groupKey);
            if (!isDel)
                return Lang.KH2(132625, "班组记录删除失败");

            return "";
        }

        //获取用户是否是免验证的超生账户
        public bool GetuserRole(string userName)
        {
            // An empty name returns false without a query, while an unknown name throws. Callers
            // must therefore handle an exception as well as a false result.
            if (string.IsNullOrEmpty(userName)) return false;
            var userMsg = _dfUserRepository.QuerySingle(x => x.username == userName);
            if (userMsg.IsNull())
            {
                throw new Exception(Lang.KH2(50668, "账号【{0}】不存在！请检查", userName));
            }
            // True only when IsSpecialUser equals 1; any other value, including 0, counts as an
            // ordinary account.
            return userMsg.IsSpecialUser == 1;
        }

        //更新班组
        public string UpdateScheduleDetail(ScheDuleDetailUpdateModel model)
        {
            // All five inputs must be non-empty; the first empty one returns its own message.
            if (model.DetailKey.IsEmpty())
                return Lang.KH2(132614, "班组标识输入为空");
            if (model.UserName.IsEmpty())
                return Lang.KH2(132615, "用户名输入为空");
            if (model.ShiftDesc.IsEmpty())
                return Lang.KH2(132616, "班组描述输入为空");
            if (model.ProcessDesc.IsEmpty())
                return Lang.KH2(132617, "站点描述输入为空");
            if (model.LineDesc.IsEmpty())
                return Lang.KH2(132618, "线别描述输入为空");

            // The existing detail row is loaded so only its user, shift, process and line change,
            // while its key and group_key stay as stored.
            ScheduleDetail mSchDIns = _scheduleDetailRepository.QuerySingle(x => x.Key == model.DetailKey);
            if (mSchDIns == null)
                return Lang.KH2(131849, "未查询到该条班组记录，修改失败");

            df_user mUseIns = _dfUserRepository.QuerySingle(x => x.username == model.UserName);
            if (mUseIns == null)
                return Lang.KH2(130264, "未查询到用户【{0}】的记录，修改失败", model.UserName);

            df_shift_type mShiftIns = _dfShiftTypeRepository.QuerySingle(x => x.descriptions == model.ShiftDesc);
            if (mShiftIns == null)
                return Lang.KH2(130262, "未查询到班组【{0}】的记录，修改失败", model.ShiftDesc);

            df_processes mProIns = _dfProcessRepository.QuerySingle(x => x.descriptions == model.ProcessDesc);
            if (mProIns == null)
                return Lang.KH2(130260, "未查询到站点【{0}】的记录，修改失败", model.ProcessDesc);

            df_lines mLineIns = _dfLinesRepository.QuerySingle(x => x.descriptions == model.LineDesc);
            if (mLineIns == null)
                return Lang.KH2(130258, "未查询到线别【{0}】的记录，修改失败", model.LineDesc);

            // The same description-to-code mapping as AddScheduleDetail is applied to the loaded
            // row.
            mSchDIns.user = mUseIns.username;
            mSchDIns.shift_code = mShiftIns.shift_type.ToString();
            mSchDIns.process_code = mProIns.process_code;
            mSchDIns.line_id = mLineIns.line_id;

            // The update is written through the group repository's UpdateDetail rather than the
            // detail repository.
            bool isUpdate = _scheduleGroupRepository.UpdateDetail(mSchDIns);
            if (!isUpdate)
                return Lang.KH2(131850, "班组记录更新失败");

            return "";
        }

        //更新班组
        public string UpdateScheduleGroup(string groupKey, string areaCode, string shiftCode, string scheduleTime, string userName, string scheduleEndTime)
        {
            // scheduleEndTime is not checked here like the other inputs; it is parsed further down
            // with Convert.ToDateTime.
            if (groupKey.IsEmpty())
                return Lang.KH2(131844, "班组标识输入为空");
            if (areaCode.IsEmpty())
                return Lang.KH2(131845, "车间代码输入为空");
            if (shiftCode.IsEmpty())
                return Lang.KH2(131846, "班次代码输入为空");
            if (scheduleTime.IsEmpty())
                return Lang.KH2(131847, "班组时间输入为空");
            if (userName.IsEmpty())
                return Lang.KH2(131848, "操作人检测为空，请重新登陆");

            // The stored row is loaded so its key and creation fields are kept, and only the
            // fields below are overwritten.
            var mSchIns = _scheduleGroupRepository.QuerySingle(x => x.Key == groupKey);
            if (mSchIns == null)
                return Lang.KH2(131849, "未查询到该条班组记录，修改失败");

            mSchIns.area_code = areaCode;
            mSchIns.scheduleDate = scheduleTime;
            // Both times are reparsed with the current culture, and invalid text throws out of
            // this method uncaught.
            mSchIns.scheduleStamp = global::Extensions.Stamp(Convert.ToDateTime(scheduleTime));
            mSchIns.scheduleEndDate = scheduleEndTime;
            mSchIns.scheduleEndStamp = global::Extensions.Stamp(Convert.ToDateTime(scheduleEndTime));
            mSchIns.shiftCode = shiftCode;
            mSchIns.user = userName;

            // UpdateGroup writes the modified entity; a false result is reported as the
            // update-failed message.
            bool isUpdate = _scheduleGroupRepository.UpdateGroup(mSchIns);
            if (!isUpdate)
                return Lang.KH2(131850, "班组记录更新失败");

            return "";
        }

        #endregion

        #region 私有方法

        //sha256加密
        private string CalculateHashedPassword(string clearpwd)
        {
            // Produces the stored password form: SHA-256 over the UTF-16LE bytes
            // (Encoding.Unicode) of the clear text followed by a fixed suffix, rendered as
            // uppercase hex.
            string result = string.Empty;
            using (SHA256 sha256 = SHA256.Create())
            {
                // The same suffix and encoding must be used everywhere, or stored hashes stop
                // matching. Encoding the same text as UTF-8 would give a different hash.
                byte[] hashedBytes = sha256.ComputeHash(Encoding.Unicode.GetBytes(clearpwd + "PASSWORD_SALT_PLACEHOLDER"));
                for (int i = 0; i < hashedBytes.Length; ++i)
                {
                    // Each byte becomes two uppercase hex digits; for example, byte 10 gives "0A".
                    // The 32 hash bytes therefore always give a 64-character string.
                    string hex = $"{hashedBytes[i]:X2}";
                    result += hex;
                }
                return result;
            }
        }

        /// <summary>
        /// 菜单树形结构
        /// </summary>
        /// <param name="list"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public List<TreeData> GenerateTree(List<Menu> list, int parentId)
        {
            // Builds the subtree under parentId by rescanning the whole list at every level, so
            // the work grows with the menu count squared. The ManagerId links must not form a
            // cycle, or the recursion never ends.
            var treeList = new List<TreeData>();
            // Example: menus {Id 1, ManagerId 0}, {Id 2, ManagerId 1} and {Id 3, ManagerId 1}
            // called with parentId 0 give one root, 1, with children 2 and 3, whose own Children
            // lists are empty.
            foreach (var item in list.FindAll(x => x.ManagerId == parentId))
            {
                var treeItem = new TreeData
                {
                    Title = item.Name,
                    Key = item.Id.ToString(),
                    Children = new List<TreeData>(),
                    Lang_id = item.lang_id
                };

                // The Children list from the initializer is replaced by the recursive result,
                // which is empty for leaves.
                treeItem.Children = GenerateTree(list, item.Id);

                treeList.Add(treeItem);
            }

            return treeList;
        }

        /// <summary>
        /// 菜单树形结构
        /// </summary>
        /// <param name="list"></param>
        /// <param name="parentMenu"></param>
        /// <returns></returns>
        public List<TreeData> GenerateTree(List<df_menu> list, string parentMenu)
        {
            // Builds the client menu tree from df_menu rows, where each row links a parent menu
            // code to a child menu code.
            var treeList = new List<TreeData>();
            try
            {
                // With an empty parentMenu, the roots are the rows whose parent_menu equals their
                // own child_menu. Otherwise the children are the rows under parentMenu, excluding
                // that self-referencing root row so a root is not listed inside itself.
                foreach (var item in string.IsNullOrEmpty(parentMenu) ? list.FindAll(x => x.parent_menu == x.child_menu) : list.FindAll(x => x.parent_menu == parentMenu && x.parent_menu != x.child_menu))
                {
                    var treeItem = new TreeData
                    {
                        Title = item.child_menu_desc,
                        Key = item.parent_menu + "----" + item.child_menu,
                        Children = new List<TreeData>()
                    };
                    // Only rows with has_child 1 are expanded; any other value leaves Children
                    // empty even if rows exist under that code.
                    if (item.has_child == 1)
                    {
                        treeItem.Children = GenerateTree(list, item.child_menu);
                    }
                    treeList.Add(treeItem);
                }
            }
            catch (Exception)
            {
            }

            // Any exception during the walk is swallowed, and the nodes built so far are returned
            // without logging.
            return treeList;
        }

        /// <summary>
        /// 获取数据库菜单组列表
        /// </summary>
        /// <returns></returns>
        public List<df_menurole> GetOldRoleMenuList()
        {
            List<df_menurole> result = new List<df_menurole>();
            try
            {
                // The filter menurole_id > 0 selects every menu role row with a positive id.
                result = _dfMenuRoleRepository.QueryList(x => x.menurole_id > 0);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 添加角色组
        /// </summary>
        /// <param name="oldRoleName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool AddOldRole(string oldRoleName, out string msg)
        {
            msg = "";
            // A null or empty name is rejected before any query is made.
            if (string.IsNullOrEmpty(oldRoleName))
            {
                msg = Lang.KH2(20745, "角色名称为空，请输入后重新提交");
                return false;
            }
            //判断角色是否存在
            var sameNameRole = _dfUserRoleRepository.QuerySingle(x => x.userrole_name == oldRoleName);
            if (sameNameRole != null)
            {
                msg = Lang.KH2(20746, "角色名称已存在，请修改后提交");
                return false;
            }

            df_userrole role = new df_userrole()
            {
                userrole_name = oldRoleName
            };

            // Success means AddSingle returned a positive value. msg stays empty in that case and
            // also when the insert reports zero.
            return _dfUserRoleRepository.AddSingle(role) > 0;
        }

        /// <summary>
        /// 删除角色组
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool DeleteOldRole(int roleId, out string msg)
        {
            msg = "";
            // Zero and negative ids are rejected with msg set, before the transaction starts.
            if (roleId <= 0)
            {
                msg = "菜单组获取异常，请重新提交";
                return false;
            }

            try
            {
                // The lookup, usage check and both deletes share one transaction; each failing
                // step sets msg, rolls back and returns false.
                _unitOfWork.BeginTran();
                var role = _dfUserRoleRepository.QuerySingle(x => x.userrole_id == roleId);
                if (role == null)
                {
                    _unitOfWork.RollBackTran();
                    msg = "菜单组不存在";
                    return false;
                }

                // A role group still bound to any user through config_userrole is never deleted.
                var userRoleList = _configUserRoleRepository.QueryList(x => x.userrole_id == roleId);
                if (userRoleList.Any())
                {
                    _unitOfWork.RollBackTran();
                    msg = "组已被用户使用，无法删除";
                    return false;
                }

                // The role row is deleted first, then its menu-role links. A false from either
                // delete rolls both back.
                var deleteRes = _dfUserRoleRepository.Delete(x => x.userrole_id == roleId);
                if (!deleteRes)
                {
                    _unitOfWork.RollBackTran();
                    msg = "用户组删除失败";
                    return false;
                }

                var deleteRes2 = _configUserRoleMenuRoleRepository.Delete(x => x.userrole_id == roleId);
                if (!deleteRes2)
                {
                    _unitOfWork.RollBackTran();
                    msg = "用户组删除失败";
                    return false;
                }
                // True is returned only after the commit, with msg still empty.
                _unitOfWork.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }
            return false;
        }

        /// <summary>
        /// 修改角色组
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="roleName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool UpdateOldRole(int roleId, string roleName, out string msg)
        {
            msg = "";
            // A null or empty name is rejected before any lookup.
            if (string.IsNullOrEmpty(roleName))
            {
                msg = "名称为空，请重新提交";
                return false;
            }

            // The target row must exist; it is loaded so only its name changes when it is written
            // back.
            var rowObj = _dfUserRoleRepository.QuerySingle(x => x.userrole_id == roleId);
            if (rowObj == null)
            {
                msg = "用户组获取失败";
                return false;
            }

            //判断角色是否存在
            var sameNameRole = _dfUserRoleRepository.QuerySingle(x => x.userrole_name == roleName);
            // Any row holding the new name blocks the rename, so role group names stay unique at
            // this layer.
            if (sameNameRole != null)
            {
                msg = "用户组名称已存在";
                return false;
            }
            rowObj.userrole_name = roleName;

            // The boolean from UpdateSingle is returned directly, with msg left empty on both
            // outcomes.
            return _dfUserRoleRepository.UpdateSingle(rowObj);
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <returns></returns>
        public List<object> GetMenuListByRole(int roleId)
        {
            // Pass-through to the menu-role link repository for one role id.
            return _configUserRoleMenuRoleRepository.GetMenuListByRole(roleId);
        }

        /// <summary>
        /// 获取角色菜单绑定配置
        /// </summary>
        /// <returns></returns>
        public List<df_menurole> GetAllMenuList()
        {
            // Same query as GetOldRoleMenuList, but an exception here is not caught and reaches
            // the caller.
            return _dfMenuRoleRepository.QueryList(x => x.menurole_id > 0);
        }

        /// <summary>
        /// 修改角色菜单配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateOldRoleMenu(UpdateRoleBindMenuModel model)
        {
            var validator = new UpdateRoleBindMenuModelValidator();
            var valRes = validator.Validate(model);
            // Only the first validation error is returned, before the transaction starts.
            if (!valRes.IsValid)
            {
                return valRes.Errors[0].ErrorMessage;
            }

            var menuList = model.MenuId.ToList();
            // The delete and the bulk insert share this transaction, so the role's menu groups are
            // either fully replaced or left as they were.
            _unitOfWork.BeginTran();

            // All links for the role are deleted unconditionally. A false result aborts with a
            // rollback before anything is inserted.
            if (!_configUserRoleMenuRoleRepository.Delete(x => x.userrole_id == model.RoleId))
            {
                _unitOfWork.RollBackTran();
                return "数据更新失败";
            }

            if (menuList.Any())
            {
                List<config_userrole_menurole> roleMenusList = new List<config_userrole_menurole>();
                // Each menu id and the role id are narrowed to short in the unchecked context,
                // with wrap-around outside short range.
                foreach (int itm in menuList)
                {
                    config_userrole_menurole roleMenus = new config_userrole_menurole()
                    {
                        userrole_id = (short)model.RoleId,
                        menurole_id = (short)itm
                    };
                    roleMenusList.Add(roleMenus);
                }

                // The links are added in one AddList call, so a single false result rolls back the
                // whole rebind.
                if (!_configUserRoleMenuRoleRepository.AddList(roleMenusList))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131851, "数据更新失败");
                }
            }

            _unitOfWork.CommitTran();
            // Unlike most methods here, success returns a non-empty confirmation message, so
            // callers cannot treat an empty string as the success signal.
            return Lang.KH2(131852, "更新成功");
        }

        /// <summary>
        /// 添加菜单组
        /// </summary>
        /// <param name="menuGroupName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool AddMenuGroup(string menuGroupName, out string msg)
        {
            msg = "";
            // A null or empty name is rejected before any query is made.
            if (string.IsNullOrEmpty(menuGroupName))
            {
                msg = Lang.KH2(20631, "菜单组名称为空，请输入后重新提交");
                return false;
            }

            //判断菜单组是否存在
            var sameNameGroup = _dfMenuRoleRepository.QuerySingle(x => x.rolename == menuGroupName);
            if (sameNameGroup != null)
            {
                msg = Lang.KH2(20632, "菜单组名称已存在，请修改后提交");
                return false;
            }

            df_menurole roleMenu = new df_menurole()
            {
                rolename = menuGroupName
            };

            // Success means AddSingle returned a positive value; msg stays empty on that path.
            return _dfMenuRoleRepository.AddSingle(roleMenu) > 0;
        }

        /// <summary>
        /// 删除菜单组
        /// </summary>
        /// <param name="menuGroupId"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool DeleteMenuGroup(int menuGroupId, out string msg)
        {
            msg = "";
            // Zero and negative ids are rejected with msg set, before the transaction starts.
            if (menuGroupId <= 0)
            {
                msg = "菜单组获取异常，请重新提交";
                return false;
            }

            try
            {
                // The lookup, usage check and both deletes share one transaction; each failing
                // step sets msg, rolls back and returns false.
                _unitOfWork.BeginTran();
                var menuGroup = _dfMenuRoleRepository.QuerySingle(x => x.menurole_id == menuGroupId);
                if (menuGroup == null)
                {
                    _unitOfWork.RollBackTran();
                    msg = "菜单组不存在";
                    return false;
                }

                // A menu group still linked to any role through config_userrole_menurole is never
                // deleted.
                var rolesOfGroup = _configUserRoleMenuRoleRepository.QueryList(x => x.menurole_id == menuGroupId);
                if (rolesOfGroup.Any())
                {
                    _unitOfWork.RollBackTran();
                    msg = "组已被角色使用，无法删除";
                    return false;
                }

                // The group row is deleted first, then its config_menurole menu entries. A false
                // from either delete rolls both back.
                var deleteRes = _dfMenuRoleRepository.Delete(x => x.menurole_id == menuGroupId);
                if (!deleteRes)
                {
                    _unitOfWork.RollBackTran();
                    msg = "用户组删除失败";
                    return false;
                }

                var deleteRes2 = _configMenuRoleRepository.Delete(x => x.menurole_id == menuGroupId);
                if (!deleteRes2)
                {
                    _unitOfWork.RollBackTran();
                    msg = "用户组删除失败";
                    return false;
                }
                // True is returned only after the commit, with msg still empty.
                _unitOfWork.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }
            return false;
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <returns></returns>
        public List<TreeData> GetOldMenuTree()
        {
            var menuList = _menuRepository.GetAll();
            // Builds the same Menu tree as GetMenuTree, with ManagerId 0 as the root level.
            return GenerateTree(menuList, 0);
        }

        /// <summary>
        /// 根据菜单组id查找菜单子项
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<config_menurole> GetClientMenuByGroupName(int groupId)
        {
            // Filters by the numeric menu group id, despite the method name, and returns that
            // group's parent/child menu entries.
            return _configMenuRoleRepository.QueryList(x => x.menurole_id == groupId);
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <returns></returns>
        public List<TreeData> GetClientMenuTree()
        {
            // Only rows with active_flag 1 feed the tree; the empty parent string selects the
            // self-referencing root rows in GenerateTree.
            var menuList = _dfMenuRepository.QueryList(x => x.active_flag == 1);
            return GenerateTree(menuList, "");
        }

        /// <summary>
        /// 修改客户端角色菜单
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="menuList"></param>
        /// <returns></returns>
        public string UpdateClientMenu(int groupId, List<string> menuList)
        {
            string result = "";
            try
            {
                // The load, delete and inserts run in one transaction. Active df_menu rows are
                // loaded once, so each submitted key can be resolved back to its parent code.
                _unitOfWork.BeginTran();
                //添加所有menu
                var dfMenuList = _dfMenuRepository.QueryList(x => x.active_flag == 1);

                //删除配置菜单
                var configList = _configMenuRoleRepository.QueryList(x => x.menurole_id == groupId);
                // The group's existing menu entries are removed only when some exist, so the
                // submitted list replaces the group's menu set.
                if (configList.Any())
                {
                    if (!_configMenuRoleRepository.Delete(x => x.menurole_id == groupId))
                    {
                        result = "根据组删除历史绑定菜单失败";
                        _unitOfWork.RollBackTran();
                    }
                }

                // Each entry is a key produced by the df_menu GenerateTree, in the form
                // parent----child.
                foreach (string itm in menuList)
                {
                    // Splitting "A----B" gives ["A", "B"]. Empty parts are dropped, so "----B"
                    // gives ["B"], and the single part then serves as both the parent lookup value
                    // and the child code.
                    var data = itm.Split(new string[] { "----" }, StringSplitOptions.RemoveEmptyEntries);

                    // The last part is always taken as the child code, whatever the number of
                    // parts.
                    var childMenu = data[data.Length - 1].ToString();
                    // The parent code is taken from the active df_menu row matching both codes.
                    // When no active row matches, parentMenu is null and the entry is stored with
                    // a null parent.
                    var parentMenu = dfMenuList.Find(s => s.parent_menu == data[0] && s.child_menu == childMenu)?.parent_menu;
                    var temp = new config_menurole
                    {
                        menurole_id = (short)groupId,
                        parent_menu = parentMenu,
                        child_menu = childMenu
                    };

                    // Entries are added one per call, each as a single-item list, and the failure
                    // message names the parent and child of the entry that failed.
                    if (!_configMenuRoleRepository.AddList(new List<config_menurole> { temp }))
                    {
                        result = "新增" + parentMenu + "--" + childMenu + "数据失败";
                        _unitOfWork.RollBackTran();
                    }
                }
                // The commit runs after the loop, and result stays empty when every delete and
                // insert succeeded.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }
            return result;
        }
        #endregion
    }
}
