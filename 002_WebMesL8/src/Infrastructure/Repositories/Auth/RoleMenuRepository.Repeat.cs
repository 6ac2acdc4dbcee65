/*
 * Maintains role-to-menu grants in mes_auth.dbo.RoleMenu. It collects the distinct menu ids of
 * several roles, clears all grants of one role, adds single grants, and finds which roles hold a
 * given menu.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class RoleMenuRepository : Repository<RoleMenu>, IRoleMenuRepository
    {
        public RoleMenuRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<int> GetRoleMenu(List<int> roleIdList)
        {
            // Example: roles [1,4] give IN (1,4), and a menu granted to both roles comes back once
            // because of DISTINCT. An empty list returns no menus.
            if (roleIdList.Count == 0)
                return new List<int>();
            string sRoleIds = string.Join(",", roleIdList);
            string sSql = "SELECT DISTINCT(MenuId) FROM mes_auth.dbo.RoleMenu WHERE RoleId IN (" + sRoleIds + ")";
            return Db.Ado.SqlQuery<int>(sSql).ToList();
        }

        public bool DeleteRoleMenuRoleId(int roleId)
        {
            string sSql = string.Format("DELETE FROM mes_auth.dbo.RoleMenu WHERE RoleId = {0}", roleId);
            // Returns false when the role had no grants.
            return Db.Ado.ExecuteCommand(sSql) > 0;
        }

        public bool AddRoleMenu(RoleMenu model)
        {
            return Db.Insertable(model).ExecuteCommand() > 0;
        }

        public List<RoleMenu> GetRoleMenuByMenuId(int menuId)
        {
            // A non-empty result means at least one role still grants this menu.
            return Db.Queryable<RoleMenu>().Where(it => it.MenuId == menuId).ToList();
        }
    }
}
