/*
 * Extends IRepository<config_userrole> for links between user name strings and int role ids, with
 * reads by user, by role or by both, and deletes by either key.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IUserRoleRepository : IRepository<config_userrole>
    {
        List<config_userrole> GetUserRole(string userName);

        /// <summary>
        /// Rows come back as dynamic, so their fields are resolved by name at run time with no
        /// compile-time check.
        /// </summary>
        List<dynamic> GetUserRoleList(string type, string userName);

        bool DeleteUserRole(string userName);

        bool DeleteUserRoleByRoleId(int roleId);

        bool AddUserRole(config_userrole model);

        List<config_userrole> GetUserRoleByRoleId(int roleId);

        List<config_userrole> GetUserUnique(int roleId, string userName);
    }
}
