/*
 * Serves repair-time EL image lookups, EL site history and IV test results, and exports the IV
 * results to Excel. Each action first turns the newline-separated serial list from the request
 * into one string joined by ',' before passing it to the report service. The IV query and the IV
 * export both check the request with GetELReportModelValidator and return only the first error.
 * The IV query can also build its serial list from a date range of at most seven days, and does
 * this before validation runs.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.Report
{
    /// <summary>
    /// 元件生产报表
    /// </summary>
    [ApiController]
    public partial class ComponentProductionReportController : BaseController
    {
        #region EL、隐裂、红蓝光、功率图片组件下维修查询
        /// <summary>
        /// EL、IV维修查询
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/report/GetElInfoInRepair")]
        public IActionResult GetElInfoInRepair(GetELReportModel model)
        {
            // The FTP setting is looked up by elType. A null result ends the request before any
            // report query runs.
            dynamic ftp = _ielTestDataService.GetFtpSetting(model.elType);//图片所在服务器
            if (ftp == null) { return Failure("未获取服务器配置数据，请检查FTPSetting表"); }
            string path = @"ftp://" + ftp.Address;//ftp路径
            // Trim drops the trailing newline so no empty item is left. Each \r is removed and
            // each \n becomes ',', so "A\r\nB\r\n" becomes "A','B".
            string serials = model.inputSerials.Trim().Replace("\r", "").Replace("\n", "','");
            RepairElModel report = new RepairElModel();
            report.pathPrefix = path;

            var EL = _componentProductionReportService.GetELInfor(model.elType, model.elSource, model.isList, serials, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid);
            // Only the needed fields are copied into ELInfos. The list is sorted newest visit
            // first, and the Times labels below depend on this order.
            report.ELlist = EL.Select(x => new ELInfos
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

            if (report.ELlist.Count > 0)
            {
                int i = 0;
                // Labels count down from the newest row. With 3 rows, the newest gets 第3次 and the
                // oldest 第1次. The captured counter i goes up once per item.
                report.ELlist.ForEach(item => { item.Times = string.Format("第{0}次", (report.ELlist.Count - i)); i++; });
            };
            return Success(report);
        }
        #endregion

        #region 查询EL历史维修报告站点
        /// <summary>
        /// 查询EL历史维修报告站点
        /// </summary>
        /// <param name="model">条件</param>
        /// <returns> new Result
        /// <para>data:查找到的数据</para>
        /// </returns>
        [HttpPost, Route("api/report/GetElSiteList")]
        public IActionResult GetElSiteList(GetELSiteModel model)
        {
            try
            {
                // Any exception from the service is logged and returned as a generic failure
                // instead of being thrown to the caller.
                var EL = _componentProductionReportService.GetElSiteList(model);
                return Success(EL);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(Lang.KH2(130598, "获取异常"));
            }
        }

        #endregion

        #region IV测试报告
        /// <summary>
        /// IV测试报告
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/report/getIVReport")]
        public IActionResult GetIVInfo(GetELReportModel model)
        {
            ApiLog.Received("api/report/getIVReport", JsonConvert.SerializeObject(model), "1", "");
            // The serial list comes from the date range only when no serials were typed and both
            // times are present.
            if (string.IsNullOrEmpty(model.inputSerials) && !string.IsNullOrEmpty(model.startTime) && !string.IsNullOrEmpty(model.endTime))
            {
                DateTime d = DateTime.Parse(model.startTime);
                // TimeSpan.Days counts whole days, so a span of 7 days 23 hours still passes.
                // DateTime.Parse throws on text it cannot read, and that is not caught here.
                if ((DateTime.Parse(model.endTime) - d).Days > 7)
                {
                    return Failure(Lang.KH2(130747, "查询时间间隔不能大于7天"));
                }
                string serials = _ielTestDataService.GetElSerial(model.startTime, model.endTime, model.elType);
                // isList is set to true because the serials now come from the date-range lookup.
                model.isList = true;
                model.inputSerials = serials;
                // The logged count is the number of lines in the fetched serial string.
                ApiLog.Received("api/report/getIVReport", JsonConvert.SerializeObject(model), "1", "得到查询组件数量" + serials.Split("\n").Count().ToString());
            }
            // Validation runs after the date-range fill, so a request that only gives dates is
            // checked against the serials it was given.
            var validator = new GetELReportModelValidator();
            ValidationResult results = validator.Validate(model);
            if (!results.IsValid)
            {
                return Failure(results.Errors[0].ErrorMessage);
            }

            string serials2 = model.inputSerials.Trim().Replace("\r", "").Replace("\n", "','");
            ReportResponseModel report = new ReportResponseModel();
            List<object> res = _componentProductionReportService.GetIVInfo(model.isList, serials2, model.barcodeType, model.isDelegate, model.isIVMore, model.startTime, model.endTime, model.elType);
            report.IVlist = res;
            ApiLog.Received("mes/lot/getIVReport", JsonConvert.SerializeObject(model), "1", "得到IV查询结果数量:" + ((List<object>)report.IVlist).Count().ToString());
            return Success(report);
        }
        #endregion

        #region IV测试报告 导出
        /// <summary>
        /// IV测试报告 导出
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/report/IVReportDown")]
        public IActionResult GetIVInfoDown(GetELReportModel model)
        {
            var validator = new GetELReportModelValidator();
            ValidationResult results = validator.Validate(model);
            if (!results.IsValid)
            {
                return Failure(results.Errors[0].ErrorMessage);
            }

            string serials = model.inputSerials.Trim().Replace("\r", "").Replace("\n", "','");

            // Output goes to a folder under the app base directory named IV_ plus today's date in
            // yyyy-MM-dd form, so there is one folder per day. The folder is created if it is
            // missing.
            string appXlsxPath = AppDomain.CurrentDomain.BaseDirectory + "IV_" + DateTime.Now.ToString("yyyy-MM-dd");
            if (!Directory.Exists(appXlsxPath))
            {
                Directory.CreateDirectory(appXlsxPath);
            }

            List<object> res = _componentProductionReportService.GetIVInfo(model.isList, serials, model.barcodeType, model.isDelegate, model.isIVMore, model.startTime, model.endTime, model.elType);
            // The dynamic rows from the service are turned into typed IVData objects for the
            // export.
            BaseService<IVData> _baseService = new BaseService<IVData>();
            var resultInfo = _baseService.ConvertDynamicToDto(res);

            // Localized header labels are joined in column order with no separator and passed to
            // ExportExcel as firstRow.
            string firstRow = Lang.KH2(20254, "组件序列号") + Lang.KH2(40181, "托盘号") + Lang.KH2(50179, "报检单号") + Lang.KH2(60075, "柜号") + Lang.KH2(90103, "站点") + Lang.KH2(70010, "测试时间") + Lang.KH2(40532, "Pmax") + Lang.KH2(40904, "IPM") + Lang.KH2(40903, "VPM") + Lang.KH2(40902, "ISC") +
                Lang.KH2(40901, "VOC") + Lang.KH2(40905, "FF") + Lang.KH2(40628, "订单号") + Lang.KH2(50034, "EL等级") + Lang.KH2(50187, "组件等级") + Lang.KH2(70011, "组件温度");

            // This check comes after the folder is created, so an empty result still leaves the
            // day's folder behind.
            if (resultInfo.Count == 0)
            {
                return Failure(Lang.KH2(130746, "未查到数据"));
            }

            // The typed rows, folder, serial string and header go to ExportExcel, and the file it
            // returns is wrapped in Success.
            FileContentResult res2 = ExportExcel(resultInfo, appXlsxPath, serials, firstRow);

            return Success(res2);
        }
        #endregion
    }
}
