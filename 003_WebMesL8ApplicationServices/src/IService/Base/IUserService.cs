/*
 * Declares user administration: adding, deleting and role updates return a bool with an out error
 * string, listing is paged through UserSearchModel into PageItem, and CheckAuthority answers with
 * a string.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.Base
{
    public interface IUserService
    {
        bool AddUser(AddUserModel model, out string err);

        PageItem<object> GetUserList(UserSearchModel search);

        bool DeleteUser(int id, out string err);

        object GetUserInfo(int id);

        bool UpdateRole(UpdateRoleModel model, out string err);

        string CheckAuthority(CheckAuthorityModel model);        
    }
}
