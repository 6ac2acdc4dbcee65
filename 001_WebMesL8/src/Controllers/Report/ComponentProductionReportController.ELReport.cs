using Apewer;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using FluentValidation.Results;

namespace WebMes_L8.Controllers.Report
{
    public partial class ComponentProductionReportController : BaseController
    {
        /// <summary>
        /// 获取EL电致发光数据
        /// </summary>
        [HttpPost]
        [Route("api/report/getELReport")]
        public IActionResult GetELInfo(GetELReportModel model)
        {
            //记录请求接口参数
            ApiLog.Received("api/report/getELReport", "EL查询条件获取:" + JsonConvert.SerializeObject(model), "1", "");
            string inputSerials = "";
            if (string.IsNullOrEmpty(model.inputSerials) && !string.IsNullOrEmpty(model.startTime) && !string.IsNullOrEmpty(model.endTime))
            {
                // DateTime.Parse throws on text it cannot read, so a malformed startTime or
                // endTime fails here rather than returning a Failure message.
                var startTime = DateTime.Parse(model.startTime);
                // Days is the whole-day part of the difference and drops any remainder, so a span
                // of 31 days 23 hours gives 31 and passes, while 32 days is rejected.
                var overTime = (DateTime.Parse(model.endTime)-startTime).Days; 
                if (overTime > 31)
                {
                    return Failure(Lang.KH2(130026, "查询量过大，请缩小查询范围到【{0}】天内", new[] { Convert.ToString(31) }));
                }
                inputSerials = _ielTestDataService.GetElSerial(model.startTime, model.endTime,model.elType);
                // The serials now come from the lookup, so the list flag is forced on no matter
                // what the client sent.
                model.isList = true;
                model.inputSerials = inputSerials;
                ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), "1", "得到查询组件数量" + inputSerials.Split("\n").Count().ToString());

            }
            // This is reached with no serials only when at least one time is missing, so there is
            // nothing to query by.
            if (string.IsNullOrEmpty(model.inputSerials) && (string.IsNullOrEmpty(model.startTime) || string.IsNullOrEmpty(model.endTime)))
            {
                return Failure(Lang.KH2(80249, "请输入查询条件"));
            }
            GetELReportModelValidator validator = new GetELReportModelValidator();
            ValidationResult result = validator.Validate(model);
            // Validation errors stop the request only when both times are empty, that is for pure
            // serial input, and only the first error message is returned.
            if (!result.IsValid && model.startTime.IsEmpty() && model.endTime.IsEmpty())
            {
                return Failure(result.Errors[0].ErrorMessage);
            }
            // Each newline starts one more element, so a trailing newline counts as an extra
            // serial. For example, "A\nB\n" counts 3.
            if (model.inputSerials.Split("\n").Count() > 50000)
            {
                return Failure(Lang.KH2(130027, "查询量过大，请缩小查询范围到【{0}】组件内",new[] { Convert.ToString(50000) }));
            }
            var ftp = _ielTestDataService.GetFtpSetting(model.elType);
            if (ftp == null)
            {
                return Failure(Lang.KH2(130602, "未获取服务器配置数据，请检查FTPSetting表"));
            }
            string pathPrefix = "ftp://" + ftp.Address;
            // For example, "A\r\nB" becomes "A','B". Only the inner separators are added here, not
            // the outer quotes.
            string itemsToFind = model.inputSerials.Trim().Replace("\r", "").Replace("\n", "','");
            ReportResponseModel reportResponseModel = new ReportResponseModel();
            reportResponseModel.pathPrefix = pathPrefix;
            var elQuery = (model.elType, model.elSource, model.isList, itemsToFind, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid);
            // A value tuple is copied by value, so elQueryCopy.wksid is the same wksid held in
            // elQuery.
            var elQueryCopy = elQuery;
            ELData[] ELdata = _componentProductionReportService.GetELInfor(elQuery.elType, elQuery.elSource, elQuery.isList, elQuery.itemsToFind, elQuery.barcodeType, elQuery.isDelegate, elQuery.startTime, elQuery.endTime,elQueryCopy.wksid);
            reportResponseModel.ELlist = ELdata.ToList();
            ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), "1", "得到EL查询结果数量:" + reportResponseModel.ELlist.Count().ToString());
            //IV查询结果
            var IVData = _componentProductionReportService.GetIVInfo(
                model.isList,
                itemsToFind,
                model.barcodeType,
                model.isDelegate,
                model.isIVMore,
                model.startTime,
                model.endTime,
                model.elType
                );
            //特殊需求，添加CY终验时间、退库时间和道次据点完成时间
            if (Config.Profile == "浙江泰能" && IVData.Count > 0)
            {
                // The IV serials are joined with the same separator as the input list, for the CY
                // and workstation lookup.
                string cy_serial = string.Join("','", IVData.Select(x => x.serial_nbr));
                List<dynamic> WksCy = _ielTestDataService.GetWksCySerial(cy_serial);
                foreach (var item in IVData)
                {
                    // When the lookup returns nothing, cydate and wks_desc are left as the IV
                    // query set them.
                    if (WksCy.Count !=0)
                    {
                        // An IV row with no matching lookup row gets empty strings for both
                        // fields.
                        item.cydate = WksCy.Find(x => x.serial_nbr == item.serial_nbr) == null ? "" : WksCy.Find(x => x.serial_nbr == item.serial_nbr).wks_visit_date;
                        item.wks_desc = WksCy.Find(x => x.serial_nbr == item.serial_nbr) == null ? "" : WksCy.Find(x => x.serial_nbr == item.serial_nbr).wks_desc;
                    }
                }
            }           
            reportResponseModel.IVlist = IVData;
           
            ApiLog.Received("api/report/getELReport", JsonConvert.SerializeObject(model), "1", "得到IV查询结果数量:" + reportResponseModel.IVlist.Count().ToString());
            // The response holds pathPrefix, ELlist and IVlist.
            return Success(reportResponseModel);
            


        }
    }
}
