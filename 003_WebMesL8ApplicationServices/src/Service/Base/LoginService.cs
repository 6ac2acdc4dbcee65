/*
 * Authenticates MES users in one of two ways, then issues a JWT and resolves the menu paths the
 * user may see. One way checks a single sign-on ticket against the group API; the other checks a
 * user name and a salted password hash. Both ways end in a df_user loaded through the user
 * repository, and every failure throws an exception whose message gives the reason. LoginUser is
 * called after one of them succeeds. GetUserMenus walks user roles, then role-menu links, then
 * menu paths.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using One;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;

namespace WebMes_L8.Application.Services.Service.Base
{
    public class LoginService : ILoginService
    {
        private ILogger<LoginService> _logger;
        private IUserRoleRepository _userRoleRepository;
        private IRoleMenuRepository _roleMenuRepository;
        private IMenuRepository _menuRepository;
        private IDfUserRepository _dfUserRepository;
        public LoginService(ILogger<LoginService> logger, IUserRoleRepository userRoleRepository, IRoleMenuRepository roleMenuRepository,
            IMenuRepository menuRepository, IDfUserRepository dfUserRepository)
        {
            _logger = logger;
            _userRoleRepository = userRoleRepository;
            _roleMenuRepository = roleMenuRepository;
            _menuRepository = menuRepository;
            _dfUserRepository = dfUserRepository;
        }

        /// <summary>
        /// Makes two calls in sequence: ParseTicket turns the ticket into a proofKey, and
        /// GetMesProof turns that key into a MES user name, which must exist locally. Any step that
        /// fails throws; when the API gives no message, a fixed message names the step that failed.
        /// </summary>
        public df_user GroupTicketAuth(string groupTicket)
        {
            if (groupTicket.IsEmpty())
            {
                throw new ArgumentNullException(nameof(groupTicket));
            }

            string apiBaseUrl = Config.GroupApiUrl;
            if (apiBaseUrl.IsEmpty())
            {
                throw new Exception("系统中未配置 MesGrou API 地址。");
            }

            ApiClient.Response response;
            // The ticket reaches the client only through this delegate, and both calls below use
            // the same client.
            var api = new ApiClient(apiBaseUrl, () => groupTicket);

            response = api.Post("Account", "ParseTicket", null, null, timeout: 30000);
            // Status must equal "ok" exactly; any other value goes to the error branch below.
            if (response.Status == "ok")
            {
                string proofKey = response.Data["proofKey"];
                if (proofKey.IsEmpty())
                {
                    throw new Exception("单点登录失败：未获取到凭据主键。");
                }
                response = api.Post("Account", "GetMesProof", new { proofKey }, null, timeout: 30000);
                if (response.Status == "ok")
                {
                    string gr_username = response.Data["username"];
                    if (gr_username.IsEmpty())
                    {
                        throw new Exception("单点登录失败：未获取到 MES 用户名。");
                    }
                    var grUser = _dfUserRepository.GetUserByName(gr_username);
                    if (grUser == null)
                    {
                        throw new Exception("单点登录失败：用户名不存在。");
                    }
                    return grUser;
                }
                else
                {
                    if (response.Message.IsEmpty())
                    {
                        throw new Exception("单点登录失败：未获取到 MES 凭据。");
                    }
                    else
                    {
                        throw new Exception("单点登录失败：" + response.Message);
                    }
                }
            }
            else
            {
                if (response.Message.IsEmpty())
                {
                    throw new Exception("单点登录失败：准入令牌无效。");
                }
                else
                {
                    throw new Exception("单点登录失败：" + response.Message);
                }
            }
        }

        /// <summary>
        /// Checks run in order: both arguments present, then the user exists, then the hash of the
        /// given password must equal the stored pwd string exactly. Stored hashes must therefore
        /// use the same uppercase hex form.
        /// </summary>
        public df_user PasswordAuth(string username, string password)
        {
            if (username.IsEmpty())
            {
                throw new ArgumentNullException(nameof(username), Lang.KH2(20663, "未指定用户名。"));
            }
            if (password.IsEmpty())
            {
                throw new ArgumentNullException(nameof(password), Lang.KH2(20966, "未指定密码。"));
            }

            var user = GetUser(username);
            if (user == null)
            {
                throw new Exception("用户名不存在。");
            }

            // 检查密码
            var pass = CalculateHashedPassword(password);
            if (user.pwd != pass)
            {
                throw new Exception("密码错误。");
            }

            return user;
        }

        public df_user GetUser(string username)
        {
            if (username.IsEmpty())
            {
                throw new ArgumentNullException(nameof(username), Lang.KH2(20663, "未指定用户名。"));
            }

            return _dfUserRepository.GetUserByName(username);
        }

        public string LoginUser(df_user user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // The token carries only the user name; nothing else from df_user goes into it.
            return JwtHelper.SetJwtEncode(new JwtModel { Name = user.username });
        }

        /// <summary>
        /// Throws when the user has no role rows; otherwise the role ids select menu ids, and those
        /// select the menu paths returned.
        /// </summary>
        public string[] GetUserMenus(string username)
        {
            var userRole = _userRoleRepository.GetUserRole(username);
            if (userRole == null || !userRole.Any())
            {
                throw new Exception(Lang.KH2(21496, "当前账号未分配角色，请先分配角色信息。"));
            }

            // userrole_id is cast to int to fit the list type that GetRoleMenu takes.
            var roleIds = userRole.Select(x => (int)x.userrole_id).ToList();

            var menuIds = _roleMenuRepository.GetRoleMenu(roleIds);

            var showPaths = _menuRepository.GetPathList(menuIds);

            return showPaths.ToArray();
        }

        /// <summary>
        /// 算出安全的密码
        /// </summary>
        /// <param name="clearpwd"></param>
        /// <returns></returns>
        private string CalculateHashedPassword(string clearpwd)
        {
            string encodedStr = string.Empty;

            // The fixed salt is appended to the clear text, which is encoded as UTF-16LE
            // (Encoding.Unicode) before SHA-256. Each of the 32 hash bytes becomes two uppercase
            // hex digits, giving a 64-character string.
            using (SHA256 sha256Hash = SHA256.Create())
            {
                //salt
                byte[] bytes = sha256Hash.ComputeHash(Encoding.Unicode.GetBytes(clearpwd + "PASSWORD_SALT_PLACEHOLDER"));
                for (int i = 0; i < bytes.Length; i++)
                {
                    string hex = bytes[i].ToString("X2"); //二位的16进制
                    encodedStr += hex;
                }

                return encodedStr;
            }
        }
    }
}
