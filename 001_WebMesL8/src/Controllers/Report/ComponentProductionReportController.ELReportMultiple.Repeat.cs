using Apewer.Source;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using NLog;
using WebMes_L8.Domain.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Interfaces.Report;
using WebMes_L8.Core;
using WebMes_L8.Domain.Interfaces.Repository.Admin;
using WebMes_L8.Domain.Interfaces.Services;
using OfficeOpenXml;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Core.Helpers;

namespace WebMes_L8.Controllers.Report
{
    public partial class ComponentProductionReportController : BaseController
    {
        /// <summary>
        /// 获取EL信息
        /// </summary>
        [HttpPost]
        [Route("api/report/getELReportMultiple")]
        public IActionResult GetELInfo(GetELReportMultipleModel model)
        {
            ApiLog.Received("api/report/getELReport", "EL查询条件获取:" + JsonConvert.SerializeObject(model), "1", "");

            // Without typed serials but with both dates, the range is turned into a
            // newline-separated serial list and isList is set, so the later steps treat it like
            // typed input.
            if (string.IsNullOrEmpty(model.inputSerials) && !string.IsNullOrEmpty(model.startTime) && !string.IsNullOrEmpty(model.endTime))
            {
                // Only whole days count: a span of 31 days and 23 hours has Days equal to 31 and
                // passes, while 32 days is rejected.
                if ((DateTime.Parse(model.endTime) - DateTime.Parse(model.startTime)).Days > 31)
                {
                    return Failure(Lang.KH2(130026, "查询量过大，请缩小查询范围到【{0}】天内", Convert.ToString(31)));
                }

                string Elserialbatch = _ielTestDataService.GetElSerialMultiple(model.startTime, model.endTime, model.elType);


                model.isList = true;
                model.inputSerials = Elserialbatch;
                ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), "1", "得到查询组件数量" + Elserialbatch.Split("\n").Count());
            }

            if (string.IsNullOrEmpty(model.inputSerials) && string.IsNullOrEmpty(model.startTime) && string.IsNullOrEmpty(model.endTime))
            {
                return Failure(Lang.KH2(80249, "请输入查询条件"));
            }

            ValidationResult validation = new GetELReportMultipleValidator().Validate(model);
            // Validation errors are returned only when both dates are empty, so a request with a
            // date range goes on even if validation failed.
            if (!validation.IsValid)
            {
                if (model.startTime.IsEmpty() && model.endTime.IsEmpty())
                {
                    return Failure(validation.Errors[0].ErrorMessage);
                }
            }

            // Counts newline-separated entries, so a trailing newline adds one to the count.
            if (model.inputSerials.Split("\n").Count() > 50000)
            {
                return Failure(Lang.KH2(130027, "查询量过大，请缩小查询范围到【{0}】组件内", Convert.ToString(50000)));
            }

            // Only the first entry of elType chooses the FTP setting, and that setting's address
            // becomes the path prefix for every EL row.
            var setting = _ielTestDataService.GetFtpSetting(model.elType[0]);
            if (setting == null)
            {
                return Failure(Lang.KH2(130602, "未获取服务器配置数据，请检查FTPSetting表"));
            }
            string PathPrefix = "ftp://" + setting.Address;

            var data = "";
            // For example, input "A\r\nB'C" becomes A','B''C: each single quote is doubled and the
            // lines are joined with quote-comma-quote.
            data = model.inputSerials.Trim().Replace("'", "''").Replace("\r", "").Replace("\n", "','");

            ReportResponseModel result = new ReportResponseModel();
            result.pathPrefix = PathPrefix;
            var EL = _componentProductionReportService.GetELInforMultiple(model.elType, model.elSource, model.isList, data, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid, model.matchPrefix);

            result.ELlist = EL.ToList();
            ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), "1", "得到EL查询结果数量:" + result.ELlist.Count());


            var IV = _componentProductionReportService.GetIVInfoMultiple(model.isList, data, model.barcodeType, model.isDelegate, model.isIVMore, model.startTime, model.endTime, model.elType, model.matchPrefix);
            if (Config.Profile == "melrato")
            {
                if (IV.Count > 0)
                {
                    // Builds the same quoted form from the IV serials, so the station lookup
                    // covers only serials that have IV rows.
                    var IVserial = string.Join("','", IV.Select(x => { return x.serial_nbr?.Replace("'", "''"); }));
                    var wcyTime = _ielTestDataService.GetWksCySerial(IVserial);
                    if (wcyTime.Count != 0)
                    {
                        foreach (var item in IV)
                        {
                            // An IV row with no matching station record gets empty strings for
                            // cydate and wks_desc rather than null.
                            item.cydate = wcyTime.Find(x => x.serial_nbr == item.serial_nbr) == null ? "" : wcyTime.Find(x => x.serial_nbr == item.serial_nbr).wks_visit_date;
                            item.wks_desc = wcyTime.Find(x => x.serial_nbr == item.serial_nbr) == null ? "" : wcyTime.Find(x => x.serial_nbr == item.serial_nbr).wks_desc;
                        }
                    }
                }
            }

            result.IVlist = IV;
            ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), "1", "得到IV查询结果数量:" + ((List<object>)result.IVlist).Count());
            return Success(result);
        }
    }
}
