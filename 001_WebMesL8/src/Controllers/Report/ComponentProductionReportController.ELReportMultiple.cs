/*
 * Handles a POST report query that returns EL and IV test records for many components at once. The
 * caller gives either a newline-separated list of serials or a start/end time window. When only
 * the window is given, the serials are first fetched from EL test data, and the same size checks
 * and lookups then apply. The FTP address for the first EL type becomes the path prefix, and EL
 * and IV results are queried with the same serial string. Under one profile, each IV row is also
 * given its station visit data, and each stage is logged through ApiLog.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Application.Services;
using Apewer;
using System;
using WebMes_L8.Domain.Validator;
using System.Linq;
using Newtonsoft.Json;

namespace WebMes_L8.Controllers.Report
{
    public partial class ComponentProductionReportController : BaseController
    {
        [HttpPost, Route("api/report/getELReportMultiple")]
        public IActionResult GetELInfo([FromBody] GetELReportMultipleModel model)
        {
            ApiLog.Received("api/report/getELReport", "EL查询条件获取:" + Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "");

            // This is time-window mode: no serials are entered but both times are. The serial list
            // is built from EL test data in that range, and the request then continues as a list
            // query.
            if (!string.IsNullOrEmpty(model.inputSerials) == false && !string.IsNullOrEmpty(model.startTime) && !string.IsNullOrEmpty(model.endTime))
            {
                // TimeSpan.Days truncates, so a span of 31 days and 23 hours passes while 32 days
                // is rejected.
                if ((DateTime.Parse(model.endTime) - DateTime.Parse(model.startTime)).Days > 31)
                {
                    return Failure(Lang.KH2(130026, "查询量过大，请缩小查询范围到【{0}】天内", Convert.ToString(31)));
                }

                var inputSerialsValue = _ielTestDataService.GetElSerialMultiple(model.startTime, model.endTime, model.elType);
                model.isList = true;
                model.inputSerials = inputSerialsValue;

                ApiLog.Received("api/report/getELReport", Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "得到查询组件数量" + inputSerialsValue.Split("\n").Count());
            }

            // This is reached only when the serials, the start time and the end time are all
            // empty.
            if (!string.IsNullOrEmpty(model.inputSerials) == false && !string.IsNullOrEmpty(model.startTime) == false && !string.IsNullOrEmpty(model.endTime) == false)
            {
                return Failure(Lang.KH2(80249, "请输入查询条件"));
            }

            var validator = new GetELReportMultipleValidator();
            var result = validator.Validate(model);
            // Validation errors stop the request only when both times are empty, so time-window
            // queries do not fail on them.
            if (!result.IsValid && model.startTime.IsEmpty() && model.endTime.IsEmpty())
            {
                return Failure(result.Errors[0].ErrorMessage);
            }

            // The limit counts newline-separated lines, so 50,000 lines pass and 50,001 lines
            // fail.
            if(model.inputSerials.Split("\n").Count() > 50000)
            {
                return Failure(Lang.KH2(130027, "查询量过大，请缩小查询范围到【{0}】组件内", Convert.ToString(50000)));
            }

            // Only the first EL type selects the FTP server whose address prefixes the returned
            // file paths.
            var ftpSetting = _ielTestDataService.GetFtpSetting(model.elType[0]);
            if (ftpSetting == null)
            {
                return Failure(Lang.KH2(130602, "未获取服务器配置数据，请检查FTPSetting表"));
            }
            string pathPrefix = "ftp://" + ftpSetting.Address;

            //去掉空格、换行、回车
            var modelInputSerials = model.inputSerials.Trim().Replace("\r", "").Replace("\n", "','");

            ReportResponseModel reportResult = new ReportResponseModel();
            reportResult.pathPrefix = pathPrefix;

            // modelInputSerials is trimmed, has carriage returns removed and joins its lines with
            // ','. For example, "A\r\nB" becomes A','B, ready to sit inside surrounding quotes as
            // a list.
            var result_el = _componentProductionReportService.GetELInforMultiple(model.elType, model.elSource, model.isList, modelInputSerials, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid, model.matchPrefix);
            reportResult.ELlist = result_el.ToList();

            ApiLog.Received("api/report/getELReport", Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "得到EL查询结果数量:" + reportResult.ELlist.Count());

            var result_iv = _componentProductionReportService.GetIVInfoMultiple(model.isList, modelInputSerials, model.barcodeType, model.isDelegate, model.isIVMore, model.startTime, model.endTime, model.elType,model.matchPrefix);

            // Under the melrato profile, each IV row gets its visit date and station description
            // from a lookup keyed by serial_nbr. Rows with no match get empty strings.
            if (Config.Profile == "melrato" && result_iv.Count > 0)
            {
                var serialNbr = string.Join("','", result_iv.Select(x => x.serial_nbr));
                var result_wks_cy = _ielTestDataService.GetWksCySerial(serialNbr);
                foreach (var item in result_iv)
                {
                    if (result_wks_cy.Count != 0)
                    {
                        item.cydate = result_wks_cy.Find(x => x.serial_nbr == item.serial_nbr) == null ? "" : result_wks_cy.Find(x => x.serial_nbr == item.serial_nbr).wks_visit_date;
                        item.wks_desc = result_wks_cy.Find(x => x.serial_nbr == item.serial_nbr) == null ? "" : result_wks_cy.Find(x => x.serial_nbr == item.serial_nbr).wks_desc;
                    }
                }
            }

            reportResult.IVlist = result_iv;

            ApiLog.Received("api/report/getELReport", Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "得到IV查询结果数量:" + reportResult.IVlist.Count());

            return Success(reportResult);
        }

    }
}
