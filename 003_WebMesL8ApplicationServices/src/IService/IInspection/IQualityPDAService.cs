using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IInspection
{
    /// <summary>
    /// 品质PDA检验——接口定义
    /// </summary>
    public interface IQualityPDAService
    {
        /// <summary>
        /// 根据SN获取组件信息
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        List<object> ModuleInfo(string serial);
        /// <summary>
        /// 根据SN对模块处理
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        List<object> ModuleInfoTwo(string serial);
        /// <summary>
        /// 根据SN获取EL信息
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        List<object> IvElInfo(string serial);
        /// <summary>
        /// 执行Hold
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        int holds(string serial, object info);
        /// <summary>
        /// 获取大不良
        /// </summary>
        /// <returns></returns>
        List<object> searchBigBad();
        /// <summary>
        /// 获取小不良根据大不良
        /// </summary>
        /// <param name="BigBad"></param>
        /// <returns></returns>
        List<object> searchSmallBad(string BigBad);
        /// <summary>
        /// 添加不良模块
        /// </summary>
        /// <param name="defectInfo"></param>
        /// <returns></returns>
        int addBadnesss(object defectInfo);
        /// <summary>
        /// 质检gui记录
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        List<object> QCrecord(string serial);
        /// <summary>
        /// 不良记录
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        List<object> DefectRecord(string serial);

        // 放行
        /// <summary>
        /// 获取组件最差等级
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        List<object> ExteriorGrade(string serial);
        /// <param name="serial"></param>
        /// <param name="exteriorGrade"></param>
        /// <returns></returns>
        List<object> JudgeFinalGrade(string serial, string exteriorGrade);
        /// <summary>
        /// 执行放行功能
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        int Release(string serial, object info);
    }
}
