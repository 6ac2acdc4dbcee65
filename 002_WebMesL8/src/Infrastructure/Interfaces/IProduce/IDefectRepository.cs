using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// 缺陷
    /// </summary>
    public interface IDefectRepository : IRepository<defects>
    {
        /// <summary>
        /// 根据 工位ID获取 缺陷信息
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        List<defects> GetCheckDataByWks(string wksId);
        /// <summary>
        /// 添加缺陷列表
        /// </summary>
        /// <param name="defectsList"></param>
        /// <returns></returns>
        int AddDefects(List<defects> defectsList);
        /// <summary>
        /// Returns the defect records of one serial number, used when querying quality data.
        /// </summary>
        List<dynamic> GetDefectListForQuality(string serialNbr);
    }
}
