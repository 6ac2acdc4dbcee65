/*
 * Extends IRepository<RoleMenu> for role-to-menu links; GetRoleMenu returns a List<int>, the same
 * type IMenuRepository.GetPathList takes, so its result can be passed on unchanged.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IRoleMenuRepository : IRepository<RoleMenu>
    {
        List<int> GetRoleMenu(List<int> roleIdList);

        bool DeleteRoleMenuRoleId(int roleId);

        bool AddRoleMenu(RoleMenu model);

        List<RoleMenu> GetRoleMenuByMenuId(int menuId);
    }
}
