/*
 * Reads and writes role rows in df_userrole through the SqlSugar-style Db client of the
 * unit-of-work base repository, with lookups by id and by name, listing, insert and delete. Each
 * write reports success when at least one row is affected.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8; 
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Auth
{
    public class RoleRepository : Repository<df_userrole>, IRoleRepository
    {
        public RoleRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public df_userrole GetRoleById(int roleId)
        {
            return this.Db.Queryable<df_userrole>().Where(m => m.userrole_id == roleId).First();
        }

        public List<df_userrole> GetRoleList()
        {
            return this.Db.Queryable<df_userrole>().ToList();
        }

        public bool AddData(df_userrole model)
        {
            return this.Db.Insertable(model).ExecuteCommand() > 0;
        }

        public bool DeleteRole(int roleId)
        {
            // Targets mes_auth.dbo.df_userrole by full name and removes only the role row itself;
            // links in config_userrole are cleared separately by DeleteUserRoleByRoleId.
            string strSql = $@"DELETE FROM mes_auth.dbo.df_userrole WHERE userrole_id = {roleId}";
            return this.Db.Ado.ExecuteCommand(strSql) > 0;
        }

        public List<df_userrole> GetRoleByName(string roleName)
        {
            // Returns a list because nothing here keeps role names unique.
            return this.Db.Queryable<df_userrole>().Where(m => m.userrole_name == roleName).ToList();
        }
    }
}
