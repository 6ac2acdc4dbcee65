/*
 * Exposes four POST endpoints that each turn the request body back into a JSON string, parse it
 * again, read one named property and pass that value to the shared _qualityPDAService. Adding
 * defects answers only success or fail, while the three lookups return the service result as JSON.
 */
using System;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using NLog;
using WebMes_L8.Core;
using WebMes_L8.Application.Model;
using WebMes_L8.Application.Model.Base;
using WebMes_L8.Application.Model.Inspection;
using WebMes_L8.Application.Services.IService.IInspection;
using Microsoft.AspNetCore.Hosting;
using WebMes_L8.Application.Util;
using WebMes_L8.Application.Services.IService.IBaseDataManage;

namespace WebMes_L8.Controllers.Inspection
{
    #region 请求返回列表
    /// <summary>
    /// PDA QC检验
    /// </summary>
    public partial class QualityPDAController : BaseController
    {
        #region  质保新增不良数据接口
        [HttpPost]
        [Route("api/addBadnesss/addBadnesss")]
        public IActionResult addBadnesss([FromBody] dynamic para)
        {
            // Parsing the string again lets defectInfo be read by name at run time, and it is
            // handed to the service as the parsed JSON value with no checks.
            var dataJson2 = JsonConvert.DeserializeObject(Convert.ToString(para)).defectInfo;
            var ret = _qualityPDAService.addBadnesss(dataJson2);

            // Only a result of exactly 1 counts as success, so 0, 2 or any other value gives
            // "fail".
            if (ret == 1)
            {
                return new JsonResult(new m<string>("success"));
            }
            return new JsonResult(new m<string>("fail"));
        }

        #endregion

        #region  获取QC记录
        [HttpPost]
        [Route("api/QCrecord/QCrecord")]
        public IActionResult QCrecord([FromBody] dynamic para)
        {
            // Reads the module property as a string, and DefectRecord and exteriorGrade repeat
            // this same lookup.
            string dataJson2 = JsonConvert.DeserializeObject(Convert.ToString(para)).module;
            var ret = _qualityPDAService.QCrecord(dataJson2);
            return new JsonResult(ret);
        }

        #endregion

        #region  获取不良记录
        [HttpPost]
        [Route("api/DefectRecord/DefectRecord")]
        public IActionResult DefectRecord([FromBody] dynamic para)
        {
            string dataJson2 = JsonConvert.DeserializeObject(Convert.ToString(para)).module;
            var ret = _qualityPDAService.DefectRecord(dataJson2);
            return new JsonResult(ret);
        }

        #endregion

        #region  获取外观等级
        [HttpPost]
        [Route("api/exteriorGrade/exteriorGrade")]
        public IActionResult exteriorGrade([FromBody] dynamic para)
        {
            string dataJson2 = JsonConvert.DeserializeObject(Convert.ToString(para)).module;
            var ret = _qualityPDAService.ExteriorGrade(dataJson2);
            return new JsonResult(ret);
        }

        #endregion
    }
    #endregion

}
