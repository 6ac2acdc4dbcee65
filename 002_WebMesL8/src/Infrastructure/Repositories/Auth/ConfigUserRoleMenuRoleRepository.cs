using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    /// <summary>
    /// Repository for the links between user roles and menu roles.
    /// </summary>
    public class ConfigUserRoleMenuRoleRepository : Repository<config_userrole_menurole>, IConfigUserRoleMenuRoleRepository
    {
        public ConfigUserRoleMenuRoleRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// 通过角色ID获取强化菜单配置
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public List<dynamic> GetMenuListByRole(int roleId)
        {
            // roleId is an int, so only digits reach the SQL. Unlike the other queries, the tables
            // are named without a database prefix, so the connection's default database is used.
            string sql = $@"
            SELECT a.menurole_id, b.rolename
            FROM dbo.config_userrole_menurole a
            LEFT JOIN dbo.df_menurole b
            ON a.menurole_id = b.menurole_id
            WHERE a.userrole_id = {roleId}
            ";
            return Db.Ado.SqlQuery<dynamic>(sql).ToList();
        }
    }
}
