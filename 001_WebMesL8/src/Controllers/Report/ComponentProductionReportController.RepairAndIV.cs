/*
 * Serves four report endpoints for repair and IV lookups. Each turns the request's
 * newline-separated serial list into a comma-joined, quote-separated fragment and passes it, with
 * the request's other filters, to the report service. The result is then wrapped with Success or
 * Failure. The EL lookup adds an FTP address prefix and numbers visits from newest to oldest. The
 * IV lookup can fill in the serial list from a date range first. The export writes the IV rows
 * into a dated folder under the application base directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;

namespace WebMes_L8.Controllers.Report
{

    public partial class ComponentProductionReportController : BaseController

    {
        [HttpPost, Route("api/report/GetElInfoInRepair")]
        public IActionResult GetElInfoInRepair(GetELReportModel model)
        {
            // The FTP setting is picked by the requested EL type. Without it no path prefix can be
            // built, so the request fails before any query runs.
            var ftpseting= _ielTestDataService.GetFtpSetting(model.elType);
            if (ftpseting == null)
            {
                return Failure("未获取服务器配置数据，请检查FTPSetting表");
            }

            
            var path =   "ftp://"+ftpseting.Address ;
            // Carriage returns are removed and each line break becomes "','", so "A1\r\nB2"
            // becomes "A1','B2". The outermost quotes are not added here.
            var quotedSerials = model.inputSerials.Trim().Replace("\r","").Replace("\n","','");
            var report = new RepairElModel();
             report.pathPrefix= path;

            var list = _componentProductionReportService.GetELInfor(model.elType, model.elSource, model.isList, quotedSerials,
                model.barcodeType, model.isDelegate,model.startTime,model.endTime,model.wksid);
            // Rows are copied into ELInfos and sorted by visit date with the latest first, so the
            // numbering below counts down from the newest visit.
            report.ELlist = list.Select(x => new ELInfos
            {
                serial_nbr = x.serial_nbr,
                wks_id = x.wks_id,
                wks_visit_date = x.wks_visit_date,
                el_grade = x.el_grade,
                process_code = x.process_code,
                el_path = x.el_path,
                pallet_nbr = x.pallet_nbr,
                container_nbr = x.container_nbr
            }).OrderByDescending(x => x.wks_visit_date).ToList();

            if(report.ELlist.Count>0)
            {
                 var index = 0;
                report.ELlist.ForEach(item =>
                {
                    // The label is Count minus position. With three rows, the newest (index 0)
                    // gets 第3次 and the oldest (index 2) gets 第1次.
                    item.Times = string.Format("第{0}次", report.ELlist.Count-index);
                    index++;
                });
            }


            return Success(report);
        }

        [HttpPost, Route("api/report/GetElSiteList")]
        public IActionResult GetElSiteList(GetELSiteModel model)
        {
            try {
                // Any service exception is logged, and the caller gets a generic localized failure
                // message instead.
                var grades = _componentProductionReportService.GetElSiteList(model);
                return Success(grades);
            }catch(Exception ex) {
                _logger.LogError(ex, ex.Message);
                return Failure(Lang.KH2(130598, "获取异常"));
            }
        }

        /// <summary>
        /// 获取IV结果列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/report/getIVReport")]
        public IActionResult GetIVInfo(GetELReportModel model)
        {
            ApiLog.Received("api/report/getIVReport", Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "");
            // Date-range mode applies only when no serials were entered and both bounds are
            // present.
            if (string.IsNullOrEmpty(model.inputSerials) && !string.IsNullOrEmpty(model.startTime) && !string.IsNullOrEmpty(model.endTime))
            {
                var start = DateTime.Parse(model.startTime);
                // The check below compares whole days. A span of 7 days 23 hours has Days = 7, so
                // it is still accepted.
                var end = DateTime.Parse(model.endTime);
                //条数太多 只允许查询7天 （一周）
                if ((end - start).Days > 7)
                {
                    return Failure(Lang.KH2(130747, "查询时间间隔不能大于7天"));
                }
                // Serials found in the range replace the empty input and isList is forced on, so
                // the rest of the method runs as if the user had pasted that list. The logged
                // count is the number of lines.
                var elSerials = _ielTestDataService.GetElSerial(model.startTime, model.endTime, model.elType);
                model.isList = true;
                model.inputSerials = elSerials;
                ApiLog.Received("api/report/getIVReport", Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "得到查询组件数量" + elSerials.Split("\n").Count().ToString());
            }
            // Validation runs after the range fill, so it checks the filled-in serial list. Only
            // the first error message is returned.
            var validationResult = new GetELReportModelValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            var quotedSerials = model.inputSerials.Trim().Replace("\r", "").Replace("\n", "','");
            var report = new ReportResponseModel();
            var list = _componentProductionReportService.GetIVInfo(model.isList, quotedSerials,
                model.barcodeType, model.isDelegate,model.isIVMore,model.startTime,model.endTime,model.elType);
            report.IVlist = list;
               ApiLog.Received("mes/lot/getIVReport", Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "得到IV查询结果数量:" + report.IVlist.Count().ToString());

            return Success(report);
        }

        /// <summary>
        /// 导出IV结果
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/report/IVReportDown")]
        public IActionResult GetIVInfoDown(GetELReportModel model)
        {
            var validationResult = new GetELReportModelValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            var quotedSerials = model.inputSerials.Trim().Replace("\r", "").Replace("\n", "','");
           

            // The folder name includes today's date, so all exports on the same day share one
            // folder. It is created only when missing.
            string exportPath = AppDomain.CurrentDomain.BaseDirectory + "IV_" + DateTime.Now.ToString("yyyy-MM-dd");
            if (!Directory.Exists(exportPath))
            {
                Directory.CreateDirectory(exportPath);
            }
            //生成excel
            var excelModel = _componentProductionReportService.GetIVInfo(model.isList, quotedSerials,
                model.barcodeType, model.isDelegate, model.isIVMore, model.startTime, model.endTime, model.elType);
            // The service's dynamic rows are mapped to IVData so ExportExcel gets typed rows.
            var list = new BaseService<IVData>().ConvertDynamicToDto(excelModel);
            // The header is a single comma-joined string of localized column titles, passed to
            // ExportExcel together with the rows.
            string headerName = string.Join(",", Lang.KH2(20254, "组件序列号"), Lang.KH2(40181, "托盘号"), Lang.KH2(50179, "报检单号"), Lang.KH2(60075, "柜号"), Lang.KH2(90103, "站点"), Lang.KH2(70010, "测试时间"), Lang.KH2(40532, "Pmax"), Lang.KH2(40904, "IPM"), Lang.KH2(40903, "VPM"), Lang.KH2(40902, "ISC"), Lang.KH2(40901, "VOC"), Lang.KH2(40905, "FF"), Lang.KH2(40628, "订单号"), Lang.KH2(50034, "EL等级"), Lang.KH2(50187, "组件等级"), Lang.KH2(70011, "组件温度"));
            // An empty result returns a failure, but by this point the dated folder may already
            // have been created.
            if (list.Count == 0)
            {
                return Failure(Lang.KH2(130746, "未查到数据"));
            }
            // ExportExcel also receives the quoted serial fragment, and its return value is sent
            // back as the success payload.
            var result = ExportExcel(list, exportPath, quotedSerials, headerName);

            return Success(result);
        }
    }
}
