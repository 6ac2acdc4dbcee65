/*
 * Handles sign-in over HTTP and returns one shared user payload. The POST login tries a group SSO
 * ticket first and falls back to a validated username and password. Either path yields a user,
 * which the private Login turns into a token before UserInfo builds the response. The auth-info
 * endpoints rebuild the same payload without a token. The Dormevex endpoint exchanges a code for a
 * token, reads the external profile and matches an MES user by employee id, then by name.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 登录认证
    /// </summary>
    [ApiController]
    public class LoginController : BaseController
    {
        ILogger<LoginController> _logger;
        ILoginService _loginService;
        private readonly IWeldingService _weldingService;

        public LoginController(ILogger<LoginController> logger, ILoginService loginService, IWeldingService weldingService)
        {
            _logger = logger;
            _loginService = loginService;
            _weldingService = weldingService;
        }

        /// <summary>
        /// 用户信息
        /// </summary>
        /// <param name="user"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        IActionResult UserInfo(df_user user, string token = null)
        {
            // A null user throws here; AuthInfo has no catch around this call, so the exception
            // leaves the action unhandled by this controller.
            if (user == null) throw new ArgumentNullException(nameof(user));

            string[] roles = _loginService.GetUserMenus(user.username);

            // Station, area, shift, line and button-role defaults come from the welding service,
            // keyed by username just like the menus above.
            var autoComplete = _weldingService.GetAutoCompleteModel(user.username);
            // A null config result leaves the layout field null through the null-conditional
            // access below.
            var layout = Config.SysVarsJson();

            // When called from AuthInfo the token is null, so the same payload shape goes out
            // without a token.
            return Success(new
            {
                profile = Config.Profile,
                token = token,
                username = user.username,
                userid = user.username,
                nickname = user.nickname,
                roles = roles,
                stationId = autoComplete.StationId,
                areaId = autoComplete.AreaId,
                shiftTypeId = autoComplete.ShiftTypeId,
                lineId = autoComplete.LineId,
                stationDes = autoComplete.StationDes,
                stationCode = autoComplete.StationCode,
                isSpecialUser = autoComplete.IsSpecialUser,       // 是否特殊用户
                btnRole = autoComplete.BtnRole,


                layout = layout?.Text

            });
        }

        /// <summary>
        /// 密码认证
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        IActionResult Login(df_user user)
        {
            // A null or empty token means the credentials were rejected; otherwise the same user
            // object is passed on together with its new token.
            var token = _loginService.LoginUser(user);
            if (token.IsEmpty()) return Failure(Lang.KH2(130550L, "登录失败，用户名或密码错误。"));
            return UserInfo(user, token);
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("api/login"), HttpPost]
        public IActionResult Login(LoginModel model)
        {
            // Every auth path runs inside this try, so any exception is logged and returned as a
            // Failure carrying its message instead of propagating.
            try
            {
                // 如果有 SSO ticket 使用 SSO。
                if (model.GroupSsoTicket.NotEmpty())
                {
                    // A ticket that resolves to no user does not fail the request; control falls
                    // through to the password check below.
                    var groupUser = _loginService.GroupTicketAuth(model.GroupSsoTicket);
                    if (groupUser != null) return Login(groupUser);
                }
                // Validation runs only when SSO did not already return, so a working ticket skips
                // the username and password rules.
                var validator = new LoginPostValidator();
                ValidationResult result = validator.Validate(model);
                if (result.IsValid)
                {
                    // 密码认证
                    var passwordUser = _loginService.PasswordAuth(model.UserName, model.PassWord);
                    // Whatever PasswordAuth returns goes straight to Login, where success depends
                    // only on whether LoginUser produces a token.
                    return Login(passwordUser);
                }
                else
                {
                    // Only the first validation error is reported, even when several rules fail.
                    var msg = result.Errors[0].ErrorMessage;
                    return Failure(msg);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex.Message);
            }
            finally
            {
                // This runs after every outcome, including SSO success and exceptions. Its own try
                // ensures a session error is only logged and never replaces the response already
                // chosen.
                try
                {
                    // 移除 SESSION 里的关键字。
                    HttpContext.Session.Remove("image");
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message);
                }
            }
        }

        /// <summary>
        /// 登录认证信息。
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        [Route("api/login/auth-info"), HttpGet]
        public IActionResult AuthInfo(string username)
        {
            // An empty query value falls back to the base controller's UserName; if that is also
            // empty, the call throws.
            if (username.IsEmpty()) username = UserName;
            if (username.IsEmpty()) throw new ArgumentNullException(nameof(username));
            var user = _loginService.GetUser(username);
            return UserInfo(user);
        }

        /// <summary>
        /// 登录认证信息。
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("api/login/auth-info"), HttpPost]
        public IActionResult AuthInfo(LoginModel model)
        {
            // A null model passes a null name, which then takes the UserName fallback in the GET
            // overload.
            return AuthInfo(model?.UserName);
        }

        /// <summary>
        /// 集团单点登录。
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [Route("api/login/dormevex-login"), HttpGet]
        public IActionResult DormevexLogin(string code)
        {

            if (code.IsEmpty()) return Failure("参数 code 无效。");
            // Unlike the other services, this one is created directly rather than injected.
            var sso = new Application.Services.Service.DormevexSsoService();
            var token = sso.Token(code);
            if (token.IsEmpty()) return Failure("使用 code 获取 token 失败，token 为空。");
            var response = sso.UserInfo(token);

            // The employee id is tried first, so a match on it wins even when "sub" names a
            // different MES user.
            var employee_id = response["employee_id"];      // 员工编号。
            var username = response["sub"];                 // 用户名。

            if (employee_id.NotEmpty())
            {
                var employeeUser = _loginService.GetUser(employee_id);
                if (employeeUser != null) return Login(employeeUser);
            }
            if (username.NotEmpty())
            {
                var namedUser = _loginService.GetUser(username);
                if (namedUser != null) return Login(namedUser);
            }

            // The whole response text is embedded so the caller can see which identifiers failed
            // to match.
            return Failure($"未找到对应的用户名，请检查 MES 中是否存在当前用户名。（Response：{response}）");
        }
    }
}
