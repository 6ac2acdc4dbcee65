using AutoMapper;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.Base;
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
       
        public UserService(IUserRoleRepository userRoleRepository,
            ILogger<UserService> logger,
            IMapper mapper,
            IRoleMenuRepository roleMenuRepository,
            IDfUserRepository dfUserRepository,
            IMenuRepository menuRepository)
        {
            _userRoleRepository = userRoleRepository;
            _mapper = mapper;
            _roleMenuRepository = roleMenuRepository;
            _menuRepository = menuRepository;
            _logger = logger;
            _dfUserRepository = dfUserRepository;         
        }

        public bool AddUser(AddUserModel model,out string err)
        {
            err = "";

            return false;
        }

        public PageItem<dynamic> GetUserList(UserSearchModel search)
        {
            return new PageItem<dynamic>();
        }

        public bool DeleteUser(int id, out string err)
        {
            err = "";

            return false;
        }

        public dynamic GetUserInfo(int id)
        {
            return "";
        }

        public bool UpdateRole(UpdateRoleModel model, out string err)
        {
            err = "";

            return false;
        }

        public  string CheckAuthority(CheckAuthorityModel model)
        {
            return "没有权限";
        }
    }
}
