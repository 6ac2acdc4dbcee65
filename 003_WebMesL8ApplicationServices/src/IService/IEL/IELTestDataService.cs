/*
 * Declares the test-data and traceability calls built around serial numbers. They store EL test
 * results and read laminator and FTP settings, picture addresses and print information. They also
 * cover separator positions and their logs, serial and nameplate checks, defect and visit imports,
 * areas, workstations, work orders, repairs and solidify records. The signatures use entities from
 * the L8, Dravafen and MesMain namespaces.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using WebMes_L8.Infrastructure.Entity.MesMain;

namespace WebMes_L8.Application.Services.IService.IEL
{
    public interface IELTestDataService
    {
        ELTestDataResponse SetBarcodeInfo(List<ELTestDataRequest> list);

        string GetLaminatSetting(LaminatSettingRequest request);
        /// <summary>
        /// Overloaded: with a sort string it returns one dynamic setting, while the parameterless
        /// form below returns a list.
        /// </summary>
        dynamic GetFtpSetting(string sort);
        List<dynamic> GetFtpSetting();
        string GetPicUrl(string serialNbr, string sort);
        /// <summary>
        /// The params overload accepts any number of sort values and returns GetPictureInfo entries
        /// instead of a single string.
        /// </summary>
        List<GetPictureInfo> GetPicUrl(string serialNbr, params string[] sort);
        PrintInfo GetPrintInfo(string serialNbr);
        DravafenModule GetPrintInfoZY(string serialNbr);

        string GetElSerial(string startTime, string endTime, string type);

        string GetElSerialMultiple(string startTime, string endTime, string[] type);

        string SetStrandELDefects(StrandELDefectsRequest request);
        /// <summary>
        /// rule_string and message are ref, so values set by the callee can be handed on to
        /// AddSeparatorLog, which takes the same PackDetailResult, line, rule_string and
        /// fullPosition.
        /// </summary>
        PackDetailResult GetSeparatorPos(string SerialNu, string UseLine, List<Position> fullPosition, ref string rule_string, ref string message);
        PackDetailResult GetSeparatorPosAll(string SerialNu, string UseLine, List<Position> fullPosition, ref string rule_string, ref string message);
        /// <summary>
        /// 记录隔膜日志
        /// </summary>
        /// <param name="model"></param>
        /// <param name="serialNbr"></param>
        /// <param name="line"></param>
        /// <param name="rule_string"></param>
        /// <param name="fullPosition"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        bool AddSeparatorLog(PackDetailResult model, string serialNbr, string line, string rule_string, List<Position> fullPosition, string msg);
        /// <summary>
        /// Takes exactly the same parameters as AddSeparatorLog, so either one can be fed from a
        /// single position result.
        /// </summary>
        bool AddSeparatorLogAll(PackDetailResult model, string serialNbr, string line, string rule_string, List<Position> fullPosition, string msg);
        /// <summary>
        /// 记录隔膜位置请求结果
        /// </summary>
        /// <returns></returns>
        bool AddSeparatorRequset(separator_request_log log);
        bool AddSeparatorRequsetAll(separator_request_log log);
        StrandInfo GetStrandInfo(string serial_nbr);

        List<dynamic> GetWksCySerial(string inputserials);
        string SerialCodeCheck(MoreCodeCheck serialCodeCheck);
        string SerialCodeAndNameplatedetectionCheck(SerialCodeAndNameplatedetection serialCodeCheck);
        string ImportDhDefects(DhDectsRequest model);
        string RfidBurnLog(RfidBurnLog rfid_burn_log);

        /// <summary>
        /// 导入电池检测仪运行参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string ImportNowDHJVid(NowDHJVid model);

        SerialResponse SerialDistributeLog(SerialRequest request);
        SerialResponse SerialVerificationLog(SerialRequest request);
        NamplatecheckResponse GetNamplatecheck(NamplatecheckRequest request);
        List<df_areas> GetAreaByIcb(string wks);
        List<df_areas> GetAreaByWksId(string wks);
        ReturnNum GetIvYield(string wks, string wks_type);
        ELDHResponse GetDhDects(string serial_nbr);
        //使用mes数据中心DHJC_Latest记录(只查询缺陷)
        ELDHResponse GetDhDectsInfo(string serial_nbr);
        string ImportDHvisit(dhqc_visit model);

        List<df_processes> getProcessList();

        string GetPBJString(PBJRequest request);

        List<WorkOrderResponse> GetWorkOrderList(string AreaCode);

        List<string> ListWorkorderCode();

        SerialRepair SerialRepair(SerialRepair request);

        List<config_workstation> GetWorkstationByWksId(string wks);
        /// <summary>
        /// afterId and beforeId are integer bounds given together with the workstation id.
        /// </summary>
        AutoVisit[] QueryAutoVisit(string wksId, int afterId, int beforeId);
        List<assembly_status> GetSerialByBarcode(string barcode);
        List<wks_Solidify_Log> GetSolidifyByBarcode(string barcode);
        /// <summary>
        /// endtime is nullable, so a call may leave out the end time; Updated is a long.
        /// </summary>
        string UpdateSolidifyInfo(int id, DateTime? endtime, long Updated);
        /// <summary>
        /// Returns nothing directly; the address and port for the given process code come back
        /// through out parameters.
        /// </summary>
        void GetAllImageTypeaddress(string process_code, out string address, out int port);
        /// <summary>
        /// 获取封装绝缘检测环节的数据
        /// </summary>
        /// <returns></returns>
        el GetELInfo(string serial_nbr, string type);
    }
}
