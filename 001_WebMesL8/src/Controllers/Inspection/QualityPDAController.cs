using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IInspection;

namespace WebMes_L8.Controllers.Inspection
{
    [ApiController]
    public partial class QualityPDAController : BaseController
    {
        private readonly ILogger<QualityPDAController> _logger;
        private IQualityPDAService _qualityPDAService;

        public QualityPDAController(ILogger<QualityPDAController> logger, IQualityPDAService qualityPDAService)
        {
            _logger = logger;
            _qualityPDAService = qualityPDAService;
        }

        /// <summary>
        /// Wraps an already-built list: a null list becomes a generic failure response, otherwise
        /// the list is serialized as is. The catch only covers building the JsonResult, not
        /// producing the list.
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
            catch (Exception e)
            {
                return Failure(e.Message);
            }
        }

        /// <summary>
        /// 出货站 资料查询使用
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ModuleInfo/ModuleInfo")]
        public IActionResult ModuleInfo(object para)
        {
            // The body arrives as an untyped object; it is turned back into JSON text and reparsed
            // so its properties can be read dynamically. If "module" is absent, request.module is
            // null and Convert.ToString yields an empty string, which is passed on as is.
            dynamic request = JsonConvert.DeserializeObject(Convert.ToString(para));
            string Module = Convert.ToString(request.module);  //组件号
            return new JsonResult(_qualityPDAService.ModuleInfo(Module));
        }

        /// <summary>
        /// 组件写入用
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ModuleInfoTwo/ModuleInfoTwo")]
        public IActionResult ModuleInfoTwo(object para)
        {
            dynamic request = JsonConvert.DeserializeObject(Convert.ToString(para));
            string Module = Convert.ToString(request.module);  //组件号
            return new JsonResult(_qualityPDAService.ModuleInfoTwo(Module));
        }
        /// <summary>
        /// Looks up IV/EL test data by serial.
        /// </summary>
        [HttpPost]
        [Route("api/ModuleInfo/IvElInfo")]
        public IActionResult IvElInfo(object para)
        {
            dynamic request = JsonConvert.DeserializeObject(Convert.ToString(para));
            // Reads the "serial" property, not "module", so callers of this route must send that
            // key.
            string serial = Convert.ToString(request.serial);//组件号
            return new JsonResult(_qualityPDAService.IvElInfo(serial));
        }
    }
}
