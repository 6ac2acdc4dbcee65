using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;
using System.Collections.Generic;
using System;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    ///  QC光检数据仓储接口
    /// </summary>
    public interface IQcVisitRepository : IRepository<qc_visit>
    {
        /// <summary>
        /// 根据 工位ID获取 光检信息
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        List<qc_visit> GetCheckDataByWks(string wksId);
        /// <summary>
        /// 插入光检数据
        /// </summary>
        /// <param name="qcVisit"></param>
        /// <returns></returns>
        int InsertQCVisist(List<qc_visit> qcVisit);
        /// <summary>
        /// 插入光检数据
        /// </summary>
        /// <param name="qcVisit"></param>
        /// <returns></returns>
        int InsertQCVisistFX(List<qc_visit> qcVisit);
        /// <summary>
        /// 插入光检数据
        /// </summary>
        /// <param name="qcVisit"></param>
        /// <returns></returns>
        int InQCHVisist(List<qc_visit> qcVisit);
        /// <summary>
        /// 品质数据查询 光检数据查询
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        List<dynamic> GetQcListForQuality(string serialNbr);
        /// <summary>
        /// 品质数据查询 整反数据查询
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        List<dynamic> GetZFListForQuality(string serialNbr);

        /// <summary>
        /// 品质数据查询 UNI光检数据查询
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        dynamic GetUni(string serialNbr);

        /// <summary>
        /// 品质数据查询 UNI电检数据查询
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        dynamic GetUniBF(string serialNbr);
       

        #region 单体模组光检

        /// <summary>
        /// 插入单体模组外观检测数据
        /// </summary>
        /// <param name="qcVisit"></param>
        /// <returns></returns>
        int InDHQCVisist(List<dh_defects> qcVisit);

        /// <summary>
        /// 插入缺陷图片链接支持视觉检细部缺陷
        /// </summary>
        /// <param name="vidLog"></param>
        /// <returns></returns>
        String InsertVidRequestLog(vid_sel_request_log vidLog);
        /// <summary>
        /// 插入缺陷图片链接支持视觉检细部缺陷
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        String InsertDHVisit(dhqc_visit model);
        #endregion

        /// <summary>
        /// 记录组件适用的成品包装条件
        /// </summary>
        bool DoPackConditionRecord(string conditionId, string serial, string workorder, string customerGroup);
    }
}
