/*
 * Extends IRepository<config_process> with reads and a delete keyed by int group id, an insert
 * returning int, and a dynamic-row query driven by a text argument.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface ICfgProcessRepository : IRepository<config_process>
    {
        List<dynamic> GetProcessListWithGroup(int groupId);

        List<dynamic> GetProcessList(int groupId);

        List<config_process> GetProcessListByGroupId(int groupId);

        bool DeleteProcess(int groupId);

        int AddData(config_process model);

        List<dynamic> GetDataBySql(string sqlParam);
    }
}
