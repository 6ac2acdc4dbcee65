/*
 * Manages menus for administration: adding, deleting and listing the menu tree are passed to
 * IUserSettingService, whose string result is empty on success. GenerateTree builds a nested
 * title/key tree from a flat menu list.
 */
using AutoMapper;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;

namespace WebMes_L8.Application.Services.Service.Base
{
    public class MenuService : IMenuService
    {
        private IMenuRepository _menuRepository;
        private IRoleMenuRepository _roleMenuRepository;
        private IMapper _mapper;
        private IUserSettingService _userSettingService;

        public MenuService(IMenuRepository menuRepository, IRoleMenuRepository roleMenuRepository,IMapper mapper, IUserSettingService userSettingService)
        {
            _userSettingService = userSettingService;
            _menuRepository = menuRepository;
            _roleMenuRepository = roleMenuRepository;
            _mapper = mapper;
        }

        /// <summary>
        /// err holds the service's message; the method returns true only when that message is the
        /// empty string.
        /// </summary>
        public bool AddMenu(AddMenuModel add,out string err)
        {
            err = _userSettingService.AddMenu(add);

            return err == "";
        }

        public bool DeleteMenu(int id)
        {
            return _userSettingService.DeleteMenu(id) == "";
        }

        public List<TreeData> GetMenuTree()
        {
            return _userSettingService.GetMenuTree();
        }

        /// <summary>
        /// Works recursively: the children of parentId are the menus whose ManagerId equals it, and
        /// each gets its Id as Key and its own subtree. ManagerId links must not form a cycle, or
        /// the recursion never ends.
        /// </summary>
        public List<TreeData> GenerateTree(List<Menu> list,int parentId)
        {
            List<TreeData> ret = new List<TreeData>();
            List<Menu> children = list.FindAll(x => x.ManagerId == parentId);
            foreach (var item in children)
            {
                TreeData tree = new TreeData();
                tree.Title = item.Name;
                tree.Key = item.Id.ToString();
                tree.Children = new List<TreeData>();
                tree.Children = GenerateTree(list, item.Id);
                ret.Add(tree);

            }

            return ret;
        }
    }
}
