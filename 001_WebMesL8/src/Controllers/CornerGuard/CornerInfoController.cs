/*
 * Exposes two corner-guard lookups over HTTP. Each passes its input to ICornerGuardService and
 * wraps the result in Success or Failure. Any exception is logged and turned into the same generic
 * failure message, so callers never see exception details.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.ICornerGuard;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Utils;

namespace WebMes_L8.Controllers.CornerGuard
{
    [ApiController]
    public class CornerInfoController : BaseController
    {
        private  ILogger<CornerInfoController> _logger;
        private readonly IUnitOfWork _unitOfWork;

        private readonly ICornerGuardService _cornerGuardService ;
        public CornerInfoController(ILogger<CornerInfoController> logger, IUnitOfWork unitOfWork, ICornerGuardService cornerGuardService)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;

            _cornerGuardService = cornerGuardService;
        }



        /// <summary>
        /// 获取线体列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/corner/GetLinesList")]
        public IActionResult GetLinesList(string areaCode)
        {
            try
            {
                var list = _cornerGuardService.GetLinesList(areaCode);
                // Only a null result counts as missing line configuration. An empty list is still
                // returned as success.
                if (list == null)
                {
                    return Failure(Lang.KH2(130597,"未获取到线别配置信息，请前往配置车间对应线别"));
                }
                return Success(new { data = list });
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            // This line is reached only when the service threw, because the catch block logs the
            // error and falls through.
            return Failure(Lang.KH2(130598,"获取异常"));
        }

        /// <summary>
        /// 抓取数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/corner/getpackinfocorner")]
        public IActionResult GetPackInfoCorner(SearchPackMainModel model)
        {
            try
            {
           
                // A missing or empty serial number is rejected before the service is called.
                if (string.IsNullOrEmpty(model.SerialNum))
                { 
                    return Failure(Lang.KH2(130596, "序列号为空，请重新扫描"));
                }
                string msg = "";

                // The service reports problems through msg. Any non-empty text produces a failure,
                // even if a list also came back.
                var list = _cornerGuardService.GetList(model, out msg);
                if(!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success(new { data = list });
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return Failure(Lang.KH2(130598,"获取异常"));
        }


 
    }
}
