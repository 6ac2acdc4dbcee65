/*
 * Exposes the dicing grading records over HTTP: add, delete, edit, query over a begin/end range,
 * and bulk import from an uploaded file. Every write endpoint hands its input straight to the
 * dicing service, which returns an error string. An empty string means success, and any other text
 * is sent back as the failure message. No validation is done in this controller.
 */
namespace WebMes_L8.Controllers.Manufacture
{
    using FluentValidation;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using global::System.Linq;
    using WebMes_L8.Application.Services.IService.IManufacture;
    using WebMes_L8.Domain.Validator;
    using WebMes_L8.Domain.ViewModel;

    /// <summary>
    /// 切割工序
    /// </summary>
    [ApiController]
    public class DicingController : BaseController
    {
        #region Fields

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<FragmentEntryController> _logger;

        /// <summary>
        /// The dicing service
        /// </summary>
        private readonly IDicingService _dicingService;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DicingController"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="dicingService">The dicing service.</param>
        public DicingController(ILogger<FragmentEntryController> logger, IDicingService dicingService)
        {
            _logger = logger;
            _dicingService = dicingService;
        }

        #endregion Constructors

        /// <summary>
        /// 新增分档信息
        /// </summary>
        /// <param name="request">DicingInfoModel</param>
        /// <returns>错误信息</returns>
        [HttpPost]
        [Route("api/dicingHS/add")]
        public IActionResult DicingInfoAddHS([FromBody] DicingInfoModel request)
        {
            // The request is passed through unchanged; all checks and persistence happen in the
            // service.
            var str = this._dicingService.DicingInfoAddHS(request);
            // Success is signalled by an empty string, so any returned text, however short,
            // becomes the failure message.
            if (!str.IsEmpty())
            {
                return Failure(str);
            }

            return Success(string.Empty);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>错误信息</returns>
        [HttpPost]
        [Route("api/dicingHS/delete")]
        public IActionResult DicingInfoDeleteHS(string key)
        {
            // The key is bound from the query string, since ApiController infers that source for
            // simple parameters that have no attribute.
            var str = this._dicingService.DicingInfoDeleteHS(key);
            if (!str.IsEmpty())
            {
                return Failure(str);
            }

            return Success(string.Empty);
        }

        /// <summary>
        /// 修改分档信息
        /// </summary>
        /// <param name="request">DicingEditModel</param>
        /// <returns>错误信息</returns>
        [HttpPost]
        [Route("api/dicingHS/edit")]
        public IActionResult DicingInfoEditHS([FromBody] DicingEditModel request)
        {
            var str = this._dicingService.DicingInfoEditHS(request);
            if (!str.IsEmpty())
            {
                return Failure(str);
            }

            return Success(string.Empty);
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="begin">begin</param>
        /// <param name="end">end</param>
        /// <returns>查询结果</returns>
        [HttpGet]
        [Route("api/dicingHS/query")]
        public IActionResult DicingInfoQueryHS(string begin, string end)
        {
            // begin and end are passed on as raw strings without parsing here, and the service
            // result is always returned as success.
            var response = this._dicingService.DicingInfoQueryHS(begin, end);
            return Success(response);
        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <returns>错误信息</returns>
        [HttpPost]
        [Route("api/dicingHS/input")]
        public IActionResult DicingInfoInput()
        {
            // Only the first uploaded file is read; a request carrying no files throws when the
            // list is indexed.
            var httpFiles = HttpContext.Request.Form.Files.ToList();
            var addFileStream = httpFiles[0].OpenReadStream();

            var str = this._dicingService.HandleFileImput(addFileStream);
            if (!str.IsEmpty())
            {
                return Failure(str);
            }

            return Success(string.Empty);
        }
    }
}
