/*
 * Manages the config_userrole links between user names and role ids, with queries by user, by role
 * and by both, plus inserts and deletes. GetUserRoleList joins these links to df_userrole and
 * returns role_id and role_name pairs.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8; 
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class UserRoleRepository : Repository<config_userrole>, IUserRoleRepository
    {
        public UserRoleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<config_userrole> GetUserRole(string userName)
        {
            return this.Db.Queryable<config_userrole>().Where(m => m.username == userName).ToList();
        }

        public List<object> GetUserRoleList(string type, string userName)
        {
            string strSql;
            // Only the exact, case-sensitive string ALL lists every role; any other type returns
            // the named user's roles.
            if (type == "ALL")
            {
                strSql = $@"
SELECT userrole_id AS role_id,
       userrole_name AS role_name
FROM mes_auth.dbo.df_userrole";
                // The userName argument is ignored on this path.
                return this.Db.SqlQueryable<object>(strSql).ToList();
            }
            else
                strSql = $@"
SELECT b.userrole_id AS role_id,
       b.userrole_name AS role_name
FROM mes_auth.dbo.config_userrole a
    LEFT JOIN mes_auth.dbo.df_userrole b
        ON a.userrole_id = b.userrole_id
WHERE username = @UserName";
                // This return sits outside the else, but it runs only for non-ALL types because
                // the ALL branch has already returned. The LEFT JOIN gives null role_id and
                // role_name for a link whose role row is missing.
                return this.Db.SqlQueryable<object>(strSql).AddParameters(new { UserName = userName }).ToList();
        }

        public bool DeleteUserRole(string userName)
        {
            var strSql = "DELETE FROM mes_auth.dbo.config_userrole WHERE username = @UserName";
            // Removes every role link of the user and returns false when the user had none.
            return this.Db.Ado.ExecuteCommand(strSql, new { UserName = userName }) > 0;
        }

        public bool DeleteUserRoleByRoleId(int roleId)
        {
            var strSql = $@"DELETE FROM mes_auth.dbo.config_userrole WHERE userrole_id = '{roleId}'";
            return this.Db.Ado.ExecuteCommand(strSql) > 0;
        }

        public bool AddUserRole(config_userrole model)
        {

            return this.Db.Insertable(model).ExecuteCommand() > 0;
        }

        public List<config_userrole> GetUserRoleByRoleId(int roleId)
        {
            return this.Db.Queryable<config_userrole>().Where(m => m.userrole_id == roleId).ToList();
        }

        /// <summary>
        /// A non-empty result means the user already holds that role, which a caller can check
        /// before calling AddUserRole.
        /// </summary>
        public List<config_userrole> GetUserUnique(int roleId, string userName)
        {
            return this.Db.Queryable<config_userrole>().Where(m => m.userrole_id == roleId && m.username == userName).ToList();
        }
    }
}
