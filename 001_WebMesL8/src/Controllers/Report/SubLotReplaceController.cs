/*
 * Mirrors the box replacement endpoints for sub-lots. Query passes the model to the service inside
 * Call. Replace fills in the current user, calls the service, and reports either its error text or
 * the number of records replaced.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.Report
{
    //替Sublot
    [ApiController]
    public class SubLotReplaceController : BaseController
    {
        private readonly ISubLotReplaceService _subLotReplaceService;

        public SubLotReplaceController(ISubLotReplaceService subLotReplaceService)
        {
            _subLotReplaceService = subLotReplaceService;
        }

        /// <summary>
        /// 查询
        /// </summary>
        [HttpPost]
        [Route("api/subLotReplace/query")]
        public IActionResult Query(SubLotReplaceModel model)
        {
            return this.Call(() =>
            {
                return _subLotReplaceService.Query(model);
            });
        }

        /// <summary>
        /// 替换
        /// </summary>
        [HttpPost]
        [Route("api/subLotReplace/replace")]
        public IActionResult Replace(SubLotReplaceModel model)
        {
            // An absent body becomes an empty model so that the current user can still be stamped
            // on it, replacing any client value.
            model = model ?? new SubLotReplaceModel();
            model.UserName = UserName;

            // The service returns an error string and passes the count through an out parameter.
            // The count is sent back only when the string is null or empty, e.g. {ReplaceCount:
            // 3}.
            var result = _subLotReplaceService.Replace(model, out int replaceCount);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success(new
            {
                ReplaceCount = replaceCount,
            });
        }
    }
}
