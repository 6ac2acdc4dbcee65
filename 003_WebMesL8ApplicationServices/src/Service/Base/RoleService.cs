using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    public class RoleService : IRoleService
    {
        private IRoleRepository _roleRepository;
        private IRoleMenuRepository _roleMenuRepository;
        private IUserRoleRepository _userRoleRepository;
        private IUnitOfWork _unitOfWork;

        public RoleService(IRoleRepository roleRepository, IUserRoleRepository userRoleRepository
            , IUnitOfWork unitOfWork, IRoleMenuRepository roleMenuRepository)
        {
            _roleRepository = roleRepository;
            _roleMenuRepository = roleMenuRepository;
            _userRoleRepository = userRoleRepository;
            _unitOfWork = unitOfWork;
        }

        public bool AddRole(AddRoleModel model, out string err)
        {
            err = "添加角色失败";

            return false;
        }

        public List<SelectItem> GetAllRoles()
        {
            var list = new List<SelectItem>();

            return list;
        }

        public bool DeleteRole(int id)
        {
            return false;
        }

        public bool UpdateRoleMenu(UpdateRoleMenuModel model)
        {
            return false;
        }

        public List<int> GetAuthMenus(int id)
        {
            return new List<int>();
        }
    }
}
