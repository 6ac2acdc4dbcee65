/*
 * Exposes HTTP endpoints for user accounts, roles, menus, work-area button groups, client menu
 * permissions and schedule groups. Each action hands its arguments to one IUserSettingService call
 * and wraps the result with the Success or Failure helpers inherited from BaseController. Most
 * write actions read the service's returned string as an error: null or empty means success, and
 * any other text is sent back as the failure reason. Some actions instead read a bool with an out
 * message, and a few return the service message inside a success response whatever it says.
 * Exceptions are caught in each action and logged, so the client gets a failure response instead
 * of an unhandled error. Actions that act on the caller take the name from the inherited UserName
 * property, not from the request.
 */
using System;
using System.Collections.Generic;
using AutoMapper.Configuration;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Application.Utils;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using ZXing;
using SearchUserModel = WebMes_L8.Domain.ViewModel.SearchUserModel;

namespace WebMes_L8.Controllers.User
{
    /// <summary>
    /// [ApiController] returns 400 automatically when model binding fails and infers where
    /// parameters come from. Complex model parameters such as AddUserModel are read from the JSON
    /// body. Simple parameters such as userName, roleId or groupName are read from the query
    /// string, even on the POST routes.
    /// </summary>
    [ApiController]
    public class UserSettingController : BaseController
    {
        /// <summary>
        /// Receives the error logs from the userSetting actions; the schedule actions at the end
        /// write through Apewer.Logger.Write instead and do not use this logger.
        /// </summary>
        private readonly ILogger<UserSettingController> _logger;
        /// <summary>
        /// The only business dependency; every action is a thin adapter over one of its methods, so
        /// a change to what an endpoint returns usually belongs in the service rather than here.
        /// </summary>
        private readonly IUserSettingService _userSettingService;

        /// <summary>
        /// Both dependencies come from dependency injection. The controller keeps no other
        /// per-request state, so each action depends only on its arguments, the inherited UserName,
        /// Config.Profile and the service.
        /// </summary>
        public UserSettingController(ILogger<UserSettingController> logger, IUserSettingService userSettingService)
        {
            _logger = logger;
            _userSettingService = userSettingService;
        }

        /// <summary>
        /// 获取用户已分配的角色
        /// </summary>
        /// <param name="type">类型：MENU，BUTTON，ALL</param>
        /// <param name="userName">用户名</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getUserRoleList")]
        public IActionResult GetUserRoleList(string type, string userName)
        {
            // This try/catch shape repeats through the userSetting actions. Any exception is
            // logged with its message and stack trace, then control leaves the catch and reaches
            // the shared failure return below, so the client sees only the generic message.
            try
            {
                // type chooses menu roles, button roles or both, per the documented values; what
                // an unknown type or a null userName produces is left to the service.
                var list = _userSettingService.GetUserRoleList(type, userName);

                return Success(list);
            }
            catch (Exception e)
            {
                // The exception object is passed along with the concatenated text, so a logging
                // provider that prints exceptions receives the stack trace in both places.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            // Reached only after an exception; every normal service result returns from inside the
            // try.
            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取用户已分配作业区
        /// </summary>
        /// <param name="type">类型：MENU，BUTTON，ALL</param>
        /// <param name="userName">用户名</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getButtonGroupListByName")]
        public IActionResult GetButtonGroupList(string type, string userName)
        {
            try
            {
                // Shares its C# name with the parameterless GetButtonGroupList further down. The
                // two overloads are told apart only by route, and this one answers at
                // getButtonGroupListByName, with type and userName read from the query string.
                var list = _userSettingService.GetButtonGroupList(type, userName);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/getUserShowList")]
        public IActionResult GetUserShowList([FromBody] SearchUserModel model)
        {
            try
            {
                // The search criteria are read from the JSON body; a body that fails to bind is
                // rejected with 400 by [ApiController] before this line runs.
                var list = _userSettingService.GetUserShowList(model);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 新增用户信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addUser")]
        public IActionResult AddUser(AddUserModel model)
        {
            try
            {
                // The service reports the outcome through its return string: null or empty means
                // the user was added, and any other text is the refusal reason passed straight to
                // the client.
                var msg = _userSettingService.AddUser(model);
                // On success the request model itself is echoed back as data, not a record read
                // back from storage.
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            // The parameterless Failure is used after an exception, so no explicit message is
            // supplied here and the client gets whatever Failure() builds by default.
            return Failure();
        }

        /// <summary>
        /// 批量新增用户信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addUserBatch")]
        public IActionResult AddUserBatch(AddUserBatchModel model)
        {
            try
            {
                var msg = _userSettingService.AddUserBatch(model);
                // Follows the same empty-means-success rule; there is no single model to echo for
                // a batch, so success carries an empty string as data.
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateUser")]
        public IActionResult UpdateUser(UpdateUserModel model)
        {
            try
            {
                var msg = _userSettingService.UpdateUser(model);
                // Same convention as AddUser: empty message means the update went through, and the
                // submitted model is echoed back.
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 修改用户激活状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/activeUser")]
        public IActionResult ActiveUser(ActiveUserModel model)
        {
            try
            {
                var msg = _userSettingService.ActiveUser(model);
                // The activation flag travels inside the model; the service decides whether the
                // change is allowed and returns its reason when it is not.
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/changePassword")]
        public IActionResult ChangePassword(ChangePasswordModel model)
        {
            try
            {
                // The password rule applies only when Config.Profile equals one of these two
                // values; under every other profile the new password goes to the service without
                // this check.
                if (Config.Profile == "norvanix" || Config.Profile == "bribelix")
                {
                    // CheckValid yields a message when the password fails the rule. A non-null
                    // result is returned as the failure text, and the service is never called, so
                    // no password changes.
                    var val = PasswordValidator.CheckValid(model.NewPassword);
                    if (val.NotNull())
                    {
                        return Failure(val);
                    }
                }
                // Reached after a passing check, or directly for other profiles; the service can
                // still refuse with its own message.
                var msg = _userSettingService.ChangePassword(model);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 用户修改自身密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/changeSelfPassword")]
        public IActionResult ChangeSelfPassword(ChangeSelfPasswordModel model)
        {
            try
            {
                // The account is always the authenticated caller's name from BaseController. It
                // overwrites any UserName sent in the body, so this action changes only the
                // caller's own password.
                string userName = UserName;
                model.UserName = userName;

                ChangeSelfPasswordValidator validator = new ChangeSelfPasswordValidator();
                // Validation runs after the name is filled in, so any rule that looks at UserName
                // sees the caller's name rather than the client's value.
                ValidationResult result = validator.Validate(model);
                if (!result.IsValid)
                {
                    // Only the first validation error is returned, even when several rules fail.
                    return Failure(result.Errors[0].ErrorMessage);
                }

                // The service is reached only with a model that passed every validator rule; its
                // non-empty message is still treated as a refusal.
                var msg = _userSettingService.ChangeSelfPassword(model);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getRoleList")]
        public IActionResult GetRoleList()
        {
            try
            {
                // Takes no arguments, so the list does not depend on the caller or on any request
                // value.
                var list = _userSettingService.GetRoleList();

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 通过用户获取含有的角色
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getUserRoleByUserName")]
        public IActionResult GetUserRoleByUserName(string userName)
        {
            try
            {
                // Typed as config_userrole entities, so the JSON sent back follows that entity's
                // properties directly.
                List<config_userrole> list = _userSettingService.GetUserRoleByUserName(userName);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 通过角色获取含有的用户
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getUserNameByUserRole")]
        public IActionResult GetUserNameByUserRole(int roleId)
        {
            try
            {
                // roleId comes from the query string; a missing value binds as 0 without a binding
                // error and is passed on unchanged.
                var list = _userSettingService.GetUserNameByUserRole(roleId);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改用户含有的角色
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateUserRole")]
        public IActionResult UpdateUserRole(UpdateUserRoleModel model)
        {
            try
            {
                // Whatever the service returns goes into a success response with no check here, so
                // a refusal by the service reaches the client only through the data.
                var list = _userSettingService.UpdateUserRole(model);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 密码重置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/resetpassword")]
        public IActionResult ResetPassword(UpdateUserRoleModel model)
        {
            try
            {
                // Only UserName is taken from the UpdateUserRoleModel body. Under the two named
                // profiles a random password is generated and stored through ResetPasswordJD, and
                // on success that password is sent back as the data. Other profiles call
                // ResetPassword, whose success data is the fixed text given to Lang.KH2.
                if (Config.Profile == "norvanix" || Config.Profile == "bribelix")
                {
                    // The password is generated before the service call, so the value returned to
                    // the client is exactly the one the service was given.
                    string password = PasswordGenerator.GenerateValidPassword();
                    string msg = _userSettingService.ResetPasswordJD(model.UserName, password);
                    return msg.IsEmpty() ? Success(password) : Failure(msg);
                }
                else
                {
                    // An empty message means the reset succeeded; any other text is returned as
                    // the failure reason, as in the branch above.
                    string msg = _userSettingService.ResetPassword(model.UserName);
                    return msg.IsEmpty() ? Success(Lang.KH2(130761, "密码重置成功，当前密码为：123456")) : Failure(msg);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// Generates a password without storing it for any user. An empty result is treated as
        /// failure with a fixed message rather than sent back as empty data.
        /// </summary>
        [HttpPost]
        [Route("api/userSetting/randompassword")]
        public IActionResult RandomPassword()
        {
            try
            {
                string password = PasswordGenerator.GenerateValidPassword();
                if (password.NotEmpty())
                {
                    return Success(password);
                }

                return Failure("随机生成密码失败，请稍后重试！");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 批量绑定用户角色
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addUserRoleBatch")]
        public IActionResult AddUserRoleBatch(AddUserRoleBatchModel model)
        {
            try
            {
                // Unlike the add and delete actions, the service message is wrapped in Success
                // whatever it contains; only an exception gives a failure here.
                string msg = _userSettingService.AddUserRoleBatch(model);

                return Success(msg);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取作业区组
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getButtonGroupList")]
        public IActionResult GetButtonGroupList()
        {
            try
            {
                // Parameterless overload of GetButtonGroupList, reached through the
                // getButtonGroupList route; it lists groups with no user filter passed.
                var list = _userSettingService.GetButtonGroupList();

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        
        /// <summary>
        /// 获取用户绑定的作业区组
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/geConfigBtnGroupUserList")]
        public IActionResult GeConfigBtnGroupUserList(string userName)
        {
            try
            {
                // userName comes from the query string. Clients call the route string exactly as
                // written, so renaming it changes the URL they must use.
                var list = _userSettingService.GeConfigBtnGroupUserList(userName);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        
        /// <summary>
        /// 通过作业区组获取用户列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getUserListByBtnGroup")]
        public IActionResult GetUserListByBtnGroup(int btnGroupId)
        {
            try
            {
                // btnGroupId is an int from the query string; when it is missing it binds as 0 and
                // reaches the service as 0.
                var list = _userSettingService.GetUserListByBtnGroup(btnGroupId);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改用户含有的作业区组
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateBtnGroupUserByName")]
        public IActionResult UpdateBtnGroupUser(UpdateBtnGroupUserModel model)
        {
            try
            {
                // Served at updateBtnGroupUserByName, while the plain updateBtnGroupUser route
                // belongs to UpdateGroupBindButton below; keep the two routes apart when editing
                // either. The service result is wrapped in Success without inspection.
                var list = _userSettingService.UpdateBtnGroupUser(model);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 批量绑定用户的作业区组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addBtnGroupBatch")]
        public IActionResult AddBtnGroupBatch(AddBtnGroupBatchModel model)
        {
            try
            {
                // As in AddUserRoleBatch, the service message is returned as success data whatever
                // it says.
                string msg = _userSettingService.AddBtnGroupBatch(model);

                return Success(msg);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 作业区组绑定权限功能-获取所有可用按钮
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getButtonList")]
        public IActionResult GetButtonList()
        {
            try
            {
                // Takes no arguments and returns every button the service offers for binding,
                // independent of any group.
                var list = _userSettingService.GetButtonList();

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取作业区组的绑定的权限
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getConfigButtonGroupList")]
        public IActionResult GetConfigButtonGroupList(string groupId)
        {
            try
            {
                // groupId arrives as a string here, while GetUserListByBtnGroup and
                // DeleteButtonGroup take int ids; reading the text as an id is left to the
                // service.
                var list = _userSettingService.GetConfigButtonGroupList(groupId);

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 作业区组绑定权限
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateBtnGroupUser")]
        public IActionResult UpdateGroupBindButton(UpdateGroupBindButton model)
        {
            try
            {
                // The updateBtnGroupUser route maps to this action, not to UpdateBtnGroupUser. The
                // message goes into a success response whatever it contains.
                string msg = _userSettingService.UpdateGroupBindButton(model);

                return Success(msg);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 新增作业区
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addButtonGroup")]
        public IActionResult AddButtonGroup(string groupName)
        {
            try
            {
                // groupName is read from the query string, not the body; on success the name
                // itself is echoed back as data.
                var msg = _userSettingService.AddButtonGroup(groupName);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(groupName);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 删除作业区
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteButtonGroup")]
        public IActionResult DeleteButtonGroup(int groupId)
        {
            try
            {
                // Empty message means the group was deleted, and success carries an empty string
                // as data; a missing groupId binds as 0.
                var msg = _userSettingService.DeleteButtonGroup(groupId);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 菜单树获取
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getMenuTree")]
        public IActionResult GetMenuTree()
        {
            try
            {
                // The tree is built entirely by the service; this action only wraps it, so the
                // nesting the client sees is whatever the service returns.
                var data = _userSettingService.GetMenuTree();

                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取角色绑定的菜单ID
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getMenuByRole")]
        public IActionResult GetMenuByRole(int roleId)
        {
            try
            {
                // Returns the ids of the menus bound to the role; a missing roleId binds as 0 and
                // is passed on.
                var menuIdList = _userSettingService.GetMenuByRole(roleId);

                return Success(menuIdList);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 提交菜单与角色绑定关系
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateRoleMenu")]
        public IActionResult UpdateRoleMenu(UpdateRoleBindMenuModel model)
        {
            try
            {
                // Takes the same UpdateRoleBindMenuModel as SubmitMenuRole but calls
                // UpdateRoleMenu rather than UpdateOldRoleMenu, so the two routes write through
                // different service methods. The result is returned as success data unchecked.
                var data = _userSettingService.UpdateRoleMenu(model);

                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 新增角色
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addRole")]
        public IActionResult AddRole(string roleName)
        {
            try
            {
                // roleName comes from the query string; on success the name is echoed back as
                // data.
                var msg = _userSettingService.AddRole(roleName);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(roleName);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteRole")]
        public IActionResult DeleteRole(int roleId)
        {
            try
            {
                // Same rule as DeleteButtonGroup: empty message means success, with an empty
                // string as data.
                var msg = _userSettingService.DeleteRole(roleId);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 新增菜单
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addMenu")]
        public IActionResult AddMenu(AddMenuModel model)
        {
            try
            {
                // The menu definition comes from the body; on success the submitted model is
                // echoed back.
                var msg = _userSettingService.AddMenu(model);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 删除菜单
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteMenu")]
        public IActionResult DeleteMenu(int menuId)
        {
            try
            {
                // menuId comes from the query string; an empty message means the menu was removed.
                var msg = _userSettingService.DeleteMenu(menuId);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }

        /// <summary>
        /// 人工授权验证
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/checkUser")]
        public IActionResult CheckUser(CheckUserModel model)
        {
            try
            {
                // Checks the user, password and button name sent in the body, not the logged-in
                // caller. An empty result gives success with empty data, and any other text is
                // returned as the failure reason.
                var msg = _userSettingService.CheckUser(model.User, model.Password, model.BtnName);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure();
        }
        /// <summary>
        /// 当前用户按钮权限校验
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/autoCheckBtnAuth")]
        public IActionResult AutoCheckBtnAuth(string BtnName)
        {
            try
            {
                // Unlike CheckUser, the identity is always the logged-in caller's name, and only
                // the button name comes from the request.
                string user = UserName;
                var msg = _userSettingService.AutoCheckUser(user, BtnName);
                // The service's own text is discarded. Any non-empty message becomes one fixed
                // Lang.KH2 failure message, and success carries null data with another fixed
                // message, so the client gets only a yes-or-no answer.
                return !string.IsNullOrEmpty(msg) ? base.Failure(Lang.KH2(20743,"无权限")) : base.Success(null, Lang.KH2(20744, "校验通过"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            // An exception produces a message different from the denial above, so a client can
            // tell a failed check from a refused one.
            return Failure(Lang.KH2(130758,"用户权限校验失败，请联系管理员查看日志"));
        }

        /// <summary>
        /// 获取角色配置菜单列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getOldRoleMenuList")]
        public IActionResult GetOldRoleMenuList()
        {
            try
            {
                // This action and the 'Old' actions below go through their own service methods
                // (GetOldRoleMenuList, AddOldRole, UpdateOldRoleMenu and others), separate from
                // AddRole, DeleteRole and UpdateRoleMenu above.
                var list = _userSettingService.GetOldRoleMenuList();

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 新增角色
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addOldRole")]
        public IActionResult AddOldRole(string oldRoleName)
        {
            try
            {
                // These actions use a bool result with an out message. False sends msg as the
                // failure text; true replaces it with a fixed success message, so the service's
                // msg is not seen on success.
                bool isSuccess = _userSettingService.AddOldRole(oldRoleName, out var msg);
                return !isSuccess ? Failure(msg) : Success(Lang.KH2(130759, "新增成功"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130735, "操作异常"));
        }
        /// <summary>
        /// 删除角色
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteOldRole")]
        public IActionResult DeleteOldRole(int roleId)
        {
            try
            {
                // Same bool-and-out pattern as AddOldRole; roleId comes from the query string, and
                // a missing value binds as 0.
                bool isSuccess = _userSettingService.DeleteOldRole(roleId, out var msg);
                return !isSuccess ? Failure(msg) : Success(Lang.KH2(132678, "删除成功"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130735, "操作异常"));
        }
        /// <summary>
        /// 修改角色
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateOldRole")]
        public IActionResult UpdateOldRole(int roleId, string roleName)
        {
            try
            {
                // roleId and roleName both come from the query string and follow the same
                // bool-and-out pattern.
                bool isSuccess = _userSettingService.UpdateOldRole(roleId, roleName, out var msg);
                return !isSuccess ? Failure(msg) : Success(Lang.KH2(132678, "删除成功"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130735, "操作异常"));
        }
        /// <summary>
        /// 获取菜单列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getAllMenuList")]
        public IActionResult GetAllMenuList(int roleId)
        {
            try
            {
                var list = _userSettingService.GetAllMenuList();

                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130735, "操作异常"));
        }
        
        /// <summary>
        /// 根据角色获取菜单列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getMenuListByRole")]
        public IActionResult GetMenuListByRole(int roleId)
        {
            try
            {
                // The rows are typed as dynamic, so each is serialized with whatever members its
                // runtime object has, and the service alone decides the response shape.
                List<dynamic> list = _userSettingService.GetMenuListByRole(roleId);
                return Success(list);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        /// <summary>
        /// 修改菜单与角色绑定关系
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/submitMenuRole")]
        public IActionResult SubmitMenuRole(UpdateRoleBindMenuModel model)
        {
            try
            {
                // Writes through UpdateOldRoleMenu, and its return value goes into a success
                // response with no check.
                var data = _userSettingService.UpdateOldRoleMenu(model);
                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 新增菜单组
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addMenuGroup")]
        public IActionResult AddMenuGroup(string menuGroupName)
        {
            try
            {
                // menuGroupName comes from the query string; false sends the service's msg back as
                // the failure text.
                bool isSuccess = _userSettingService.AddMenuGroup(menuGroupName, out var msg);
                return !isSuccess ? Failure(msg) : Success(Lang.KH2(130759, "新增成功"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        /// <summary>
        /// 删除菜单组
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteMenuGroup")]
        public IActionResult DeleteMenuGroup(int menuGroupId)
        {
            try
            {
                // Same bool-and-out pattern; a missing menuGroupId binds as 0 and is passed to the
                // service as 0.
                bool isSuccess = _userSettingService.DeleteMenuGroup(menuGroupId, out var msg);
                return !isSuccess ? Failure(msg) : Success(Lang.KH2(20103, "删除成功"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        
        /// <summary>
        /// 获取编辑前端菜单树
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getOldMenuTree")]
        public IActionResult GetOldMenuTree()
        {
            try
            {
                // GetOldMenuTree, GetMenuTree and GetClientMenuTree each call their own service
                // method, so changing one tree does not change the others.
                var data = _userSettingService.GetOldMenuTree();
                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取菜单权限列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getClientMenuByGroupName")]
        public IActionResult GetClientMenuByGroupName(int groupId)
        {
            try
            {
                // groupId is an int read from the query string; the result is returned as data
                // without further shaping.
                var data = _userSettingService.GetClientMenuByGroupName(groupId);
                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取菜单权限树
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getClientMenuTree")]
        public IActionResult GetClientMenuTree()
        {
            try
            {
                // Takes no arguments; the whole client menu tree comes from the service.
                var data = _userSettingService.GetClientMenuTree();
                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        /// <summary>
        /// 修改菜单权限
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="menuList"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateClientMenu")]
        public IActionResult UpdateClientMenu([FromQuery] int groupId, [FromBody] List<string> menuList)
        {
            try
            {
                // groupId comes from the query string and the menu list from the JSON body as an
                // array of strings. An empty array is passed on unchanged, and the service decides
                // what it means for the group.
                var msg = _userSettingService.UpdateClientMenu(groupId, menuList);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130603, "操作异常"));
        }
        
        /// <summary>
        /// The schedule actions are served under api/schedule, not api/userSetting, although they
        /// live in this controller. Their catch blocks log only the message through
        /// Apewer.Logger.Write, tagged with the action name. They then return Failure(e) directly,
        /// handing the exception to BaseController rather than a fixed message.
        /// </summary>
        [HttpGet]
        [Route("api/schedule/loadgroup")]
        public IActionResult LoadScheduleGroup()
        {
            try
            {
                // Loads every schedule group with no filter; the typed list is returned as it is.
                List<ScheduleGroupList> list = _userSettingService.LoadScheduleGroup();
                return Success(list);
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("LoadScheduleGroup", e.Message);
                return Failure(e);
            }
        }


        [HttpPost]
        [Route("api/schedule/addgroup")]
        public IActionResult AddScheduleGroup(string areaCode, string shiftCode, string scheduleTime, string scheduleEndTime)
        {
            try
            {
                // The caller's name from BaseController is passed to the service. Note that the
                // service takes user before scheduleEndTime, unlike this action's parameter order,
                // so keep the two lists matched when adding parameters.
                string user = UserName;
                string msg = _userSettingService.AddScheduleGroup(areaCode, shiftCode, scheduleTime, user, scheduleEndTime);
                // On success the empty message itself is returned as data, unlike the other
                // schedule writes, which return a fixed text.
                return msg.IsEmpty() ? Success(msg) : Failure(msg);
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("AddScheduleGroup", e.Message);
                return Failure(e);
            }
        }

        [HttpPost]
        [Route("api/schedule/adddetail")]
        public IActionResult AddScheduleDetail(ScheDuleDetailSubmitModel model)
        {
            try
            {
                string user = UserName;
                // The whole submitted model goes to the service; an empty message returns a fixed
                // upload-success text, and any other text is the failure reason.
                string msg = _userSettingService.AddScheduleDetail(model);
                return msg.IsEmpty() ? Success(Lang.KH2(130760, "上传成功")) : Failure(msg);
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("AddScheduleDetail", e.Message);
                return Failure(e);
            }
        }

        [HttpPost]
        [Route("api/schedule/updategroup")]
        public IActionResult UpdateScheduleGroup(string groupKey, string areaCode, string shiftCode, string scheduleTime, string scheduleEndTime)
        {
            try
            {
                string user = UserName;
                // Same argument order as AddScheduleGroup with groupKey added first to pick the
                // group; the caller's name again comes before scheduleEndTime.
                string msg = _userSettingService.UpdateScheduleGroup(groupKey, areaCode, shiftCode, scheduleTime, user, scheduleEndTime);
                return msg.IsEmpty() ? Success(Lang.KH2(130763, "数据更新成功")) : Failure(msg);
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("UpdateScheduleGroup", e.Message);
                return Failure(e);
            }
        }

        [HttpPost]
        [Route("api/schedule/updatedetail")]
        public IActionResult UpdateScheduleDetail(ScheDuleDetailUpdateModel model)
        {
            try
            {
                // All update fields travel in the model, and no caller name is passed for detail
                // updates.
                string msg = _userSettingService.UpdateScheduleDetail(model);
                return msg.IsEmpty() ? Success(Lang.KH2(130763, "数据更新成功")) : Failure(msg);
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("UpdateScheduleDetail", e.Message);
                return Failure(e);
            }
        }

        [HttpPost]
        [Route("api/schedule/delgroup")]
        public IActionResult DelScheduleGroup(string groupKey)
        {
            try
            {
                // Deletes by the groupKey read from the query string; an empty message means the
                // delete succeeded.
                string msg = _userSettingService.DelScheduleGroup(groupKey);
                return msg.IsEmpty() ? Success(Lang.KH2(130762, "数据删除成功")) : Failure(msg);
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("DelScheduleGroup", e.Message);
                return Failure(e);
            }
        }

        [HttpPost]
        [Route("api/schedule/deldetail")]
        public IActionResult DelScheduleDetail(string groupKey)
        {
            try
            {
                // Also takes a group key rather than a detail id, so the service is asked to
                // delete details by their group.
                string msg = _userSettingService.DelScheduleDetail(groupKey);
                return msg.IsEmpty() ? Success(Lang.KH2(130762, "数据删除成功")) : Failure(msg);
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("DelScheduleDetail", e.Message);
                return Failure(e);
            }
        }

        [HttpGet]
        [Route("api/schedule/loaddetail")]
        public IActionResult LoadScheduleDetail(string GroupKey)
        {
            try
            {
                // GroupKey is read from the query string; ASP.NET Core matches query keys
                // regardless of case, so a URL using groupKey also binds here.
                List<ScheduleDetailList> list = _userSettingService.LoadScheduleDetail(GroupKey);
                return Success(list);
            }
            catch (Exception e)
            {
                Apewer.Logger.Write("LoadScheduleDetail", e.Message);
                return Failure(e);
            }
        }
    }
}
