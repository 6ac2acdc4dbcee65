/*
 * Reads source groups filtered by an int flag and inserts new groups, with the insert reporting
 * success as bool.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 字典表
    /// </summary>
    public interface IDfSourceGroupRepository : IRepository<df_source_group>
    {
        /// <summary>
        /// 获取字典分组信息
        /// </summary>
        /// <returns></returns>
        List<df_source_group> GetSourceGroupForOption(int flag);
        /// <summary>
        /// Takes the full entity rather than a view model.
        /// </summary>
        bool AddDFSourceGroup(df_source_group model);
    }
}
