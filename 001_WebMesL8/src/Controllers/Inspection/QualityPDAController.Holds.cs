/*
 * Takes a JSON body, overwrites fixed status and origin fields on its holdInfo object, and passes
 * that object with the module name to the quality PDA service, answering success only when the
 * service reports exactly two rows.
 */
using WebMes_L8.Application.Services.IService.IInspection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using System;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Apewer.Source;
using System.Text.Json;
using NPOI.HSSF.Util;
using System.Data.Common;
using System.Net.Http;
using static System.Net.Mime.MediaTypeNames;

namespace WebMes_L8.Controllers.Inspection
{
    public partial class QualityPDAController : BaseController
    {
        /// <summary>
        /// 添加held
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/holds/holds")]
        public IActionResult holds(object para)
        {
            // The bound object's text is reparsed into a dynamic tree so fields can be read and
            // set without a model class.
            var bodyText = Convert.ToString(para);
            dynamic json = JsonConvert.DeserializeObject(bodyText);
            string module = json.holdInfo.module;
            dynamic holdInfo = json.holdInfo;//新增数据的内容
                                                //待审核
            holdInfo.serial_status = "H";
            // Server local time replaces any create_time the client sent.
            holdInfo.create_time = DateTime.Now;
            //PQC,未区分
            holdInfo.visit_type = "H";
            holdInfo.operators = "";
            holdInfo.wks_id = "QC";//默认都是QC部门
            dynamic rowCount = _qualityPDAService.holds(module, holdInfo);

            // The batch updates the module and inserts the hold record: two rows when both were written.
            if (rowCount == 2)
            {
                return new JsonResult(new { message = "success" });
            }
            else
            {
                // Any other count, including zero or one, still returns HTTP 200 with a fail
                // message.
                return new JsonResult(new { message = "fail" });
            }
        }
    }
}
