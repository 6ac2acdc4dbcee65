using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    /// <summary>
    /// Repository for menu entries; Status 1 marks an entry as enabled.
    /// </summary>
    public class MenuRepository : Repository<Menu>, IMenuRepository
    {
        public MenuRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// 获取路径列表
        /// </summary>
        /// <param name="menuIdList"></param>
        /// <returns></returns>
        public List<string> GetPathList(List<int> menuIdList)
        {
            // Returns early on a null or empty list, because "IN ()" is not valid SQL.
            if (menuIdList == null || !menuIdList.Any())
            {
                return new List<string>();
            }

            // Ids are ints, so the joined list holds only digits and commas, for example "3,7,12".
            var menuStr = string.Join(",", menuIdList);
            var sql = $"SELECT Path FROM mes_auth.dbo.Menu WHERE Id IN ({menuStr}) and Status=1";
            return Db.Ado.SqlQuery<string>(sql).ToList();
        }

        /// <summary>
        /// 获取所有种目部分内容
        /// </summary>
        /// <returns></returns>
        public List<Menu> GetAll()
        {
            return Db.Queryable<Menu>().Where(x => x.Status == 1).ToList();
        }

        /// <summary>
        /// 新增菜单
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public bool Add(Menu menu)
        {
            var n = Db.Insertable(menu).ExecuteCommand();
            return n > 0;
        }

        /// <summary>
        /// 通过ID删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteById(int id)
        {
            // Deletes only the menu row; role links are found with
            // RoleMenuRepository.GetRoleMenuByMenuId.
            var n = Db.Deleteable<Menu>().Where(x => x.Id == id).ExecuteCommand();
            return n > 0;
        }

        /// <summary>
        /// 查询菜单是否存在
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public List<Menu> GetMenuUnique(int id, string name, string path)
        {
            // Each filter applies only when it is set (id > 0, or a non-empty name or path); with
            // none set, every menu is returned.
            return Db.Queryable<Menu>()
                .WhereIF(id > 0, it => it.Id == id)
                .WhereIF(!string.IsNullOrEmpty(name), it => it.Name == name)
                .WhereIF(!string.IsNullOrEmpty(path), it => it.Path == path).ToList();
        }

        /// <summary>
        /// 获取父级菜单种类名称
        /// </summary>
        /// <returns></returns>
        public List<Menu> GetMenuOption()
        {
            // ManagerId 0 marks a top-level menu.
            return Db.Queryable<Menu>().Where(it => it.ManagerId == 0).ToList();
        }
    }
}
