/*
 * Exposes one POST endpoint that passes the in-progress product query model to the component
 * production report service and wraps the outcome in the inherited Success or Failure helpers. The
 * controller keeps no state beyond its injected dependencies, so each request goes straight
 * through a single service call. Any exception from that call is caught and logged instead of
 * propagating to the framework.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IReport;
using Microsoft.AspNetCore.Hosting;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.Report
{
    /// <summary>
    /// 组件生产报表
    /// </summary>
    [ApiController]
    public partial class ComponentProductionReportController : BaseController
    {
        private readonly ILogger<ComponentProductionReportController> _logger;
        /// <summary>
        /// The only dependency the endpoint calls; it performs the lookup and signals failure
        /// through its returned message.
        /// </summary>
        private readonly IComponentProductionReportService _componentProductionReportService;
        private readonly IWebHostEnvironment _hostingEnv;
        private readonly IELTestDataService _ielTestDataService;
        /// <summary>
        /// All four dependencies come from the DI container; _hostingEnv and _ielTestDataService
        /// are stored here but not used by GetMakingProduct.
        /// </summary>
        public ComponentProductionReportController(ILogger<ComponentProductionReportController> logger, IComponentProductionReportService componentProductionReportService, IWebHostEnvironment hostingEnv, IELTestDataService ielTestDataService)
        {
            _logger = logger;
            _componentProductionReportService = componentProductionReportService;
            _hostingEnv = hostingEnv;
            _ielTestDataService = ielTestDataService;
        }


        /// <summary>
        /// 根据传入的数据获取对应的制作中产品信息
        /// </summary>
        /// <param name="model">制作中产品对象</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/componentProductionReport/getMakingProduct")]
        public IActionResult GetMakingProduct(MakingProductModel model)
        {
            // Assigned on both branches of the if below, so it always holds a response by the
            // final return when no exception occurs.
            IActionResult result;
            try
            {
                // The service reports failure through its returned message, not by throwing; a
                // null or empty message means success and returnModel is sent back.
                var strMsg = _componentProductionReportService.GetMakingProduct(model, out var returnModel);
                if (!string.IsNullOrEmpty(strMsg))
                    result = Failure(strMsg);
                else
                    result = Success(returnModel);
            }
            catch (Exception e)
            {
                // The exception is logged together with its message and stack trace, and the
                // caller gets only a generic failure text, so no exception details reach the
                // client.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                // Returns straight from the catch because result is unassigned on this path and
                // cannot fall through to the final return.
                return Failure("执行异常");
            }

            return result;
        }
    }
}
