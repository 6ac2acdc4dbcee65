/*
 * Repository contract for assembly_Scraplog. Besides a list query that takes a raw SQL string, it
 * declares two insertList overloads, chosen by element type, that write scrap-log or return-log
 * rows in bulk and return an int.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IAssemblyScraplogRepository : IRepository<assembly_Scraplog>
    {
        List<assembly_Scraplog> GetAssemblyList(string sql);

        /// <summary>
        /// materialid直接返工完，会报废，报废的记录保存到（assembly_Scraplog）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        int insertList(List<assembly_Scraplog> list);

        /// <summary>
        /// materialid直接返工完，会报废，报废的记录保存到（assembly_returnlog）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        int insertList(List<assembly_returnlog> list);
    }
}
