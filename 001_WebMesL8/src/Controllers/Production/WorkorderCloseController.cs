/*
 * Exposes two POST endpoints that pass request models to the injected work order close service and
 * turn its answers into Success or Failure results. A lookup that returns an empty list is treated
 * as a work order that does not exist. A close that returns any non-empty string treats that
 * string as the error text for the caller. Both endpoints catch every exception, log it with its
 * message and stack trace, and fall through to a shared generic Lang.KH2 failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Production
{
    [ApiController]
    public class WorkorderCloseController : BaseController
    {
        private readonly ILogger<WorkorderCloseController> _logger;
        private readonly IWorkorderCloseService _workOrderCloseService;

         public WorkorderCloseController(ILogger<WorkorderCloseController> logger, IWorkorderCloseService workorderCloseService)
         {
             _logger = logger;
             _workOrderCloseService = workorderCloseService;
        }

        /// <summary>
        /// 获取工单信息
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 获取工单信息
        /// </remarks>
        [HttpPost]
        [Route("api/workorderClose/getWorkorderInfo")]
        public IActionResult GetSettingList(GetWoInfoModel model)
        {
            try
            {
                List<object> dataList = _workOrderCloseService.GetWorkorderData(model);
                // An empty list means there is no such work order, so the failure message is
                // formatted with model.WorkOrder. A null list would throw from Any and end in the
                // generic failure below.
                if (!dataList.Any())
                {
                    return Failure(Lang.KH2(20630L, "工单号【{0}】不存在", model.WorkOrder));
                }

                return Success(dataList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130735L, "操作异常", Array.Empty<string>()));
        }
        [HttpPost]
        [Route("api/workorderClose/disposeWorkorder")]
        public IActionResult DisposeWorkorder(DisWoModel model)
        {
            try
            {
                var  error = _workOrderCloseService.DisposeWorkorder(model);

                // The service reports problems as a message string, so null or empty means the
                // work order was handled and an empty payload is returned.
                if (!string.IsNullOrEmpty(error))
                {
                    return Failure(error);
                }

                return Success(""); 
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130735L, "操作异常", Array.Empty<string>()));
        }
    }
}
