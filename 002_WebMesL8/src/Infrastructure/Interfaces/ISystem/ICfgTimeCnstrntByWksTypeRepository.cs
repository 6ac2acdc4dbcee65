/*
 * Manages time-constraint settings per workstation type: combined listings by area, optionally
 * narrowed by workstation code, plus insert, lookup, update and delete of single settings.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// Qtime工位配置表
    /// </summary>
    public interface ICfgTimeCnstrntByWksTypeRepository : IRepository<cfg_time_cnstrnt_by_wkstype>
    {
        /// <summary>
        /// 获取综合时间信息列表
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        List<dynamic> GetComprehensiveList(string areaCode);

        /// <summary>
        /// 获取综合时间信息列表
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="wksCode"></param>
        /// <returns></returns>
        List<dynamic> GetComprehensiveList(string areaCode, string wksCode);
        /// <summary>
        /// Returns an int, unlike the update and delete calls below, which return bool.
        /// </summary>
        int AddData(cfg_time_cnstrnt_by_wkstype model);

        /// <summary>
        /// Returns a list for the area and workstation code, so more than one matching row is
        /// possible.
        /// </summary>
        List<cfg_time_cnstrnt_by_wkstype> GetWksControllerListByWks(string areaCode, string wksCode);
        bool UpdateWksController(UpdateQTimeWksModel model);
        bool DeleteWksController(DeleteQTimeWksModel model);
    }
}
