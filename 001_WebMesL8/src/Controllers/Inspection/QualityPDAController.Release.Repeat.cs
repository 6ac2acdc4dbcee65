/*
 * Exposes three POST endpoints that hand JSON request bodies to the inspection service and return
 * its results as JSON. The release endpoint takes the module record from releaseInfo and stamps
 * fixed status fields on it. It then asks the service for a final grade from the module number and
 * exterior grade, and saves the record only if a grade is found. The grade lookup must come before
 * Release because its result is written into the record that Release receives. The defect
 * endpoints return the service's lists unchanged, with the minor list filtered by the BigBad
 * value.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IInspection;

namespace WebMes_L8.Controllers.Inspection
{
    [ApiController]
    public class QualityPDAController : BaseController
    {
        private IQualityPDAService _qualityPDAService;

        [HttpPost]
        [Route("api/release/release")]
        public IActionResult release(dynamic para)
        {
            // Converting the dynamic body to a string and parsing it again gives an object whose
            // properties can be read and set dynamically. The assignments below add or overwrite
            // properties on releaseInfo, and that object is what gets passed to Release.
            var json = JsonConvert.DeserializeObject(Convert.ToString(para));
            string moduleNo = json.releaseInfo.module;
            var module = json.releaseInfo;
            module.serial_status = "G";
            module.create_time = DateTime.Now;
            module.visit_type = "RL";
            module.operators = "";
            module.wks_id = "QC";
            string exteriorGrade = module.exteriorGrade;
            // An empty list means no grade was found; when several rows come back, only the first
            // row's final_grade is used.
            List<dynamic> finalGrade = _qualityPDAService.JudgeFinalGrade(moduleNo, exteriorGrade);
            if (finalGrade.Count == 0)
            {
                // The message names the module number so the operator can see which module failed.
                var ex = new { result = "fail", message = "组件" + moduleNo + "未找到最终等级" };
                return new JsonResult(ex);
            }
            module.finalGrade = finalGrade[0].final_grade;
            var res = _qualityPDAService.Release(moduleNo, module);

            // Any return value other than 1 is reported as a plain failure with no message.
            if (res == 1)
            {
                var m = new { result = "success" };
                return new JsonResult(m);
            }
            else
            {
                var m = new { result = "fail" };
                return new JsonResult(m);
            }
        }

        [HttpPost]
        [Route("api/searchBigBad/searchBigBad")]
        public IActionResult searchBigBad()
        {
            var res = _qualityPDAService.searchBigBad();
            return new JsonResult(res);
        }

        [HttpPost]
        [Route("api/searchSmallBad/searchSmallBad")]
        public IActionResult searchSmallBad(dynamic para)
        {
            var json = JsonConvert.DeserializeObject(Convert.ToString(para));
            string BigBad = json.BigBad;
            var res = _qualityPDAService.searchSmallBad(BigBad);
            return new JsonResult(res);
        }
    }
}
