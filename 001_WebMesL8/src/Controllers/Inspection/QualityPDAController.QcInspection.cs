/*
 * Exposes four POST endpoints that each reparse the request body as dynamic JSON, read one field
 * from it and pass that field to the shared _qualityPDAService. addBadnesss turns the service's
 * result into a success or fail flag. The other three endpoints return the service's result as
 * JSON without change.
 */
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IInspection;
using System;
using Newtonsoft.Json;

namespace WebMes_L8.Controllers.Inspection
{
    public partial class QualityPDAController : BaseController
    {
        [HttpPost, Route("api/addBadnesss/addBadnesss")]
        
        public IActionResult addBadnesss(Object para)
        {
            // The body is bound as Object, so it is turned back into text and parsed again with
            // Newtonsoft to allow dynamic member access such as request.defectInfo.
            dynamic request = JsonConvert.DeserializeObject(Convert.ToString(para));
            dynamic defectInfo = request.defectInfo;
            dynamic response = _qualityPDAService.addBadnesss(defectInfo);
            // Only a result of exactly 1 counts as success; any other value, such as 0 or 2, gives
            // "fail".
            if (response == 1)
            {
                return new JsonResult(new
                {
                    result = "success",
                });
            }
            else
            {
                return new JsonResult(new
                {
                    result = "fail",
                });
            };

        }

        [HttpPost, Route("api/QCrecord/QCrecord")]

        public IActionResult QCrecord(Object para)
        {
            dynamic request = JsonConvert.DeserializeObject(Convert.ToString(para));
            // Assigning the dynamic value to string converts the JSON field to text before the
            // service call. DefectRecord and exteriorGrade read the module field the same way.
            string module = request.module;
            return new JsonResult(_qualityPDAService.QCrecord(module));
        }


        [HttpPost, Route("api/DefectRecord/DefectRecord")]

        public IActionResult DefectRecord(Object para)
        {
            dynamic request = JsonConvert.DeserializeObject(Convert.ToString(para));
            string module = request.module;
            return new JsonResult(_qualityPDAService.DefectRecord(module));
        }

        [HttpPost, Route("api/exteriorGrade/exteriorGrade")]

        public IActionResult exteriorGrade(Object para)
        {
            dynamic request = JsonConvert.DeserializeObject(Convert.ToString(para));
            string module = request.module;
            return new JsonResult(_qualityPDAService.ExteriorGrade(module));
        }
    }
}
