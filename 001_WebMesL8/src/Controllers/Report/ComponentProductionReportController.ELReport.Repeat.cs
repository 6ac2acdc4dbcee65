using Microsoft.AspNetCore.Mvc;
using NLog;
using System;
using System.Linq;
using FluentValidation;
using WebMes_L8.Domain;
using WebMes_L8.Domain.Validator;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Application.Service;
using WebMes_L8.Core.IDbRepository;

namespace WebMes_L8.Controllers.Report
{
    /// <summary>
    /// 组件生产报表
    /// </summary> 
    public partial class ComponentProductionReportController : BaseController
    {
        /// <summary>
        /// EL信息查询
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/report/getELReport")]
        public IActionResult GetELInfo(GetELReportModel model)
        {
            ApiLog.Received("api/report/getELReport", "EL查询条件获取:" + JsonConvert.SerializeObject(model), source: "1");
            //时间段查询，分解纯Serial查询
            if (string.IsNullOrEmpty(model.inputSerials) && !string.IsNullOrEmpty(model.startTime) && !string.IsNullOrEmpty(model.endTime))
            {
                DateTime startTime = DateTime.Parse(model.startTime);
                DateTime endTime = DateTime.Parse(model.endTime);
                // Days is the whole-day part of the span, so a range of 31 days and 23 hours still
                // passes the check below.
                double days = endTime.Subtract(startTime).Days;
                if (days > 31)
                {
                    return Failure(Lang.KH2(130026L, "查询量过大，请缩小查询范围到【{0}】天内", Convert.ToString(31)));
                }

              // Turns a date-only query into a serial query: the fetched serials replace
              // inputSerials, and isList is set so the later queries treat the input as a list.
              string serial= _ielTestDataService.GetElSerial(model.startTime, model.endTime, model.elType);
                model.isList = true;
                model.inputSerials = serial;
                ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), source: "1", sSql: "得到查询组件数量" + serial.Split("\n").Count().ToString());
            }
            // Reached when no serials were given and at least one of the two times is missing.
            if (string.IsNullOrEmpty(model.inputSerials) && (string.IsNullOrEmpty(model.startTime) || string.IsNullOrEmpty(model.endTime)))
            {
                return Failure(Lang.KH2(80249L, "请输入查询条件"));
            }
            var validtor = new GetELReportModelValidator();
            var valResult = validtor.Validate(model);
            // Validation errors are reported only when both times are empty, so date-range queries
            // skip the validator's result.
            if (!valResult.IsValid && model.startTime.IsEmpty() && model.endTime.IsEmpty())
            {
                return Failure(valResult.Errors[0].ErrorMessage);
            }

            // Counts newline-separated entries, so a trailing newline adds one to the count.
            if (model.inputSerials.Split("\n").Count() > 50000)
            {
                return Failure(Lang.KH2(130027L, "查询量过大，请缩小查询范围到【{0}】组件内", Convert.ToString(50000)));
            }
            //获取FTP
            var configObj = _ielTestDataService.GetFtpSetting(model.elType);
            if (configObj == null)
            { 
                return Failure(Lang.KH2(130602L, "未获取服务器配置数据，请检查FTPSetting表"));
            }
            string pathPrefix = "ftp://" + configObj.Address;
            //begin 查询只含序列号的EL 
            var serials = model.inputSerials.Trim().Replace("'", "''").Replace("\r", "").Replace("\n", "','");
            
            var result = new ReportResponseModel();
            result.pathPrefix = pathPrefix;
            // serials is a quoted, comma-joined list: single quotes are doubled and each newline
            // becomes ','. For example, "A\r\nB" becomes A','B.
            var lst = _componentProductionReportService.GetELInfor(model.elType,model.elSource, model.isList, serials,
                model.barcodeType, model.isDelegate, model.startTime, model.endTime,model.wksid);
            result.ELlist = lst.ToList();
            ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), source: "1", sSql: "得到EL查询结果数量:" + result.ELlist.Count().ToString());
            var IVlist= _componentProductionReportService.GetIVInfo(model.isList, serials, model.barcodeType,
            model.isDelegate, model.isIVMore, model.startTime, model.endTime,model.elType);
            if (Config.Profile == "melrato" && IVlist.Count > 0)
            {
                // Builds the same ','-joined form from the IV results' own serial numbers.
                var findSerial = string.Join("','",IVlist.Select(x => x.serial_nbr));
                var dt= _ielTestDataService.GetWksCySerial(findSerial);
                foreach (var item in IVlist)
                {
                    // When the lookup returns no rows, cydate and wks_desc are left as they were
                    // rather than set to empty.
                    if(dt.Count>0)
                    {
                        // A serial with no matching row gets an empty string; otherwise the first
                        // matching row supplies the value.
                        item.cydate = (dt.Find(x => x.serial_nbr == item.serial_nbr) == null) ? "" : dt.Find(x => x.serial_nbr == item.serial_nbr).wks_visit_date;
                        item.wks_desc = (dt.Find(x => x.serial_nbr == item.serial_nbr) == null) ? "" : dt.Find(x => x.serial_nbr == item.serial_nbr).wks_desc;
                    }
                    
                }
            }
            result.IVlist = IVlist;
            //end 查询只含序列号的EL

            ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), source: "1", sSql: "得到IV查询结果数量:" + result.IVlist.Count().ToString());
            return Success(result);
        }
    }
}
