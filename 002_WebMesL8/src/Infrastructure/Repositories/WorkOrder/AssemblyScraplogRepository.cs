/*
 * Repository for scrap-log rows that runs raw SQL, reads scrap rows from given SQL and inserts
 * lists of scrap or return logs. Every method goes through Db, so the shared client first switches
 * to the database of assembly_Scraplog.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    /// <summary>
    /// 报废记录 仓储实现
    /// </summary>
    public class AssemblyScraplogRepository : Repository<assembly_Scraplog>, IAssemblyScraplogRepository
    {
        public AssemblyScraplogRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        public int ExecuteSql(string sql)
        {
            // Unlike the base ExecuteSql, this goes through Db, so the statement runs only after
            // the switch to the scrap-log store.
            return Db.Ado.ExecuteCommand(sql, global::System.Array.Empty<SqlSugar.SugarParameter>());
        }

        public List<assembly_Scraplog> GetAssemblyList(string sql)
        {
            return Db.SqlQueryable<assembly_Scraplog>(sql).ToList();

        }

        public int insertList(List<assembly_Scraplog> list)
        {
            // Returns the number of rows inserted.
            return Db.Insertable(list).ExecuteCommand();
        }

        public int insertList(List<assembly_returnlog> list)
        {
            // Return logs are written to the store chosen by assembly_Scraplog, because Db
            // switches by that type.
            return Db.Insertable(list).ExecuteCommand();
        }
    }
}
