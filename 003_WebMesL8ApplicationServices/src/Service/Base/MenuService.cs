using AutoMapper;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.Base;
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

        public MenuService(IMenuRepository menuRepository, IRoleMenuRepository roleMenuRepository,IMapper mapper)
        {
            _menuRepository = menuRepository;
            _roleMenuRepository = roleMenuRepository;
            _mapper = mapper;
        }

        public bool AddMenu(AddMenuModel add,out string err)
        {
            err = "";
            
            return false;
        }

        public bool DeleteMenu(int id)
        {
            
            return false;
        }

        public List<TreeData> GetMenuTree()
        {
            return new List<TreeData>();
        }

        public List<TreeData> GenerateTree(List<Menu> list,int parentId)
        {
            List<TreeData> ret = new List<TreeData>();
            List<Menu> pts = list.FindAll(x => x.ManagerId == parentId);
            foreach (var item in pts)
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
