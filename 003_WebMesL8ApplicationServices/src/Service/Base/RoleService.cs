/*
 * Manages roles by forwarding every call to IUserSettingService and turning its
 * empty-string-on-success result into a bool or an out message. Roles are shown as label/value
 * pairs, and role-menu bindings are replaced from a list of menu ids.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.IService.IUser;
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
        private IUserSettingService _userSettingService;

        public RoleService(IRoleRepository roleRepository, IUserRoleRepository userRoleRepository
            , IUnitOfWork unitOfWork, IRoleMenuRepository roleMenuRepository, IUserSettingService userSettingService)
        {
            _userSettingService = userSettingService;
            _roleRepository = roleRepository;
            _roleMenuRepository = roleMenuRepository;
            _userRoleRepository = userRoleRepository;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Only the name is taken from the model.
        /// </summary>
        public bool AddRole(AddRoleModel model, out string err)
        {
            err = _userSettingService.AddRole(model.Name);

            return err == "";
        }

        public List<SelectItem> GetAllRoles()
        {
            // Value is the role id as text, so callers must parse it back to a number.
            var list = _userSettingService.GetRoleList()
                .Select(x => new SelectItem { Label = x.userrole_name, Value = x.userrole_id.ToString() }).ToList();

            return list;
        }

        public bool DeleteRole(int id)
        {
            return _userSettingService.DeleteRole(id) == "";
        }

        public bool UpdateRoleMenu(UpdateRoleMenuModel model)
        {
            // A null MenuIds list is passed on as a null array rather than an empty one.
            return _userSettingService.UpdateRoleMenu(new UpdateRoleBindMenuModel { RoleId = model.RoleId, MenuId = model.MenuIds?.ToArray() }) == "";
        }

        /// <summary>
        /// Returns the ids of the menus bound to the given role.
        /// </summary>
        public List<int> GetAuthMenus(int id)
        {
            return _userSettingService.GetMenuByRole(id);
        }
    }
}
