using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// 工位过站参数表
    /// </summary>
    public interface ITraceComponnetEqpparaRepository : IRepository<trace_componnet_eqppara>
    {
        /// <summary>
        /// 根据 工位ID获取 参数信息
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        List<trace_componnet_eqppara> GetCheckDataByWks(string wksId);
        /// <summary>
        /// Runs the given SQL text as an insert and returns the count of rows affected.
        /// </summary>
        int InsertBySql(string sql);
    }
}
