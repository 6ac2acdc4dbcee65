/*
 * Declares role maintenance keyed by integer id: adding with an out error string, listing roles as
 * SelectItem, deleting, and setting and reading the menu ids a role holds.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.Base
{
    public interface IRoleService
    {
        bool AddRole(AddRoleModel model, out string err);

        List<SelectItem> GetAllRoles();

        bool DeleteRole(int id);

        bool UpdateRoleMenu(UpdateRoleMenuModel model);

        List<int> GetAuthMenus(int id);
    }
}
