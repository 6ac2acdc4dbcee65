using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 工位配置表
    /// </summary>
    public interface IConfigWorkStationRepository : IRepository<config_workstation>
    {
        /// <summary>
        /// 获取工位表
        /// </summary>
        /// <returns></returns>
        List<dynamic> GetWorkStationList();

        /// <summary>
        /// 获取化成和分容机台
        /// </summary>
        /// <returns></returns>
        List<dynamic> GetIVWorkStationList();

        /// <summary>
        /// 根据车间/产线 获取工艺路线和工位
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="lineId"></param>
        /// <returns></returns>
        List<ProcessModel> GetWorkStationList(string areaCode, string lineId);

        /// <summary>
        /// Lists the material lots that can be called to a station for the given area, station,
        /// line, AGV code and work order.
        /// </summary>
        List<LotNbrModel> GetCallPackMaterialLot(string areaCode, string wksId, string lineId, string agvCode,string workOrder);
        /// <summary>
        /// 更新工位
        /// </summary>
        /// <param name="id"></param>
        /// <param name="status"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        int UpdateMaterialLotAgvStatus(int id, int status, string taskId);

        /// <summary>
        /// 获取工位表（供生产显示）
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="LineId"></param>
        /// <param name="processCode"></param>
        /// <returns></returns>
        List<dynamic> GetWorkStationListForShow(string areaCode, string LineId, string processCode);

        /// <summary>
        /// 根据 车间ID获取 工艺路线
        /// </summary>
        /// <param name="area_code"></param>
        /// <returns></returns>
        List<dynamic> GetProcessCode(string area_code);

        /// <summary>
        /// 添加工位
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        int AddData(config_workstation model);
        /// <summary>
        /// 根据工位ID获取工位
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        List<config_workstation> GetWorkStationUnique(string wksId);

        /// <summary>
        /// Saves changes to a workstation.
        /// </summary>
        bool UpdateWorkStation(UpdateWorkStationModel model);
        /// <summary>
        /// Returns the workstations offered as choices.
        /// </summary>
        List<config_workstation> GetWorkStationOption();
        /// <summary>
        /// Returns the workstation choices for the given station filter.
        /// </summary>
        List<config_workstation> GetWorkStationOptionAll(string station);

        /// <summary>
        /// 根据工位ID删除该条工位
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        bool DeleteWorkStation(string wksId);
        /// <summary>
        /// 根据工位ID删除该条空闲工位记录
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        bool DeleteWorkStationidel(string wksId);
        /// <summary>
        /// 根据工艺路线工序CODE
        /// </summary>
        /// <param name="processCode">工序CODE</param>
        /// <returns></returns>
        List<dynamic> GetWorkStation(string processCode);

        /// <summary>
        /// 隔离分选位led屏幕当前节点频数据
        /// </summary>
        /// <param name="line_id"></param>
        /// <returns></returns>
        List<dynamic> ListSeparatorPosition(string line_id);

        /// <summary>
        /// 隔离分选位led屏幕当前节点频数据
        /// </summary>
        /// <param name="line_id"></param>
        /// <param name="serial_nbr"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        List<dynamic> ListSeparatorPositionSerial(string line_id, string serial_nbr, string position);
        /// <summary>
        /// Deletes one separator position serial record by its ID.
        /// </summary>
        bool DeleteSeparatorPositionSerial(string id);
        /// <summary>
        /// Sets the full quantity of one separator position.
        /// </summary>
        bool UpdateSeparatorPosition(string separator_position_id, int full_qty);

        /// <summary>
        /// Saves the dividing line result for a serial number at a station and returns the saved
        /// result.
        /// </summary>
        laminat_dividing_line_result SaveDividing(string serial_nbr, string wks_id);

        /// <summary>
        /// Lists the workstations in an area and line whose process is one of the given codes.
        /// </summary>
        List<config_workstation> GetWksList(string area,string line, string[] process);
    }
}
