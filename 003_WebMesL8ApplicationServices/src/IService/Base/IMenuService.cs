/*
 * Declares menu maintenance: adding a menu, which returns a bool and gives error text through an
 * out string; deleting by integer id; and reading menus as a TreeData list.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.Base
{
    public interface IMenuService
    {
        bool AddMenu(AddMenuModel add, out string err);

        bool DeleteMenu(int id);

        List<TreeData> GetMenuTree();
    }
}
