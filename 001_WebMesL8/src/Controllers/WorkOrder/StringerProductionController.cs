/*
 * Maintains the stringer machine table through the injected IStringerProductionService, with an
 * unfiltered list, save and delete. Save and Delete return Failure with the service's text when it
 * is non-empty, and a bare Success otherwise, so no record data comes back.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.WorkOrder
{
    [ApiController]
    public class StringerProductionController : BaseController
    {

        private readonly IStringerProductionService _stringerProductionService;

        public StringerProductionController(IStringerProductionService stringerProductionService)
        {
            _stringerProductionService = stringerProductionService;

        }

        /// <summary>
        /// 获取焊接机台维护表
        /// </summary>
        [HttpGet]
        [Route("api/stringerProduction/getList")]
        public IActionResult GetList()
        {
            List<object> list = _stringerProductionService.GetList();

            return Success(list);
        }

        /// <summary>
        /// 保存焊接机台维护表
        /// </summary>
        [HttpPost]
        [Route("api/stringerProduction/save")]
        public IActionResult Save(SaveStringerProductionModel model)
        {
            // The current user is written onto the model before the service sees it, replacing any
            // UserName the client supplied.
            model.UserName = UserName;
            var res = _stringerProductionService.Save(model);
            if (!string.IsNullOrEmpty(res))
            {
                return Failure(res);
            }
            else
            {
                return Success();
            }
        }

        /// <summary>
        /// 删除焊接机台维护表
        /// </summary>
        [HttpPost]
        [Route("api/stringerProduction/delete")]
        public IActionResult Delete(int id)
        {
            // Although the route is POST, [ApiController] inference binds the simple int id from
            // the query string, not from a JSON body. A missing id binds as 0.
            var res = _stringerProductionService.Delete(id);
            if (!string.IsNullOrEmpty(res))
            {
                return Failure(res);
            }
            else
            {
                return Success();
            }
        }
    }
}
