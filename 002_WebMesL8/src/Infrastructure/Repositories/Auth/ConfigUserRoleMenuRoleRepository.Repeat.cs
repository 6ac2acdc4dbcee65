/*
 * Lists the menu roles linked to one user role, joining config_userrole_menurole to df_menurole to
 * get each role's name.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class ConfigUserRoleMenuRoleRepository : Repository<config_userrole_menurole>, IConfigUserRoleMenuRoleRepository
    {
        public ConfigUserRoleMenuRoleRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<object> GetMenuListByRole(int roleId)
        {
            // The tables are qualified only by dbo, so they resolve in the connection's current
            // database. The LEFT JOIN keeps a link even when its menurole_id has no df_menurole
            // row, and rolename is then null.
            string sSql = $@"
            SELECT a.menurole_id, b.rolename
            FROM dbo.config_userrole_menurole a
            LEFT JOIN dbo.df_menurole b
            ON a.menurole_id = b.menurole_id
            WHERE a.userrole_id = {roleId}
            ";

            return Db.Ado.SqlQuery<object>(sSql).ToList();
        }
    }
}
