using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    /// <summary>
    /// Repository for the links between roles and menus.
    /// </summary>
    public class RoleMenuRepository : Repository<RoleMenu>, IRoleMenuRepository
    {
        public RoleMenuRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// 获取角色ID列表
        /// </summary>
        /// <param name="roleIdList"></param>
        /// <returns></returns>
        public List<int> GetRoleMenu(List<int> roleIdList)
        {
            // Returns early on a null or empty list, because "IN ()" is not valid SQL.
            if (roleIdList == null || !roleIdList.Any())
            {
                return new List<int>();
            }

            var roleIdStr = string.Join(",", roleIdList);
            // DISTINCT collapses menus that several roles share, so roles 1 and 2 both holding
            // menu 5 give 5 only once.
            var sql = $"SELECT DISTINCT(MenuId) FROM mes_auth.dbo.RoleMenu WHERE RoleId IN ({roleIdStr})";
            return Db.Ado.SqlQuery<int>(sql).ToList();
        }

        /// <summary>
        /// 删除角色菜单
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public bool DeleteRoleMenuRoleId(int roleId)
        {
            // Returns false when the role had no menus, so false does not mean the delete failed.
            var sql = $"DELETE FROM mes_auth.dbo.RoleMenu WHERE RoleId = {roleId}";
            var n = Db.Ado.ExecuteCommand(sql);
            return n > 0;

        }

        /// <summary>
        /// 增加角色菜单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddRoleMenu(RoleMenu model)
        {
            var n = Db.Insertable<RoleMenu>(model).ExecuteCommand();
            return n > 0;
        }

        /// <summary>
        /// 通过菜单ID获取
        /// </summary>
        /// <param name="menuId"></param>
        /// <returns></returns>
        public List<RoleMenu> GetRoleMenuByMenuId(int menuId)
        {
            return Db.Queryable<RoleMenu>().Where(it => it.MenuId == menuId).ToList();
        }
    }
}
