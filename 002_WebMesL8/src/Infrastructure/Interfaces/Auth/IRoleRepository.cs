/*
 * Extends IRepository<df_userrole> with role lookup by int id, listing, add and delete;
 * GetRoleByName returns a list, so one name can yield several rows.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IRoleRepository : IRepository<df_userrole>
    {
        df_userrole GetRoleById(int roleId);

        List<df_userrole> GetRoleList();

        bool AddData(df_userrole model);

        bool DeleteRole(int roleId);

        List<df_userrole> GetRoleByName(string roleName);
    }
}
