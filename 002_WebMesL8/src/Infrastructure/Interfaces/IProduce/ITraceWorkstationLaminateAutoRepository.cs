/*
 * Reads automatic laminate calculation rows, either every row for a workstation or one row by
 * serial number.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// 叠片工位叠片自动计算表
    /// </summary>
    public interface ITraceWorkstationLaminateAutoRepository : IRepository<trace_workstation_laminate_auto>
    {
        /// <summary>
        /// 根据 工位ID获取 叠片工位叠片自动计算信息
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        List<trace_workstation_laminate_auto> GetCheckDataByWks(string wksId);
        /// <summary>
        /// Returns a single entity rather than a list, matched by serial number.
        /// </summary>
        trace_workstation_laminate_auto GetCheckDataBySer(string SerialNo);
    }
}
