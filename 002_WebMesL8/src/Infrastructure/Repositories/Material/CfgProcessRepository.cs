/*
 * Serves the process-flow configuration of a process group from config_process: named step lists
 * ordered by process_idx, the plain entity rows, deletion of a whole group, single-step inserts
 * and execution of caller-supplied SQL text.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class CfgProcessRepository : Repository<config_process>, ICfgProcessRepository
    {
        public CfgProcessRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        { }
        public List<object> GetProcessListWithGroup(int groupId)
        {
            var sql = @"
SELECT TOP(2000)a.process_code,
       b.descriptions
FROM mes_main.dbo.config_process a
    LEFT JOIN mes_main.dbo.df_processes b
        ON a.process_code = b.process_code
WHERE a.process_group_id = @ProcessGroupId
ORDER BY a.process_idx";
            // Rows are read as dynamic and returned as object; C# treats List<dynamic> and
            // List<object> as an identity conversion, so the same list is returned.
            var list = Db.SqlQueryable<dynamic>(sql).AddParameters(new
            {
                ProcessGroupId = groupId
            }).ToList();
            return list;
        }
        public List<object> GetProcessList(int groupId)
        {
            // NOLOCK reads may include uncommitted rows; the inner joins leave out steps missing a
            // process or group description.
            var sql = @"SELECT TOP(2000) a.process_group_id,
                                       c.descriptions process_group_desc,
                                       a.process_code,
                                       b.descriptions process_code_desc,
                                       a.process_idx
                                FROM config_process a WITH(NOLOCK)
                                    INNER JOIN df_processes b WITH(NOLOCK)
                                        ON a.process_code = b.process_code
                                    INNER JOIN config_process_group c WITH(NOLOCK)
                                        ON a.process_group_id = c.process_group_id
                                WHERE a.process_group_id = @ProcessGroupId
                                ORDER BY a.process_idx";
            var list = Db.SqlQueryable<object>(sql).AddParameters(new
            {
                ProcessGroupId = groupId
            }).ToList();
            return list;
        }
        public List<config_process> GetProcessListByGroupId(int groupId)
        {
            var list = Db.Queryable<config_process>().Where(it => it.process_group_id == groupId)
                                 .ToList();
            return list;
        }
        public bool DeleteProcess(int groupId)
        {
            // The integer id is formatted into the text. All steps of the group are deleted, and
            // true means at least one was.
            var sql = string.Format("DELETE FROM mes_main.dbo.config_process WHERE process_group_id = {0}", groupId);
            return Db.Ado.ExecuteCommand(sql) > 0;
        }
        public int AddData(config_process model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }
        public List<object> GetDataBySql(string sqlParam)
        {
            // Executes the given SQL text unchanged and returns the rows as dynamic objects.
            return Db.SqlQueryable<dynamic>(sqlParam).ToList();
        }

    }
}
