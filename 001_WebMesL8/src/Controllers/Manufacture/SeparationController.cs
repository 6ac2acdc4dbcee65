/*
 * Provides one endpoint that runs the service's segment-based ribbon violation check on the posted
 * model for the logged-in user. The service returns an error string and fills an out result. A
 * non-empty error becomes a Failure reply; otherwise the filled result is returned.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.Manufacture;

[ApiController]
public class SeparationController : BaseController
{
    private readonly ILogger<SeparationController> _logger;
    private readonly ISeparationService _separationService;
    
    public SeparationController(ILogger<SeparationController> logger,
        ISeparationService separationService)
    {
        _logger = logger;
        _separationService = separationService;
    }

    /// <summary>
    /// 分片段焊带违规判定（取前几段）
    /// </summary>
    /// <returns></returns>
    [HttpPost, Route("api/separation/Separation")]
    public IActionResult Weld(SeparationModel model)
    {
        try
        {
            string user = UserName;
            var error = _separationService.Separation(model, user,out SeparationReturnModel returnModel);
            if (!string.IsNullOrEmpty(error))
                return Failure(error);
            return Success(returnModel);
        }
        catch (Exception e)
        {
            // The exception is logged with its message and stack trace, and control then falls
            // through to the generic fetch-error failure below instead of rethrowing.
            _logger.LogError(e,e.Message+"--"+ e.StackTrace);
        }

        return Failure(Lang.KH2(130668, "获取数据异常"));
    }
}
