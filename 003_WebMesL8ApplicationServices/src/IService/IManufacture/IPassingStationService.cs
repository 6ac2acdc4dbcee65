using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    /// <summary>
    /// Passing-station contract. It adds material lot lookup and replenishment to the common
    /// check-in and pass-through steps.
    /// </summary>
    public interface IPassingStationService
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
        /// 获取产品批次信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        LotInfoResponse GetLotInfo(LotInfoMode model);
        /// <summary>
        /// 获取物料批次信息
        /// </summary>
        /// <param name="lotNbr">锡带批次条码</param>
        /// <param name="workorder">工单号</param>
        /// <returns></returns>
        object GetMaterialLotInfo(string lotNbr, string workorder);

        /// <summary>
        /// 获取绑定的物料批次信息
        /// </summary>
        /// <param name="lotNbrs"></param>
        /// <param name="workorder"></param>
        /// <returns></returns>
        List<object> GetMaterialLotInfo(List<string> lotNbrs, string workorder);

        /// <summary>
        /// 物料补充
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        ReplenishWithMaterialResponse ReplenishWithMaterial(ReplenishWithMaterialRequest model);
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
        /// <returns></returns>
        LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime, string useName);
        /// <summary>
        /// Lists lots for the workstation and work order.
        /// </summary>
        List<object> GetLotList(string wks_id, string workorder);

        //串焊，打印条码
        string PrintBar(string serial_nbr);
        //记录
        List<object> GetRecordBySerial(string serial_nbr);

        //跳站
        int GetPassWorkstationVisit(string WksId,byte ShiftType,DateTime ClassTime);

        //特殊刷新
        List<object> GetInfoBySerial(string serialNo);
        /// <summary>
        /// 根据工序获取线体信息
        /// </summary>
        /// <param name="wks"></param>
        /// <returns></returns>
        List<object> GetAreaByWks(string wks);
        /// <summary>
        /// 根据序列号获取判断序列号是否与配置的序列号一样
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        List<object> GetClearQc(string serialNo);

        /// <summary>
        /// Loads the user record by user name.
        /// </summary>
        df_user GetUserInfo(string UserName);

        /// <summary>
        /// Checks the serial number at the current process index and supplies a pass-through where
        /// needed. The index is passed as a string.
        /// </summary>
        string CheckAndSupplyPassStation(string serial_nb, string wo, string current_process_idx, string process_code, string wks_id, string v_shift_type);
    }
}
