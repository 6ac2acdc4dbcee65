/*
 * Repository for scrap-log rows that runs raw SQL, reads scrap rows from given SQL and
 * bulk-inserts scrap or return logs. Each method goes through Db, so the client first switches to
 * assembly_Scraplog's store.
 */
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    using WebMes_L8.Infrastructure.Entity.L8;
    using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
    using WebMes_L8.Infrastructure.unitOfWork;

    public class AssemblyScraplogRepository : Repository<assembly_Scraplog>, IAssemblyScraplogRepository
    {
        public AssemblyScraplogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public int ExecuteSql(string sql)
        {
            // Unlike the base ExecuteSql, this goes through Db, so the statement runs after the
            // switch to the scrap-log store.
            return Db.Ado.ExecuteCommand(sql);
        }

        public List<assembly_Scraplog> GetAssemblyList(string sql)
        {
            return Db.SqlQueryable<assembly_Scraplog>(sql).ToList();
        }

        public int insertList(List<assembly_Scraplog> list)
        {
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
