/*
 * Reads and edits menus in mes_auth.dbo.Menu. Status 1 marks an enabled menu and ManagerId 0 marks
 * a top-level menu. GetPathList takes a list of ids, such as the one
 * RoleMenuRepository.GetRoleMenu returns, and maps it to the paths of enabled menus.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class MenuRepository : Repository<Menu>, IMenuRepository
    {
        public MenuRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<string> GetPathList(List<int> menuIdList)
        {
            // Example: [3,7] becomes "3,7", giving IN (3,7). An empty list gives IN (), which SQL
            // Server rejects, so an empty list returns an empty result without querying.
            if (menuIdList.Count == 0)
            {
                return new List<string>();
            }
            string sMenuIds = string.Join(",", menuIdList);
            string sSql = "SELECT Path FROM mes_auth.dbo.Menu WHERE Id IN (" + sMenuIds + ") and Status=1";
            return Db.Ado.SqlQuery<string>(sSql).ToList();
        }

        public List<Menu> GetAll()
        {
            return Db.Queryable<Menu>().Where(x => x.Status == 1).ToList();
        }

        public bool Add(Menu menu)
        {
            return Db.Insertable(menu).ExecuteCommand() > 0;
        }

        public bool DeleteById(int id)
        {
            return Db.Deleteable<Menu>().Where(x => x.Id == id).ExecuteCommand() > 0;
        }

        public List<Menu> GetMenuUnique(int id, string name, string path)
        {
            // Each filter applies only when supplied: id above 0, or a non-empty name or path.
            // With all arguments empty, every menu is returned, disabled ones included.
            return Db.Queryable<Menu>().WhereIF(id > 0, it => it.Id == id).WhereIF(!string.IsNullOrEmpty(name), it => it.Name == name).WhereIF(!string.IsNullOrEmpty(path), it => it.Path == path).ToList();
        }

        /// <summary>
        /// 获取所有的父菜单
        /// </summary>
        /// <returns></returns>
        public List<Menu> GetMenuOption()
        {
            // Status is not checked here, so disabled top-level menus are returned as well.
            return Db.Queryable<Menu>().Where(it => it.ManagerId == 0).ToList();
        }
    }
}
