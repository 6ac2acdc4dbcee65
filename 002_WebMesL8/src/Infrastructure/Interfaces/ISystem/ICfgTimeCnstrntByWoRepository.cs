/*
 * Manages time-constraint settings per work order: listings filtered by search or add models, plus
 * insert, lookup by work order and workstation code, update and delete.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// Qtime工单配置表
    /// </summary>
    public interface ICfgTimeCnstrntByWoRepository : IRepository<cfg_time_cnstrnt_by_wo>
    {

        /// <summary>
        /// 获取综合时间信息列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        List<dynamic> GetWoControllerList(SearchQTimeModel model);
        /// <summary>
        /// Filters by an AddQTimeWoModel rather than the search model.
        /// </summary>
        List<dynamic> GetWoControllerListByAreaCode(AddQTimeWoModel model);
        /// <summary>
        /// Returns an int, while the update and delete calls below return bool.
        /// </summary>
        int AddData(cfg_time_cnstrnt_by_wo model);

        List<cfg_time_cnstrnt_by_wo> GetWoControllerListByWks(string workOrder,string wksCode);
        bool UpdateWoController(UpdateQTimeWoModel model);
        bool DeleteWoController(DeleteQTimeWoModel model);
    }
}
