/*
 * Exposes three POST endpoints that each read one field from the posted JSON body, pass it to the
 * injected quality inspection service and return the service's result as JSON. ModuleInfo and
 * ModuleInfoTwo read the module field, while IvElInfo reads serial.
 */
namespace WebMes_L8.Controllers.Inspection
{
    using AutoMapper.Configuration;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using WebMes_L8.Application.Services.IService.IInspection;

    /// <summary>
    /// 质量管理-PDA模块
    /// </summary>
    [ApiController]
    public partial class QualityPDAController : BaseController
    {
        private readonly ILogger<QualityPDAController> _logger;
        IQualityPDAService _qualityPDAService;

        public QualityPDAController(ILogger<QualityPDAController> logger, IQualityPDAService qualityPDAService)
        {
            _logger = logger;
            _qualityPDAService = qualityPDAService;
        }

        /// <summary>
        /// Takes an already built list. A null list becomes a failure result with a fixed message,
        /// any other list is wrapped in a JsonResult, and an exception becomes a failure carrying
        /// its message.
        /// </summary>
        private IActionResult Json(List<object> list)
        {
            try
            {
                var result = list;

                if (result == null)
                {
                    return Failure("系统错误，请联系技术支持部门。");
                }

                return new JsonResult(result);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }

        [HttpPost]
        [Route("api/ModuleInfo/ModuleInfo")]
        public IActionResult ModuleInfo(dynamic para)
        {
            // The dynamic body is turned back into text and parsed again so the field can be read
            // by name; a body of {"module": "M1"} gives "M1".
            string module = JsonConvert.DeserializeObject(Convert.ToString(para)).module;

            var result = _qualityPDAService.ModuleInfo(module);

            return new JsonResult(result);
        }


        [HttpPost]
        [Route("api/ModuleInfoTwo/ModuleInfoTwo")]
        public IActionResult ModuleInfoTwo(dynamic para)
        {
            string module = JsonConvert.DeserializeObject(Convert.ToString(para)).module;

            var result = _qualityPDAService.ModuleInfoTwo(module);

            return new JsonResult(result);
        }

        [HttpPost]
        [Route("api/ModuleInfo/IvElInfo")]
        public IActionResult IvElInfo(dynamic para)
        {
            // Parses the body the same way as the module endpoints but reads the serial field
            // instead.
            string serial = JsonConvert.DeserializeObject(Convert.ToString(para)).serial;

            var result = _qualityPDAService.IvElInfo(serial);

            return new JsonResult(result);
        }
    }
}
