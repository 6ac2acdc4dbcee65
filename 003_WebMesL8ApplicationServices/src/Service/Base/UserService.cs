/*
 * Administers users over df_user, which has no numeric key: every user is exposed with an id
 * hashed from its user name, and each lookup by id rescans all users and rehashes them. Only
 * active users are listed or found, and deleting a user switches it inactive through
 * IUserSettingService. Writes go through that service, whose empty-string result means success.
 * CheckAuthority reuses the login service's password check.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;

namespace WebMes_L8.Application.Services.Service.Base
{
    public class UserService : IUserService
    {
        private IUserRoleRepository _userRoleRepository;
        private IMapper _mapper;
        private IRoleMenuRepository _roleMenuRepository;
        private IMenuRepository _menuRepository;
        private readonly ILogger<UserService> _logger;
        private readonly IDfUserRepository _dfUserRepository;
        private readonly IUserSettingService _userSettingService;
        private readonly ILoginService _loginService;
       
        public UserService(IUserRoleRepository userRoleRepository,
            ILogger<UserService> logger,
            IMapper mapper,
            IRoleMenuRepository roleMenuRepository,
            IDfUserRepository dfUserRepository,
            IMenuRepository menuRepository,
            IUserSettingService userSettingService,
            ILoginService loginService)
        {
            _userSettingService = userSettingService;
            _loginService = loginService;
            _userRoleRepository = userRoleRepository;
            _mapper = mapper;
            _roleMenuRepository = roleMenuRepository;
            _menuRepository = menuRepository;
            _logger = logger;
            _dfUserRepository = dfUserRepository;         
        }

        /// <summary>
        /// df_user is keyed by user name and has no number: the id of a user here is a number derived from its name
        /// (FNV-1a, 31 bits), so it stays the same whatever users are added or switched off.
        /// </summary>
        private static int UserId(string username)
        {
            // Uses the standard FNV-1a constants; the multiply wraps modulo 2^32 in C#'s default
            // unchecked context. A null name hashes like the empty string, to 2166136261 &
            // 0x7FFFFFFF = 18652613.
            uint hash = 2166136261;
            foreach (var b in global::System.Text.Encoding.UTF8.GetBytes(username ?? "")) hash = (hash ^ b) * 16777619;
            // Masking the top bit keeps the id non-negative.
            return (int)(hash & 0x7FFFFFFF);
        }

        private List<df_user> GetAllUsers()
        {
            // The ordinal sort keeps the order fixed, so if two names share an id, the one that
            // comes first in this order is always picked.
            return _dfUserRepository.QueryList(null).OrderBy(x => x.username, StringComparer.Ordinal).ToList();
        }

        private df_user GetActiveUser(int id)
        {
            return GetAllUsers().FirstOrDefault(x => x.IsActive && UserId(x.username) == id);
        }

        public bool AddUser(AddUserModel model,out string err)
        {
            err = _userSettingService.AddUser(model);

            return err == "";
        }

        /// <summary>
        /// Filtering happens before paging. A user matches when it is active and UserName is either
        /// empty or appears, case-sensitively, in the user name or in any role name. Page is
        /// 1-based: Page 2 with PageSize 10 skips 10 rows and takes the next 10, while Total counts
        /// all matching rows.
        /// </summary>
        public PageItem<dynamic> GetUserList(UserSearchModel search)
        {
            var roles = _userSettingService.GetRoleList();
            var userRoles = _userRoleRepository.QueryList(null);
            // Role rows are joined to role names by id; a role id missing from the role list is
            // dropped rather than giving a null name.
            var rows = GetAllUsers().Select(user => new
            {
                id = UserId(user.username),
                user,
                roles = userRoles.Where(r => r.username == user.username)
                    .Select(r => roles.Find(x => x.userrole_id == r.userrole_id)?.userrole_name).Where(x => x != null).ToList()
            }).Where(x => x.user.IsActive && (string.IsNullOrEmpty(search.UserName) || x.user.username.Contains(search.UserName) || x.roles.Any(r => r.Contains(search.UserName)))).ToList();

            return new PageItem<dynamic>
            {
                Page = search.Page,
                PageSize = search.PageSize,
                Total = rows.Count,
                DataList = rows.Skip((search.Page - 1) * search.PageSize).Take(search.PageSize)
                    .Select(x => (dynamic)new { x.id, x.user.username, x.user.nickname, x.user.area_desc, x.user.station_desc, x.roles }).ToList()
            };
        }

        /// <summary>
        /// Deleting only deactivates the user (IsActive 0); an id with no active user yields the
        /// message 用户不存在 without calling the service.
        /// </summary>
        public bool DeleteUser(int id, out string err)
        {
            var user = GetActiveUser(id);
            err = user == null ? "用户不存在" : _userSettingService.ActiveUser(new ActiveUserModel { UserName = user.username, IsActive = 0 });

            return err == "";
        }

        public dynamic GetUserInfo(int id)
        {
            // Returns null when no active user has this id; roleIds come from the user-role rows
            // found by user name.
            var user = GetActiveUser(id);
            if (user == null) return null;

            return new
            {
                id, user.username, user.nickname, user.area_code, user.area_desc, user.station_code, user.station_desc,
                user.wks_id, user.shift_code, user.Department_Code, user.IsSpecialUser,
                roleIds = _userRoleRepository.GetUserRole(user.username).Select(x => (int)x.userrole_id).ToList()
            };
        }

        public bool UpdateRole(UpdateRoleModel model, out string err)
        {
            var user = GetActiveUser(model.UserId);
            err = user == null ? "用户不存在" : _userSettingService.UpdateUserRole(new UpdateUserRoleModel { UserName = user.username, RoleId = model.RoleIds?.ToArray() });

            return err == "";
        }

        /// <summary>
        /// Returns "" when the name and password pass PasswordAuth, otherwise the exception
        /// message, so any failure, including a missing user, becomes text.
        /// </summary>
        public  string CheckAuthority(CheckAuthorityModel model)
        {
            try
            {
                _loginService.PasswordAuth(model.UserName, model.Password);
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
