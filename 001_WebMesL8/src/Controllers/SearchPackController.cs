/*
 * Accepts data posted by the corner-protector wrapping machine, passes its serial number and line
 * to SetBarcodeInfo, and maps the returned string to the response. A result of "1" becomes
 * Success(true), "0" becomes Success(false), and any other text is returned as the failure
 * message. Exceptions are logged and answered with a bare Failure.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 包护角机
    /// </summary>
    [ApiController]
    public class SearchPackController : BaseController
    {
        private Microsoft.Extensions.Logging.ILogger<SearchPackController> _logger;
        private ISerchPackService _serchPackService;
        public SearchPackController(Microsoft.Extensions.Logging.ILogger<SearchPackController> logger, ISerchPackService serchPackService)
        {
            _logger = logger;
            _serchPackService = serchPackService;
        }
        /// <summary>
        /// 包护角机的数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("mes/machine/wrapping")]
        public IActionResult LotDispatch(SearchPackMainModel request)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",包护角机接入的数据:" + JsonConvert.SerializeObject(request));
            try
            {
                // Only SerialNum and Line from the request are passed on; the rest of the posted
                // model appears only in the log line above.
                string result = _serchPackService.SetBarcodeInfo(request.SerialNum, request.Line);
                _logger.LogInformation(DateTime.Now.ToString() + ",包护角机返回的数据:" + result);
                // The service reports its outcome as text, so the comparisons are exact string
                // matches; for example " 1" or "true" fall to the failure branch.
                if (result == "1")
                {
                    return Success(true);
                }
                else if (result == "0")
                {
                    return Success(false);
                }
                else
                {
                    return Failure(result);
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
            // Reached only when an exception was caught, since every branch of the try returns.
            return this.Failure();
        }
    }
}
