/*
 * Exposes three POST endpoints: one that releases a module, and the searchBigBad and
 * searchSmallBad lookups. The release path re-parses the posted body as JSON and stamps fixed
 * status fields onto its releaseInfo object. It then looks up the final grade from the module and
 * exterior grade and hands the enriched object to the service to persist. The lookups return the
 * service's lists as JSON.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AutoMapper;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IInspection;

namespace WebMes_L8.Controllers.Inspection
{
    /// <summary>
    /// 质检平板API控制器
    /// </summary>
    public partial class QualityPDAController : BaseController
    {
        [HttpPost, Route("api/release/release")]
        public IActionResult release(dynamic para)
        {
            // The body is turned into a string and re-parsed so its members can be read by name at
            // runtime.
            dynamic json = JsonConvert.DeserializeObject(Convert.ToString(para));
            string module = json.releaseInfo.module;
            dynamic releaseInfo = json.releaseInfo;
            // These assignments overwrite any values the client sent for the same fields.
            releaseInfo.serial_status = "G";
            releaseInfo.create_time = DateTime.Now;
            releaseInfo.visit_type = "RL";
            releaseInfo.operators = "";
            releaseInfo.wks_id = "QC";
            string exteriorGrade = releaseInfo.exteriorGrade;
            List<dynamic> data = _qualityPDAService.JudgeFinalGrade(module, exteriorGrade);
            // With no grade row, nothing is released and the message names the module.
            if(data.Count == 0)
            {
                return new JsonResult(new { state = "fail", msg = "组件" + module + "未找到最终等级"});
            }
            // Only the first row is used if several match.
            releaseInfo.finalGrade = data[0].final_grade;
            dynamic rowCount = _qualityPDAService.Release(module, releaseInfo);
            // The batch writes three rows (status, grades, release record); any other count is returned
            // as a plain fail.
            if(rowCount == 3) {
                return new JsonResult(new { state = "success" });
            } else {
                return new JsonResult(new { state = "fail" });
            }
        }

        [HttpPost, Route("api/searchBigBad/searchBigBad")]
        public IActionResult searchBigBad()
        {
            List<object> data = _qualityPDAService.searchBigBad();
            return new JsonResult(data);
        }

        [HttpPost, Route("api/searchSmallBad/searchSmallBad")]
        public IActionResult searchSmallBad(dynamic para)
        {
            dynamic json = JsonConvert.DeserializeObject(Convert.ToString(para));
            // The value is read from the posted JSON and passed to the service as it stands.
            string BigBad = json.BigBad;
            List<object> data = _qualityPDAService.searchSmallBad(BigBad);
            return new JsonResult(data);
        }
    }
}
