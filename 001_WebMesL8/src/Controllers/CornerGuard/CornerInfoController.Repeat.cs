/*
 * Exposes two corner-guard endpoints that hand their work to ICornerGuardService and wrap the
 * outcome with BaseController's Success or Failure. GetLinesList fetches line data for an area
 * code. GetPackInfoCorner looks up pack data by a scanned serial number. Both return the data as
 * an object with a single list property.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using static System.Collections.Specialized.BitVector32;
using WebMes_L8.Configurations;
using WebMes_L8.Core;
using WebMes_L8.Domain.Dto;
using WebMes_L8.Domain.Request.Basic;
using WebMes_L8.Domain.Request.Plan;
using WebMes_L8.Domain.Request.Warehouse;
using WebMes_L8.Domain.ViewModel.Basic;
using WebMes_L8.Domain.ViewModel.Plan;
using WebMes_L8.Domain.ViewModel.Warehouse;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Utils;
using WebMes_L8.Application.Services.IService.ICornerGuard;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.CornerGuard
{
    [ApiController]
    public class CornerInfoController : BaseController
    {
        private ILogger<CornerInfoController> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICornerGuardService _cornerGuardService;
        public CornerInfoController(ILogger<CornerInfoController> logger, IUnitOfWork unitOfWork, ICornerGuardService cornerGuardService)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _cornerGuardService = cornerGuardService;
        }
        /// <summary>
        /// 获取线别信息
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/corner/GetLinesList")]
        public IActionResult GetLinesList(string areaCode)
        {
            // A null result means no line configuration exists for the area. An empty but non-null
            // list still counts as success.
            var list = _cornerGuardService.GetLinesList(areaCode);
            if (list == null)
            {
                // Lang.KH2 is given a numeric key and a Chinese default text saying that no line
                // configuration was found and that the workshop's lines need configuring.
                return Failure(Lang.KH2(130597, "未获取到线别配置信息，请前往配置车间对应线别"), null);
            }
            return Success(new
            {
                list
            });
        }


        /// <summary>
        /// 获取pack列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/corner/getpackinfocorner")]
        public IActionResult GetPackInfoCorner(Domain.ViewModel.SearchPackMainModel model)
        {
            // This check runs before the service is called, so an empty or null serial number
            // returns a rescan prompt without any lookup.
            if (string.IsNullOrEmpty(model.SerialNum))
            {
                return Failure(Lang.KH2(130596, "序列号为空，请重新扫描"), null);
            }
            string MSG = "";
            var list = _cornerGuardService.GetList(model, out MSG);
            // Any non-empty MSG from the service is treated as a failure, and the list is dropped
            // even if one was returned.
            if (!string.IsNullOrEmpty(MSG))
            {
                return Failure(MSG, null);
            }
            return Success(new
            {
                list
            });
        }
    }
}
