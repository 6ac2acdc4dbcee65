/*
 * Extends IRepository<Menu> with menu reads, add and delete by int id, and GetPathList, which
 * takes a List<int> of menu ids and returns a list of strings.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IMenuRepository : IRepository<Menu>
    {
        List<string> GetPathList(List<int> menuIdList);

        List<Menu> GetAll();

        bool Add(Menu menu);

        bool DeleteById(int id);

        List<Menu> GetMenuUnique(int id, string name, string path);

        List<Menu> GetMenuOption();
    }
}
