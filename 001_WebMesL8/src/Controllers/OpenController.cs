/*
 * Offers an open endpoint that changes pallet status. It logs the incoming request as JSON, hands
 * it to the open service and maps the service's string result to a success or failure response.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 开放接口
    /// </summary>
    [ApiController]
    public class OpenController : BaseController
    {
        ILogger<LoginController> _logger;
        IOpenService _openService;

        public OpenController(ILogger<LoginController> logger, IOpenService openService)
        {
            _logger = logger;
            _openService = openService;
        }
        /// <summary>
        /// 物料状态接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Route("api/open/changePalletStatus"), HttpPost]
        public IActionResult ChangePalletStatus(PalletInfoRequest request)
        {
            // The whole request is serialized into the log before processing, so failed calls
            // still leave their input on record.
            _logger.LogInformation($"api/open/changePalletStatus,请求参数：{Apewer.Json.From(request)}");
            var result = _openService.ChangePalletStatus(request);
            // Only an exact empty string counts as success; any other value, null included, is
            // returned as the failure message.
            if("".Equals(result))
                return Success();
            else
                return Failure(result);
        }
    }
}
