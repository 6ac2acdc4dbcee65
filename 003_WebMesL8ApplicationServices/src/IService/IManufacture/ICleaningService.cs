/*
 * Declares a production-station contract that checks a serial against a workstation, reads
 * work-order BOM and lot data, passes a serial through a station and prints a barcode. Most
 * members take plain string arguments.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    public interface ICleaningService
    {
        CheckResponse WksVisitCheck(string serialNo, string wksId);
        List<object> GetWoBom(string SerialNo, string ProcessCode);
        LotInfoResponse GetLotInfo(LotInfoMode model);
        string GetColor(string SerialNo);
        /// <summary>
        /// Takes nine string parameters in a row with no grouping type, so callers must keep the
        /// declared order; swapping two of them still compiles.
        /// </summary>
        LotInfoResponse PasssStationLot(string v_wo, string process_code, string wks_id, string SerialNo, string v_shift_type, string Operator, string v_classTime, string userName, string ClassTypeName);
        List<object> GetLotList(string wks_id, string workorder);

        //串焊，新打印条码
        PrintBarce PrintBar(string serial_nbr);
        //记录
         List<object> GetRecordBySerial(string serial_nbr);

        /// <summary>
        /// 判断序列号是否是A杯托盘
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        bool SerialIsPAllet(string serialNo);
    }
}
