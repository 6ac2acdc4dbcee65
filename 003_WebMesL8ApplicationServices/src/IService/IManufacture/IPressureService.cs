using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    /// <summary>
    /// Pressing station contract. Check-in reports through outProcess, and that value must be
    /// passed on to PasssStationLot.
    /// </summary>
    public interface IPressureService
    {
        /// <summary>
        /// 入站校验
        /// </summary>
        /// <returns></returns>
        CheckResponse WksVisitCheck(string serialNo, string wksId,string shift_type,string oper,out bool outProcess);
        /// <summary>
        /// 获取工单BOM
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="ProcessCode"></param>
        /// <returns></returns>
        List<object> GetWoBom(string SerialNo, string ProcessCode);
        /// <summary>
        /// 获取产品批次信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        LotInfoResponse GetLotInfo(LotInfoMode model);
        /// <summary>
        /// 获取序列号颜色
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        string GetColor(string SerialNo);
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
        /// <param name="useName"></param>
        /// <param name="nowProcesss"></param>
        /// <param name="outProcess"></param>
        /// <returns></returns>
        LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime, string useName, string nowProcesss, bool outProcess, string ClassTypeName);
        /// <summary>
        /// Lists lots for the workstation and work order.
        /// </summary>
        List<object> GetLotList(string wks_id, string workorder);

        /// <summary>
        /// 获取压机备件配置
        /// </summary>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        List<object> GetEqpConfig(string wks_id);

        /// <summary>
        /// 检测序列号是否已超Qtime
        /// </summary>
        /// <returns></returns>
        string CheckPassQtime(string serialNo,string workorder,string area_code,string wksId, string last_wks_type);

        /// <summary>
        /// 检测序列号在指定工站投进的锡带或背板材料是否与要求一致
        /// </summary>
        /// <param name="bomList"></param>
        /// <param name="lotList"></param>
        /// <returns></returns>
        bool CheckLotIsadequate(List<object> bomList, List<object> lotList);
    }
}
