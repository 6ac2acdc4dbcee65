/*
 * Exposes user-management endpoints that each hand their input to IUserService and turn the
 * outcome into a response through the inherited Success and Failure helpers. Add, delete and
 * role-update calls get a bool from the service plus an error text through an out parameter. List
 * and info calls wrap whatever the service returns. Every action catches all exceptions, logs them
 * and falls through to a Failure() with no message, so an error and a rejected request can look
 * different to the client.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Application.Services.IService.Base;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.Validator;

namespace WebMes_L8.Controllers
{
    [ApiController]
    public class UserController : BaseController
    {
        private readonly ILogger<UserController> _logger;
        private readonly IUserService _userService;

        public UserController(ILogger<UserController> logger, IUserService userService)
        {
            this._logger = logger;
            this._userService = userService;
        }
        

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/user/add")]
        public IActionResult AddUser(AddUserModel model)
        {
            try
            {
                AddUserModelValidator validation = new AddUserModelValidator();
                FluentValidation.Results.ValidationResult result = validation.Validate(model);
                if (!result.IsValid)
                {
                    // Only the first validation error is returned, so a model with several
                    // problems reports them one at a time across requests.
                    return Failure(result.Errors[0].ErrorMessage);
                }
                string errorMsg;
                // errorMsg is read only when the service returns false; on true the client gets a
                // null payload with the success text.
                return this._userService.AddUser(model, out errorMsg) ? Success(null, "添加成功") : Failure(errorMsg);
                
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and control continues past the try block
                // to the generic Failure().
                _logger.LogError(ex, ex.Message);
            }
            // Reached only after an exception, since every path inside the try returns.
            return Failure();
        }

        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/user/list")]
        public IActionResult GetUserList(UserSearchModel search)
        {
            try
            {
                // The search model goes to the service unchanged, and any result is wrapped as
                // success, including an empty list or null.
                var result =  this._userService.GetUserList(search);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
            return Failure();
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/user/delete")]
        public IActionResult DeleteUser(int id)
        {
            try
            {
                // Follows the same bool-plus-out-message pattern as AddUser, with no validation of
                // the id first.
                return this._userService.DeleteUser(id, out string errorMsg) ? Success(null, "删除成功") : Failure(errorMsg);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
            return Failure();
        }

        /// <summary>
        /// 获取用户详情信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/user/info")]
        public IActionResult GetUserInfo(int id)
        {
            try
            {
                // An unknown id is not detected here; the service's result is passed to Success as
                // it is, even if it is null.
                var result = this._userService.GetUserInfo(id);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
            return Failure();
        }

        /// <summary>
        /// 更新角色
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/user/updateRole")]
        public IActionResult UpdateRole(UpdateRoleModel model)
        {
            try
            {
                return this._userService.UpdateRole(model, out string errorMsg) ? Success(null, "角色更新成功") : Failure(errorMsg);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
            return Failure();
        }

        /// <summary>
        /// 验证权限
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/user/checkAuthority")]
        public IActionResult CheckAuthority(CheckAuthorityModel model)
        {
            try
            {
                var result = this._userService.CheckAuthority(model);
                // Here the service's string works in reverse: a non-empty value is the denial
                // reason sent as a failure, while null or empty means the check passed and yields
                // Success with an empty payload.
                return !string.IsNullOrEmpty(result) ? Failure(result) : Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
            return Failure();
        }
    }
}
