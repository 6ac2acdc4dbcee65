/*
 * Exposes endpoints that add, edit and delete line/work-order relations, query dicing information
 * over a begin/end range, and import a file. Each action passes its input straight to the dicing
 * service. For the write and import calls, a non-empty returned string is an error message, and an
 * empty one means success with empty data.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class DicingController : BaseController
    {
        #region 构造函数注入

        /// <summary>
        /// 构造函数注入
        /// </summary>
        private readonly ILogger<FragmentEntryController> _logger;
        private readonly IDicingService _dicingService;
        public DicingController(ILogger<FragmentEntryController> logger, IDicingService dicingService)
        {
            _logger = logger;
            _dicingService = dicingService;
        }

        #endregion

        #region 新增线别和工单关系
        [HttpPost, Route("api/dicingHS/add")]
        public IActionResult DicingInfoAddHS([FromBody]DicingInfoModel request)
        {
            string result = _dicingService.DicingInfoAddHS(request);
            // A non-empty string from the service is returned as the failure message.
            if (!result.IsEmpty()) return Failure(result);
            return Success("");
        }
        #endregion

        #region 删除线别和工单关系
        [HttpPost, Route("api/dicingHS/delete")]
        public IActionResult DicingInfoDeleteHS(string key)
        {
            string result = _dicingService.DicingInfoDeleteHS(key);
            if (!result.IsEmpty()) return Failure(result);
            return Success("");
        }
        #endregion

        #region 修改线别和工单关系
        [HttpPost, Route("api/dicingHS/edit")]
        public IActionResult DicingInfoEditHS([FromBody]DicingEditModel request)
        {
            string result = _dicingService.DicingInfoEditHS(request);
            if (!result.IsEmpty()) return Failure(result);
            return Success("");
        }
        #endregion


        /// <summary>
        /// 查询分割信息
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/dicingHS/query")]
        public IActionResult DicingInfoQueryHS(string begin,string end)
        {
            // begin and end go to the service as raw strings, with no parsing or range check here.
            var info = _dicingService.DicingInfoQueryHS(begin, end);
            return Success(info);
        }


        #region 导入文件            
        [HttpPost, Route("api/dicingHS/input")]
        public IActionResult DicingInfoInput()
        {
            // Only the first uploaded file is read. Request.Form throws when the request is not
            // form content, and Files[0] throws when no file was sent.
            System.IO.Stream stream = Request.Form.Files[0].OpenReadStream();
            var result =   _dicingService.HandleFileImput(stream);
            if (!result.IsEmpty()) return Failure(result);
            return Success("");
        }
        #endregion

    }
}
