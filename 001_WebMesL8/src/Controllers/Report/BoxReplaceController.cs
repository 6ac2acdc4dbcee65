/*
 * Serves the box replacement report. Query runs the service search inside the base controller's
 * Call wrapper. Replace stamps the current user on the model and turns the service's error string
 * and replaced count into a response.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.Report
{
    [ApiController]
    public class BoxReplaceController : BaseController
    {
        private readonly IBoxReplaceService _boxReplaceService;

        public BoxReplaceController(IBoxReplaceService boxReplaceService)
        {
            _boxReplaceService = boxReplaceService;
        }

        /// <summary>
        /// 查询
        /// </summary>
        [HttpPost]
        [Route("api/boxReplace/query")]
        public IActionResult Query(BoxReplaceModel model)
        {
            return this.Call(() =>
            {
                return _boxReplaceService.Query(model);
            });
        }

        /// <summary>
        /// 替换
        /// </summary>
        [HttpPost]
        [Route("api/boxReplace/replace")]
        public IActionResult Replace(BoxReplaceModel model)
        {
            // A missing body is swapped for an empty model so that UserName can be set; the
            // server-side UserName replaces any value the client sent.
            model = model ?? new BoxReplaceModel();
            model.UserName = UserName;
            var result = _boxReplaceService.Replace(model, out int replaceCount);
            // Null or empty text from Replace means success; any other text is the error message.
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
