using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    /// <summary>
    /// Lamination station contract. It keeps both older and newer forms of several queries, so
    /// check which one a caller uses before changing either.
    /// </summary>
    public interface ILaminationService
    {
        /// <summary>
        /// 入站校验
        /// </summary>
        /// <returns></returns>
        CheckResponse WksVisitCheck(string serialNo, string wksId);
        /// <summary>
        /// 获取工单BOM
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="ProcessCode"></param>
        /// <returns></returns>
        List<object> GetWoBom(string SerialNo, string ProcessCode);
        /// <summary>
        /// 获取工单BOM最新
        /// </summary>
        /// <param name="lot_nbr"></param>
        /// <returns></returns>
        List<object> GetWoBomNew(string lot_nbr);
        /// <summary>
        /// 获取产品批次信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        LotInfoResponse GetLotInfo(LotInfoMode model);
        //获取复合托盘数据
        lotdataresponse GetLotDataByLot(LotInfoMode model);
        /// <summary>
        /// Same request model as GetLotInfo but a separate entry point; keep the two in step if the
        /// model changes.
        /// </summary>
        LotInfoResponse GetAutoLotInfo(LotInfoMode model);
        /// <summary>
        /// 过站
        /// </summary>
        /// <param name="v_wo"></param>
        /// <param name="process_code"></param>
        /// <param name="wks_id"></param>
        /// <param name="SerialNo"></param>
        /// <param name="v_shift_type"></param>
        /// <param name="Operator"></param>
        /// <param name="v_classTime"></param>
        /// <param name="nowProcess"></param>
        /// <returns></returns>
        LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime, string useName, string nowProcess, string ClassTypeName);
        /// <summary>
        /// Newer lot listing. It filters by work order only and returns typed rows.
        /// </summary>
        List<LotListModel>GetLotList(string workorder);
        /// <summary>
        /// Older lot listing. It also takes the workstation and returns untyped rows.
        /// </summary>
        List<object> GetLotListOld(string wks_id, string workorder);
        /// <summary>
        /// Lot listing taken after a lot is removed. vLot names that lot.
        /// </summary>
        List<object> getLotInfoAfterDelete(string wks_id, string workorder,string vLot);

        /// <summary>
        /// Writes one workstation attribute and reports success as a bool.
        /// </summary>
        bool SetWksAttr(config_workstation_attribute model);
        /// <summary>
        /// Reads attributes of the workstation filtered by attribute name.
        /// </summary>
        List<config_workstation_attribute> GetWksAttr(string wksId, string attrname);

        /// <summary>
        /// 获取ICB写真的特性
        /// </summary>
        /// <param name="wks_id"></param>
        /// <param name="serial_nbr"></param>
        /// <param name="username"></param>
        /// <param name="areaInfo"></param>
        /// <param name="vId"></param>
        /// <returns></returns>
        string FetchIcbData(string wks_id, string serial_nbr, string username, object areaInfo, ref string vId);

        //点检
        string GetIcbData(string serial_nbr, ref string vId);
        /// <summary>
        /// v2.9版本VISIT整合 线程池失效用
        /// </summary>
        /// <param name="Sn"></param>
        /// <param name="WksId"></param>
        /// <returns></returns>
        bool LaminationVisit(string Sn, string WksId,out string msg);
        /// <summary>
        /// v2.9版本VISIT整合 线程池失效用
        /// </summary>
        /// <param name="Sn"></param>
        /// <param name="vid"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        string WeldVisit(string Sn, string vid,string wks_id);
        /// <summary>
        /// Reassigns the serial number to the given workstation.
        /// </summary>
        string UpdateWksIdBySerialNo(string serialNo, string wksId);

        /// <summary>
        /// Logger records for the area, line and workstation.
        /// </summary>
        List<object> GetLoggerInfo(string area_code, string line_id, string wks_id);

        /// <summary>
        /// Only the latest logger records for the same area, line and workstation filter.
        /// </summary>
        List<object> GetLastLoggerInfo(string area_code, string line_id, string wks_id);
        /// <summary>
        /// 根据工号获取配置了该工号的线体
        /// </summary>
        /// <param name="icbcode"></param>
        /// <returns></returns>
        List<object> GetAreaByWks(string icbcode);

        /// <summary>
        /// v2.9版本VISIT整合 线程池失效用
        /// </summary>
        /// <param name="Sn"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        string LaminationVisit(string Sn,string wks_id);
        /// <summary>
        /// Variant of WeldVisit with the same parameters. Callers choose between the two by name,
        /// so keep both signatures unchanged.
        /// </summary>
        string WeldVisitZX(string Sn, string vid,string wks_id);
    }
}
