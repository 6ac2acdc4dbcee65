/*
 * Exposes two POST endpoints for closing work orders, each forwarding its bound model to the
 * injected IWorkorderCloseService. The lookup fails with a localized not-found message, built with
 * the requested WorkOrder, when the service returns no rows. Disposal treats any non-empty string
 * from the service as the error text. Neither action catches exceptions.
 */
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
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

        [HttpPost]
        [Route("api/workorderClose/getWorkorderInfo")]

        public IActionResult GetSettingList(GetWoInfoModel model)
        {
            var datas = _workOrderCloseService.GetWorkorderData(model);
            // An empty result is reported as a missing work order.
            if (!datas.Any())
            {
                return Failure(Lang.KH2(20630, "工单号【{0}】不存在", model.WorkOrder));
            }
            return Success(datas);
        }


        [HttpPost]
        [Route("api/workorderClose/disposeWorkorder")]

        public IActionResult DisposeWorkorder(DisWoModel model)
        {
            var result = _workOrderCloseService.DisposeWorkorder(model);
            // An empty or null result means the disposal succeeded.
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            // Success carries an empty string because the client only needs the outcome.
            return Success("");
        }
    }
}
