/*
 * Exposes HTTP endpoints for user accounts, roles, button-group permissions, two sets of menu
 * bindings, permission checks and shift schedules. Each action reads its input from the query
 * string or the JSON body and forwards it to the injected IUserSettingService. It then wraps the
 * outcome with the base controller's Success or Failure helpers. Most write actions treat the
 * service's returned string as an error, where null or empty means success, and the legacy-menu
 * actions use a bool result with an out error instead. No action depends on another having been
 * called first, and the only state is the two readonly dependencies set in the constructor.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Common.Response;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Domain.EnumType;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.User
{
    // 用户设置
    [ApiController]
    public class UserSettingController : BaseController
    {
        private readonly ILogger<UserSettingController> _logger;
        /// <summary>
        /// Every action delegates to this service, so validation and persistence rules live there
        /// rather than in this controller.
        /// </summary>
        private readonly IUserSettingService _userSettingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettingController" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="userSettingService">The user setting service.</param>
        public UserSettingController(ILogger<UserSettingController> logger,
            IUserSettingService userSettingService)
        {
            // ASP.NET Core dependency injection resolves both arguments when it builds the
            // controller for a request, so an unregistered service fails at construction rather
            // than inside an action.
            _logger = logger;
            _userSettingService = userSettingService;
        }

        /// <summary>
        ///  获取所有的行局
        /// </summary>
        /// <param name="type"> 等于 Role 查询所有的行局 ，等于User查询 当前用户的行局</param>
        /// <param name="userName"> 查询当前用户的 角色列表</param>
        /// <returns></returns>
        [HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("api/userSetting/getUserRoleList")]
        public IActionResult GetUserRoleList(string type, string userName)
        {
            // 获取用户的角色列表
            var data = _userSettingService.GetUserRoleList(type, userName);
            // The type value is passed through unchecked, so how values other than the documented
            // two are handled is up to the service, and its result is returned as is, empty or
            // not.
            return Success(data);
        }

        /// <summary>
        /// 获取当前用户的按钮组（需要授权验证的）
        /// </summary>
        /// <param name="type"> 等于 Role 查询所有的行局 ，等于User查询 当前用户的行局</param>
        /// <param name="userName"> 查询当前用户的 角色列表</param>
        /// <returns></returns>
        [HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("api/userSetting/getButtonGroupListByName")]
        public IActionResult GetButtonGroupList(string type, string userName)
        {
            // 获取用户的角色列表
            var data = _userSettingService.GetButtonGroupList(type, userName);
            // This action has the same C# name as the parameterless GetButtonGroupList further
            // down, and only their different route templates tell them apart; the fully qualified
            // Route attribute is the same attribute used elsewhere.
            return Success(data);
        }

        /// <summary>
        /// 获取用户信息列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/getUserShowList")]
        public IActionResult GetUserShowList([FromBody] SearchUserModel model)
        {
            // Under [ApiController], a body that cannot be bound produces an automatic 400
            // response before this line runs.
            var data = _userSettingService.GetUserShowList(model);
            return Success(data);
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addUser")]
        public IActionResult AddUser(AddUserModel model)
        {
            // [ApiController] binds this complex parameter from the JSON body without an explicit
            // [FromBody], and the service answers with error text, where null or empty means the
            // user was added.
            var error = _userSettingService.AddUser(model);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            // On success the submitted model is echoed back, not a record reloaded from storage.
            return Success(model);
        }

        /// <summary>
        /// 批量添加用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addUserBatch")]
        public IActionResult AddUserBatch(AddUserBatchModel model)
        {
            // One error string covers the whole batch, so this action cannot report which entries
            // failed.
            var error = _userSettingService.AddUserBatch(model);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            // A success with an empty string as its payload.
            return Success("");
        }

        /// <summary>
        /// 更新用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateUser")]
        public IActionResult UpdateUser(UpdateUserModel model)
        {
            // The update follows the same error-string convention as AddUser, and on success the
            // request model is echoed back.
            var error = _userSettingService.UpdateUser(model);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success(model);
        }

        /// <summary>
        /// 启用（未启用）用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/activeUser")]
        public IActionResult ActiveUser(ActiveUserModel model)
        {
            // Enabling or disabling a user uses the same convention: a non-empty string from the
            // service becomes a Failure.
            var error = _userSettingService.ActiveUser(model);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success(model);
        }

        /// <summary>
        /// 更改密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/changePassword")]
        public IActionResult ChangePassword(ChangePasswordModel model)
        {
           // 指定配置下密码需校验大小写和特殊符号
           if (Config.Profile == "norvanix" || Config.Profile == "bribelix")
           {
               // CheckValid returns a message instead of throwing, and any message ends the
               // request here, so the service never receives a password this check rejected. Under
               // other profiles, only the service's own rules apply.
               string error = Application.Utils.PasswordValidator.CheckValid(model.NewPassword);
               if (error.NotNull())
               {
                   return Failure(error);
               }
           }
           
            // The name error2 is required, because C# rejects a local called error in this outer
            // block when the nested block above already declares one.
            var error2 = _userSettingService.ChangePassword(model);
            if (!string.IsNullOrEmpty(error2))
            {
                return Failure(error2);
            }

            return Success(model);
        }

        /// <summary>
        /// 更改自己密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/changeSelfPassword")]
        public IActionResult ChangeSelfPassword(ChangeSelfPasswordModel model)
        {
            // The body's UserName is replaced by the base controller's UserName before validation,
            // so both the validator and the service act on the caller's own account whatever the
            // client sent.
            var user = UserName;
            model.UserName = user;

            // A new validator is built on each request, and it sees the model only after the user
            // name has been overwritten.
            var validator = new Domain.Validator.ChangeSelfPasswordValidator();
            var validateResult = validator.Validate(model);
            if (!validateResult.IsValid)
            {
                // Only the first rule failure is returned, so a request that breaks several rules
                // reveals them one at a time.
                return Failure(validateResult.Errors[0].ErrorMessage);
            }

            // The service runs only after validation passed, and its error string follows the
            // usual null-or-empty-means-success rule.
            var error = _userSettingService.ChangeSelfPassword(model);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }


            return Success(model);
        }

        /// <summary>
        /// 获取行局列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getRoleList")]
        public IActionResult GetRoleList()
        {
            // 获取行局列表
            var data = _userSettingService.GetRoleList();
            // The role list is returned unfiltered, with no parameters and no failure branch.
            return Success(data);
        }

        /// <summary>
        /// 获取用户角色
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getUserRoleByUserName")]
        public IActionResult GetUserRoleByUserName(string userName)
        {
            // 获取用户角色
            var data = _userSettingService.GetUserRoleByUserName(userName);
            // The service result is passed straight through, so an unknown userName yields
            // whatever the service returns for it.
            return Success(data);
        }

        /// <summary>
        /// 获取角色员工
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getUserNameByUserRole")]
        public IActionResult GetUserNameByUserRole(int roleId)
        {
            // 获取角色员工
            var data = _userSettingService.GetUserNameByUserRole(roleId);
            // If the query has no roleId, the non-nullable int binds as 0 and is passed on as 0.
            return Success(data);
        }

        /// <summary>
        /// 更新行局，以方便按照模块或者按照角色的方式进行分享权限
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateUserRole")]
        public IActionResult UpdateUserRole(UpdateUserRoleModel model)
        {
            // Unlike the add and update actions above, the service's string is returned as the
            // Success payload without being checked.
            string data = _userSettingService.UpdateUserRole(model);
            return Success(data);
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/resetpassword")]
        public IActionResult ResetPassword(UpdateUserRoleModel model)
        {
           // 指定配置下重置为复杂密码
           if (Config.Profile == "norvanix" || Config.Profile == "bribelix")
           {
              // Under these two profiles a generated password is stored through ResetPasswordJD
              // and, on success, returned in the response, which is the only way this endpoint
              // reveals it.
              string randomPassword = Application.Utils.PasswordGenerator.GenerateValidPassword();
              // Only UserName is read from the UpdateUserRoleModel, so any other fields in the
              // body play no part in the reset.
              string error = _userSettingService.ResetPasswordJD(model.UserName, randomPassword);
              if (error.IsEmpty())
              {
                  return Success(randomPassword);
              }
              // When ResetPasswordJD reports an error, the generated password is dropped and never
              // returned.
              return Failure(error);
           }
           
            // Other profiles call ResetPassword with only the user name, and no password value is
            // passed from the controller.
            var error2 = _userSettingService.ResetPassword(model.UserName);
            if (error2.IsEmpty())
            {
                // The success payload is a fixed Lang.KH2 message rather than a generated value.
                return Success(Lang.KH2(130761,"密码重置成功，当前密码为：123456"));
            }
            return Failure(error2);
        }

        /// <summary>
        /// 生产复杂密码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/randompassword")]
        public IActionResult RandomPassword()
        {
            // The password is only generated and returned; nothing is stored and no user is
            // changed.
            string randomPassword = Application.Utils.PasswordGenerator.GenerateValidPassword();
            if (randomPassword.NotEmpty()) {
                return  Success(randomPassword);
            }else{
                // This failure text is a literal string and is not passed through Lang.KH2 like
                // the other messages.
                return  Failure("随机生成密码失败，请稍后重试！");
            }
        }

        /// <summary>
        /// 用户角色批量添加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addUserRoleBatch")]
        public IActionResult AddUserRoleBatch(AddUserRoleBatchModel model)
        {
            // As with UpdateUserRole, the service string becomes the Success payload unchecked.
            string data = _userSettingService.AddUserRoleBatch(model);
            return Success(data);
        }

        #region 按钮组授权 

        /// <summary>
        /// 获取按钮组列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getButtonGroupList")]
        public IActionResult GetButtonGroupList()
        {
            // This parameterless overload is served at getButtonGroupList, a different route from
            // getButtonGroupListByName above.
            var data = _userSettingService.GetButtonGroupList();
            return Success(data);
        }

        /// <summary>
        /// 获取按钮组用户关联表
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/geConfigBtnGroupUserList")]
        public IActionResult GeConfigBtnGroupUserList(string userName)
        {
            // The method and route names are used as they stand, and userName comes from the query
            // string.
            var data = _userSettingService.GeConfigBtnGroupUserList(userName);
            return Success(data);
        }

        /// <summary>
        /// 获取按钮-用户关联表
        /// </summary>
        /// <param name="btnGroupId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getUserListByBtnGroup")]
        public IActionResult GetUserListByBtnGroup(int btnGroupId)
        {
            // A missing btnGroupId binds as 0.
            var data = _userSettingService.GetUserListByBtnGroup(btnGroupId);
            return Success(data);
        }

        /// <summary>
        /// 将当前登录用户隶属的按钮组批量分享给动态集合的用户
        /// </summary>
        /// <param name="model">包含用户列表和按钮组ID的模型</param>
        /// <returns>更新结果</returns>
        [HttpPost]
        [Route("api/userSetting/updateBtnGroupUserByName")]
        public IActionResult UpdateBtnGroupUser(UpdateBtnGroupUserModel model)
        {
            // This method is served at updateBtnGroupUserByName, while the route
            // updateBtnGroupUser belongs to UpdateGroupBindButton below; requests are matched by
            // route, not by method name.
            string data = _userSettingService.UpdateBtnGroupUser(model);
            return Success(data);
        }

        /// <summary>
        /// 按钮组批量授权
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addBtnGroupBatch")]
        public IActionResult AddBtnGroupBatch(AddBtnGroupBatchModel model)
        {
            // The service string is returned unchecked as the Success payload.
            string data = _userSettingService.AddBtnGroupBatch(model);
            return Success(data);
        }
        #endregion

        #region 客户端按钮管理

        /// <summary>
        /// 获取按钮列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getButtonList")]
        public IActionResult GetButtonList()
        {
            // The full button list is returned, with no paging or filter.
            var data = _userSettingService.GetButtonList();
            return Success(data);
        }

        /// <summary>
        /// 获取按钮组-关联按钮
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        /// <returns>
        /// 返回包含按钮和组名的列表
        /// </returns>
        [HttpGet]
        [Route("api/userSetting/getConfigButtonGroupList")]
        public IActionResult GetConfigButtonGroupList(string groupId)
        {
            // Here groupId is a string, unlike the int group ids elsewhere in this controller, and
            // it reaches the service without conversion.
            var data = _userSettingService.GetConfigButtonGroupList(groupId);
            return Success(data);
        }

        /// <summary>
        /// 更新按钮组-关联按钮 
        /// </summary>
        /// <param name="model">按钮组和按钮的绑定信息</param>
        /// <returns>
        /// 更新成功或失败
        /// </returns>
        [HttpPost]
        [Route("api/userSetting/updateBtnGroupUser")]
        public IActionResult UpdateGroupBindButton(UpdateGroupBindButton model)
        {
            // This action binds buttons to a group even though its route reads updateBtnGroupUser,
            // so callers must use this exact path.
            var data = _userSettingService.UpdateGroupBindButton(model);
            return Success(data);
        }

        #endregion

        #region 按钮组管理

        /// <summary>
        /// 添加按钮组
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addButtonGroup")]
        public IActionResult AddButtonGroup(string groupName)
        {
            // As a simple type on a POST, groupName is bound from the query string, not the body.
            var error = _userSettingService.AddButtonGroup(groupName);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            // On success, the group name from the request is echoed back.
            return Success(groupName);
        }

        /// <summary>
        /// 删除按钮组
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteButtonGroup")]
        public IActionResult DeleteButtonGroup(int groupId)
        {
            // Any precondition for deleting a group is enforced by the service, which reports it
            // through the error string.
            var error = _userSettingService.DeleteButtonGroup(groupId);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success("");
        }

        #endregion

        #region 角色-菜单配置

        /// <summary>
        /// 获取菜单树
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getMenuTree")]
        public IActionResult GetMenuTree()
        {
            // The menu tree is returned as built by the service.
            var data = _userSettingService.GetMenuTree();
            return Success(data);
        }

        /// <summary>
        /// 获取当前角色已绑定的菜单
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getMenuByRole")]
        public IActionResult GetMenuByRole(int roleId)
        {
            // A missing roleId binds as 0.
            var data = _userSettingService.GetMenuByRole(roleId);
            return Success(data);
        }

        /// <summary>
        /// 更新角色和菜单的绑定关系
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateRoleMenu")]
        public IActionResult UpdateRoleMenu(UpdateRoleBindMenuModel model)
        {
            // This takes the same UpdateRoleBindMenuModel as submitMenuRole below but calls
            // UpdateRoleMenu, and the result is returned unchecked.
            var data = _userSettingService.UpdateRoleMenu(model);
            return Success(data);
        }

        /// <summary>
        /// 角色管理-添加
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addRole")]
        public IActionResult AddRole(string roleName)
        {
            // roleName comes from the query string, and a non-empty service string rejects the
            // add.
            var error = _userSettingService.AddRole(roleName);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success(roleName);
        }

        /// <summary>
        /// 角色管理-删除
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteRole")]
        public IActionResult DeleteRole(int roleId)
        {
            // Deleting a role uses the same error-string convention.
            var error = _userSettingService.DeleteRole(roleId);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success("");
        }


        /// <summary>
        /// 菜单：添加菜单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addMenu")]
        public IActionResult AddMenu(AddMenuModel model)
        {
            // The menu model is bound from the body, and the model is echoed back on success.
            var error = _userSettingService.AddMenu(model);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success(model);
        }

        /// <summary>
        /// 菜单：删除菜单
        /// </summary>
        /// <param name="menuId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteMenu")]
        public IActionResult DeleteMenu(int menuId)
        {
            // menuId comes from the query string, and a missing value binds as 0.
            var error = _userSettingService.DeleteMenu(menuId);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success("");
        }

        #endregion

        #region 权限校验


        /// <summary>
        /// 权限校验
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/checkUser")]
        public IActionResult CheckUser(CheckUserModel model)
        {
            // The user name, password and button name all come from the posted model; a non-empty
            // string from the service is passed to Failure as its message, and an empty one gives
            // Success with an empty payload.
            var jsonResult = _userSettingService.CheckUser(model.User, model.Password, model.BtnName);
            if(!string.IsNullOrEmpty(jsonResult)){
                return Failure(jsonResult);
            }else{
                return Success("");
            }
      
        }

        /// <summary>
        /// 自动校验按钮权限
        /// </summary>
        /// <param name="BtnName"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/autoCheckBtnAuth")]
        public IActionResult AutoCheckBtnAuth(string BtnName)
        {
            // Unlike CheckUser, no password is sent: the caller's own name from the base
            // controller is checked against the button.
            var user = UserName;
            var result = _userSettingService.AutoCheckUser(user,BtnName);
            if (!string.IsNullOrEmpty(result))
            {
                // The service's own text is discarded and replaced by a fixed Lang.KH2 message, so
                // the client never sees why the check failed.
                return Failure(Lang.KH2(20743, "无权限"));  
            }
            // This uses the Success overload that takes null data plus a message.
            return Success(null, Lang.KH2(20744, "校验通过"));
        }

        #endregion

        #region 老界面权限配置菜单

        /// <summary>
        /// 获取权限菜单栏:df_menurole
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getOldRoleMenuList")]
        public IActionResult GetOldRoleMenuList()
        {
            // The legacy role-menu list is returned unfiltered.
            var data = _userSettingService.GetOldRoleMenuList();
            return Success(data);
        }

        /// <summary>
        /// 新增权限名称
        /// </summary>
        /// <param name="oldRoleName"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addOldRole")]
        public IActionResult AddOldRole(string oldRoleName)
        {
            // The legacy actions use a bool result with an out error: false means failure and
            // error holds the message.
            var data = _userSettingService.AddOldRole(oldRoleName , out var error);
            if (!data)
            {
                return Failure(error);
            }

            // On success a fixed Lang.KH2 message is returned instead of the new record.
            return Success(Lang.KH2(130759,"新增成功"));
        }

        /// <summary>
        /// 删除权限名称
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteOldRole")]
        public IActionResult DeleteOldRole(int roleId)
        {
            // This follows the same bool-plus-out-error pattern, with roleId taken from the query
            // string.
            var data = _userSettingService.DeleteOldRole(roleId , out var error);
            if (!data)
            {
                return Failure(error);
            }

            return Success(Lang.KH2(132678,"删除成功"));
        }

        /// <summary>
        /// 更新权限名称
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="roleName"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/updateOldRole")]
        public IActionResult UpdateOldRole(int roleId, string roleName)
        {
            // Both roleId and roleName are bound from the query string.
            var data = _userSettingService.UpdateOldRole(roleId,roleName, out var error);
            if (!data)
            {
                return Failure(error);
            }

            return Success(Lang.KH2(132678,"删除成功"));
        }

        /// <summary>
        /// 展示权限菜单栏
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getAllMenuList")]
        public IActionResult GetAllMenuList(int roleId)
        {
            var data = _userSettingService.GetAllMenuList();
            return Success(data);
        }

        /// <summary>
        /// 根据权限名称展示菜单栏:num
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getMenuListByRole")]
        public IActionResult GetMenuListByRole(int roleId)
        {
            // The service is called with the roleId from the query, and a missing value binds as
            // 0.
            var data = _userSettingService.GetMenuListByRole(roleId);
            return Success(data);
        }

        /// <summary>
        /// 授权菜单栏
        /// </summary>
        /// <param name="model">包含角色ID和菜单ID列表的模型</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/submitMenuRole")]
        public IActionResult SubmitMenuRole(UpdateRoleBindMenuModel model)
        {
            // This takes the same model as updateRoleMenu but is routed to UpdateOldRoleMenu, and
            // the result is returned unchecked.
            var data = _userSettingService.UpdateOldRoleMenu(model);
            return Success(data);
        }

        /// <summary>
        /// 新增菜单名称
        /// </summary>
        /// <param name="menuGroupName"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/addMenuGroup")]
        public IActionResult AddMenuGroup(string menuGroupName)
        {
            // menuGroupName comes from the query string, and a false result returns the service's
            // out error.
            var data = _userSettingService.AddMenuGroup(menuGroupName , out var error);
            if (!data)
            {
                return Failure(error);
            }

            return Success(Lang.KH2(130759,"新增成功"));
        }

        /// <summary>
        /// 删除菜单名称,如果该菜单包含有menu_form菜单，则会提示删除失败
        /// </summary>
        /// <param name="menuGroupId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/userSetting/deleteMenuGroup")]
        public IActionResult DeleteMenuGroup(int menuGroupId)
        {
            // When the service refuses the delete, its out error is returned as the failure
            // message.
            var data = _userSettingService.DeleteMenuGroup(menuGroupId , out var error);
            if (!data)
            {
                return Failure(error);
            }

            return Success(Lang.KH2(20103,"删除成功"));
        }

        #endregion

        #region 客户端菜单配置

        /// <summary>
        /// 获取菜单树
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getOldMenuTree")]
        public IActionResult GetOldMenuTree()
        {
            // The old menu tree is returned as built by the service.
            var data = _userSettingService.GetOldMenuTree();
            return Success(data);
        }

        /// <summary>
        /// 获取菜单组绑定的菜单 
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getClientMenuByGroupName")]
        public IActionResult GetClientMenuByGroupName(int groupId)
        {
            // Despite the method name, the lookup key is the int groupId, and a missing value
            // binds as 0.
            var data = _userSettingService.GetClientMenuByGroupName(groupId);
            return Success(data);
        }

        /// <summary>
        /// 获取菜单树
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/userSetting/getClientMenuTree")]
        public IActionResult GetClientMenuTree()
        {
            // This route has a different path from getOldMenuTree above, and the data comes from
            // GetClientMenuTree.
            var data = _userSettingService.GetClientMenuTree();
            return Success(data);
        }

        /// <summary>
        /// 更新菜单组和菜单栏的绑定关系
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        /// <param name="menuList">The menu list.</param>
        /// <returns>
        /// 更新成功或失败
        /// </returns>
        [HttpPost]
        [Route("api/userSetting/updateClientMenu")]
        public IActionResult UpdateClientMenu([FromQuery] int groupId,[FromBody] List<string> menuList)
        {
            // The sources are mixed on purpose: for example, a POST to updateClientMenu?groupId=3
            // with the body ["A","B"] gives groupId 3 and a list of two entries, and an empty JSON
            // array reaches the service as an empty list.
            var error = _userSettingService.UpdateClientMenu(groupId, menuList);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }
            return Success("");
        }

        #endregion

        #region 排班设置

        /// <summary>
        /// 加载排班基本信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/schedule/loadgroup")]
        public IActionResult LoadScheduleGroup()
        {
            // Schedule groups are loaded with no filter.
            var data = _userSettingService.LoadScheduleGroup();
            return Success(data);
        }

        /// <summary>
        /// 添加排班
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="shiftCode"></param>
        /// <param name="scheduleTime"></param>
        /// <param name="scheduleEndTime"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/schedule/addgroup")]
        public IActionResult AddScheduleGroup(string areaCode, string shiftCode, string scheduleTime,
            string scheduleEndTime)
        {
            var user = UserName;
            // The times stay strings, so any parsing is up to the service. Note that the argument
            // order differs from the action's parameters: the caller's name goes fourth, before
            // scheduleEndTime.
            var error = _userSettingService.AddScheduleGroup(areaCode, shiftCode, scheduleTime, user,scheduleEndTime);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }
            return Success(error);
        }

        /// <summary>
        /// 上传排班详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/schedule/adddetail")]
        public IActionResult AddScheduleDetail(ScheDuleDetailSubmitModel  model)
        {
            var user = UserName;
       
            // Only the posted model is passed on, without the caller's name that group add and
            // update supply.
            var error = _userSettingService.AddScheduleDetail(model);
  
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }

            return Success( Lang.KH2(130760,"上传成功"));
        }

        /// <summary>
        /// 更新排班基本信息
        /// </summary>
        /// <param name="groupKey"></param>
        /// <param name="areaCode"></param>
        /// <param name="shiftCode"></param>
        /// <param name="scheduleTime"></param>
        /// <param name="scheduleEndTime"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/schedule/updategroup")]
        public IActionResult UpdateScheduleGroup(string groupKey, string areaCode, string shiftCode,
            string scheduleTime, string scheduleEndTime)
        {
            var user = UserName;
            // The same argument order as AddScheduleGroup, with groupKey placed first to select
            // the record to change.
            var error = _userSettingService.UpdateScheduleGroup(groupKey, areaCode, shiftCode, scheduleTime, user,scheduleEndTime);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }
            return Success( Lang.KH2(130763,"数据更新成功"));
        }

        /// <summary>
        /// 更新上传信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/schedule/updatedetail")]
        public IActionResult UpdateScheduleDetail(ScheDuleDetailUpdateModel  model)
        {
            // Detail updates take only the body model and use the usual error-string convention.
            var error = _userSettingService.UpdateScheduleDetail(model);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }
            return Success( Lang.KH2(130763,"数据更新成功"));
        }

        /// <summary>
        /// This deletes a schedule group by the groupKey from the query string and returns a fixed
        /// Lang.KH2 message on success.
        /// </summary>
        [HttpPost]
        [Route("api/schedule/delgroup")]
        public IActionResult DelScheduleGroup(string groupKey)
        {
            var error = _userSettingService.DelScheduleGroup(groupKey);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }
            return Success( Lang.KH2(130762,"数据删除成功"));
        }

        /// <summary>
        /// Details are deleted by the group key, not by individual rows, using the same
        /// error-string convention.
        /// </summary>
        [HttpPost]
        [Route("api/schedule/deldetail")]
        public IActionResult DelScheduleDetail(string groupKey)
        {
            var error = _userSettingService.DelScheduleDetail(groupKey);
            if (!string.IsNullOrEmpty(error))
            {
                return Failure(error);
            }
            return Success(Lang.KH2(130762,"数据删除成功"));
        }

        /// <summary>
        /// This loads the details of one group. The parameter is spelled GroupKey, but query
        /// binding ignores case, so groupKey also binds.
        /// </summary>
        [HttpGet]
        [Route("api/schedule/loaddetail")]
        public IActionResult LoadScheduleDetail(string GroupKey)
        {
            var data = _userSettingService.LoadScheduleDetail(GroupKey);
            return Success(data);
        }

        #endregion
    }
}
