/*
 * Maintains the component upload parameter settings per work order through the injected
 * IIvUploadControlService, with a list by work order, save, and delete by id. Save and Delete both
 * use the service's string result as an error channel, where null or empty means success.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using WebMes_L8.Application.Services;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.WorkOrder
{

    [ApiController]
    public class IvUploadControlController : BaseController
    {
        private readonly ILogger<IvUploadControlController> _logger;
        private readonly IIvUploadControlService _ivUploadControlService;

        public IvUploadControlController(ILogger<IvUploadControlController> logger, IIvUploadControlService ivUploadControlService)
        {
            _logger = logger;
            _ivUploadControlService = ivUploadControlService;
        }

        /// <summary>
        /// 获取组件上传参数设定表
        /// </summary>
        [HttpGet]
        [Route("api/ivUploadControl/getList")]
        public IActionResult GetList(string workOrder)
        {
            // Under [ApiController] the simple workOrder parameter binds from the query string,
            // and the rows come back as untyped objects.
            List<object> list = _ivUploadControlService.GetList(workOrder);

            return Success(list);
        }

        /// <summary>
        /// 保存组件上传参数设定表
        /// </summary>
        [HttpPost]
        [Route("api/ivUploadControl/save")]
        public IActionResult Save(SaveIvUploadControlModel model)
        {
            // The current user replaces any UserName sent by the client before the model is saved.
            model.UserName = UserName;
            var res = _ivUploadControlService.Save(model);
            if (!string.IsNullOrEmpty(res))
            {
                return Failure(res);
            }
            else
            {
                // On success the saved model is echoed back, including the stamped UserName.
                return Success(model);
            }
        }

        /// <summary>
        /// 删除组件上传参数设定表
        /// </summary>
        [HttpGet]
        [Route("api/ivUploadControl/del")]
        public IActionResult Delete(int id)
        {
            var res = _ivUploadControlService.Delete(id);
            if (!string.IsNullOrEmpty(res))
            {
                return Failure(res);
            }
            else
            {
                // A successful delete carries an empty string as its data.
                return Success("");
            }
        }
    }
}
