/*
 * Reads and rewrites the ordered process steps of a process group in config_process. Steps are
 * listed in process_idx order, either with just their process names or with both group and process
 * descriptions. A group is replaced by deleting all its rows with DeleteProcess, then adding steps
 * one at a time with AddData. GetDataBySql runs caller-supplied SQL text and returns its rows
 * untyped.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Enum;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;

using System.Data;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    /// <summary>
    /// 工序流程配置仓储
    /// </summary>
    public class CfgProcessRepository : Repository<config_process>, ICfgProcessRepository
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="unitOfWork">工作单元</param>
        public CfgProcessRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
            
        }

        /// <summary>
        /// 根据工序流程Id获取工序流程清单(带工序名称)
        /// </summary>
        /// <param name="groupId">工序流程配置Id</param>
        /// <returns></returns>
        public List<object> GetProcessListWithGroup(int groupId)
        {
            // The left join keeps steps whose process code has no df_processes entry, giving a
            // null description; at most 2000 steps are returned, in process_idx order.
            var strSql = @"
SELECT TOP(2000)a.process_code,
       b.descriptions
FROM mes_main.dbo.config_process a
    LEFT JOIN mes_main.dbo.df_processes b
        ON a.process_code = b.process_code
WHERE a.process_group_id = @ProcessGroupId
ORDER BY a.process_idx";

            return Db.SqlQueryable<object>(strSql).AddParameters(new { @ProcessGroupId = groupId }).ToList();
        }

        /// <summary>
        /// 根据工序流程Id获取工序流程清单(带工序名称)
        /// </summary>
        /// <param name="groupId">工序流程配置Id</param>
        /// <returns></returns>
        public List<object> GetProcessList(int groupId)
        {
            // Inner joins drop steps whose process or group has no description row. WITH(NOLOCK)
            // reads without shared locks, so uncommitted changes can appear. The table names carry
            // no database prefix.
            var strSql = @"SELECT TOP(2000) a.process_group_id,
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

            return Db.SqlQueryable<object>(strSql).AddParameters(new { @ProcessGroupId = groupId }).ToList();
        }

        /// <summary>
        /// 根据工序流程Id获取工序流程清单
        /// </summary>
        /// <param name="groupId">工序流程配置Id</param>
        /// <returns></returns>
        public List<config_process> GetProcessListByGroupId(int groupId)
        {
            // Entity rows of the group with no ordering applied; sort by process_idx where order
            // matters.
            var result = Db.Queryable<config_process>().Where(it => it.process_group_id == groupId).ToList();

            return result;
        }

        /// <summary>
        /// 根据工序流程Id删除工序流程配置
        /// </summary>
        /// <param name="groupId">工序流程配置Id</param>
        /// <returns></returns>
        public bool DeleteProcess(int groupId)
        {
            // groupId is an int formatted straight into the statement text. Every step of the
            // group is removed, and false means the group had none.
            var strSql = $"DELETE FROM mes_main.dbo.config_process WHERE process_group_id = {groupId}";

            return Db.Ado.ExecuteCommand(strSql) > 0;
        }

        /// <summary>
        /// 增加工序流程配置
        /// </summary>
        /// <param name="model">工序流程配置实体模型</param>
        /// <returns>大于0，则增加成功</returns>
        public int AddData(config_process model)
        {
            // Adds one step per call.
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }

        /// <summary>
        /// 根据sql脚本获取工序列表
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public List<object> GetDataBySql(string sqlParam)
        {
            // The text is executed as given, with no parameters, and each row comes back as an
            // untyped object.
            return Db.SqlQueryable<object>(sqlParam).ToList();
        }
    }
}
