using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    public interface IFramingService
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
        /// <param name="UserName"></param>
        /// <param name="nextProcess"></param>
        /// <returns></returns>
        LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime, string UserName, string nextProcess, string ClassTypeName);

        /// <summary>
        /// Lists lots for the workstation and work order. Unlike lamination's newer overload, the
        /// workstation is part of the filter here.
        /// </summary>
        List<object> GetLotList(string wks_id, string workorder);

        /// <summary>
        /// v2.9版本VISIT整合 线程池失效用
        /// </summary>
        /// <param name="Sn"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        string FramingVisit(string Sn, string wks_id);
    }
}
