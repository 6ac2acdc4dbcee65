/*
 * Adds a lookup that returns untyped rows for one role id to the config_userrole_menurole
 * repository.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IConfigUserRoleMenuRoleRepository : IRepository<config_userrole_menurole>, IRepository
    {
        List<object> GetMenuListByRole(int roleId);
    }
}
