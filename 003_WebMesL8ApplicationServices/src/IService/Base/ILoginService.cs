/*
 * Declares the login surface: authenticating by group ticket or by password, and looking up a
 * user, all return df_user. It also turns a user into a string through LoginUser and lists a
 * username's menus as strings.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.Base
{
    public interface ILoginService
    {
        df_user GroupTicketAuth(string groupTicket);
        df_user PasswordAuth(string username, string password);
        df_user GetUser(string username);
        string LoginUser(df_user user);
        string[] GetUserMenus(string username);
    }
}
