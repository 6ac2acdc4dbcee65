using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// 流转子批次表
    /// </summary>
    public interface ITraceComponnetLotRepository : IRepository<trace_componnet_lot>
    {
        /// <summary>
        /// 根据 工位ID获取 工位检查数据信息
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        List<trace_componnet_lot> GetCheckDataByWks(string wksId);
        /// <summary>
        /// Runs the given SQL text as an insert; the method name keeps its spelling as it stands.
        /// </summary>
        int InsetBySql(string sqlParam);
        /// <summary>
        /// Runs the given SQL text and returns the rows found.
        /// </summary>
        List<dynamic> GetDataBySql(string sqlParam);
        /// <summary>
        /// 根据起止序列号删除批次流转数据（焊接回滚）
        /// </summary>
        /// <param name="firstSerial"></param>
        /// <param name="lastSerial"></param>
        /// <returns></returns>
        bool DeleteForWeldRollback(string firstSerial, string lastSerial);

        /// <summary>
        /// Returns the component lot records linked to one serial number.
        /// </summary>
        List<dynamic> GetComponentList(string serialNbr);
    }
}
