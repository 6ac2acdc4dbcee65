/*
 * Accepts a posted hold request, parses it as dynamic JSON, sets fixed values on its holdInfo
 * object and passes the module and that object to the quality service, answering success only when
 * the service returns 1.
 */
using Newtonsoft.Json;
using System;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Application.Services.IService.IInspection;


namespace WebMes_L8.Controllers.Inspection
{
    public partial class QualityPDAController : BaseController
    {
        [HttpPost]
        [Route("api/holds/holds")]
        public IActionResult holds(object para)
        {
            // Parsing to dynamic lets holdInfo's fields be read and overwritten by name.
            dynamic data = JsonConvert.DeserializeObject(Convert.ToString(para));
            string module = data.holdInfo.module;
            dynamic holdInfo = data.holdInfo;
            holdInfo.serial_status = "H";
            holdInfo.create_time = DateTime.Now;
            holdInfo.visit_type = "H";
            holdInfo.operators = "";
            holdInfo.wks_id = "QC";
            var result = _qualityPDAService.holds(module, holdInfo);
            // Any other return value, such as 0, answers fail.
            if (result == 1)
            {
                return new JsonResult(new m<string>("success"));
            }
            else
            {
                return new JsonResult(new m<string>("fail"));
            }
        }
    }
}
