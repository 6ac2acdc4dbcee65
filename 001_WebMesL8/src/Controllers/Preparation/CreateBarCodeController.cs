/*
 * Serves the barcode preparation screen, delegating every call to the injected barcode service. It
 * covers workstation, work order and label-type lists, paged work order search, first, last and
 * range barcode lookups, and the creation, reprint and disabling of serial barcodes. Most
 * endpoints wrap the call in try/catch, log failures and return a generic Lang.KH2 failure;
 * GetFirstBarCode, CreateBarCode and CreateMaxWaterCode have no handler, so their exceptions leave
 * the action. Create and reprint read the caller's name from the base controller's UserName and
 * hand back print data that the service supplies through out parameters. Service errors mostly
 * arrive as strings, where empty means success.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application;
using WebMes_L8.Application.Services.IService.IPreparation;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Preparation
{
    [ApiController]
    public class CreateBarCodeController : BaseController
    {
        private readonly ILogger<CreateBarCodeController> _logger;
        private readonly ICreateBarCodeService _createBarCodeService;

        public CreateBarCodeController(ILogger<CreateBarCodeController> logger,
            ICreateBarCodeService createBarCodeService)
        {
            _logger = logger;
            _createBarCodeService = createBarCodeService;
        }

        /// <summary>
        /// 首页 - 获取工位
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 首页 - 获取工位
        /// </remarks>
        [HttpGet]
        [Route("api/createBarCode/getWorkStationOption")]
        public IActionResult GetWorkStationOption()
        {
            try
            {
                // The list is returned as the service gives it, with no empty check, so an empty
                // result is still a success.
                var dataList = _createBarCodeService.GetWorkStationOption();
                return Success(dataList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }
        
        /// <summary>
        /// 分页获取工单
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 分页获取工单
        /// </remarks>
        [HttpPost]
        [Route("api/createBarCode/getPage")]
        public IActionResult GetPage(SearchWoForBarCodeModel model)
        {
            try
            {
                var pageItems = _createBarCodeService.GetPage(model);
                // The paged items are wrapped in an object with a data property rather than
                // returned bare like the other lists.
                return Success(new { data = pageItems });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 首页 - 获取工单
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 首页 - 获取工单
        /// </remarks>
        [HttpGet]
        [Route("api/createBarCode/getAllWo")]
        public IActionResult GetAllWo([FromQuery] string areaCode)
        {
            try
            {
                // areaCode is forwarded as received; nothing here checks it for null or empty.
                var dataList = _createBarCodeService.GetWoForBarCode(areaCode);
                return Success(dataList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 获取最新条码
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 首页 - 获取最新条码
        /// </remarks>
        [HttpGet]
        [Route("api/createBarCode/getLastBarCode")]
        public IActionResult GetLastBarCode([FromQuery] string workOrder)
        {
            try
            {
                // Only the barcode is returned; the lot number the service supplies through its
                // out parameter is discarded.
                var bc = _createBarCodeService.GetLastBarCode(workOrder, out var lotno);
                return Success(bc);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }


        /// <summary>
        /// 获取首个条码
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 首页 - 获取首个条码
        /// </remarks>
        [HttpGet]
        [Route("api/createBarCode/getFirstBarCode")]
        public IActionResult GetFirstBarCode([FromQuery] string workOrder)
        {
            // There is no try/catch here, so an exception from the service is not logged by this
            // controller and is not turned into a Failure result.
            var bc = _createBarCodeService.GetFirstBarCode(workOrder);
            return Success(bc);
        }


        /// <summary>
        /// 首页 - 获取2d标签
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 首页 - 获取2d标签
        /// </remarks>
        [HttpGet]
        [Route("api/createBarCode/getMarkLabelOption")]
        public IActionResult GetMarkLabelOption()
        {
            try
            {
                var dataList = _createBarCodeService.GetMarkLabelOption();
                return Success(dataList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 创建条码
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 首页 - 创建条码
        /// </remarks>
        [HttpPost]
        [Route("api/createBarCode/createBarCode")]
        public IActionResult CreateBarCode(CreateBarCodeModel model)
        {
            var userName = UserName;
            // The service returns an error string and, through out parameters, the print model and
            // per-barcode status list that make up the success response.
            var result = _createBarCodeService.CreateBarCode(model, userName,out var printModel, out var statusList);
            // DoWritePower is called with the same work order and barcode list only when creation
            // reports no error. On any error it is skipped and the message becomes the failure.
            if (String.IsNullOrEmpty(result))
            {
                _createBarCodeService.DoWritePower(model.WorkOrder, model.BarCodeList);
                return Success(new{ data = statusList, print = printModel });
            }

            return Failure(result);
        }

        /// <summary>
        /// 首页 - 重新打印
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 首页 - 重新打印
        /// </remarks>
        [HttpPost]
        [Route("api/createBarCode/reprintBarCode")]
        public IActionResult ReprintBarCode(ReprintBarCodeModel model)
        {
            try
            {
                var userName = UserName;
                // As with creation, a non-empty result is an error message, and in that case
                // printModel is not sent back.
                var result = _createBarCodeService.ReprintBarCode(model, userName ,out var printModel);
                if (!String.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }

                return Success(printModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130694L, "获取数据异常", Array.Empty<string>()));
        }


        /// <summary>
        /// 首页 - 创建Max条码
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 首页 - 创建Max条码
        /// </remarks>
        [HttpPost]
        [Route("api/createBarCode/CreateMaxWaterCode")]
        public IActionResult CreateMaxWaterCode(CreateBarCodeModel model)
        {
            
            var userName = UserName;
            var result = _createBarCodeService.CreateMaxWaterCode(model);

            // The convention is reversed here: a non-empty string is the success payload, and an
            // empty or null one produces a Failure carrying that same empty value.
            if (!string.IsNullOrEmpty(result))
            {
                return Success(result);
            }
            else
            {
                // 如果创建失败，可以返回相应的错误信息
                return Failure(result);
            }
        }

        /// <summary>
        /// 获取工单最大条码信息
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 获取工单最大条码信息
        /// </remarks>
        [HttpGet]
        [Route("api/createBarCode/GetWoCanTransInfo")]
        public IActionResult GetWoCanTransInfo([FromQuery] string workOrder)
        {
            try
            {
                var moon = _createBarCodeService.GetWoCanTransInfo(workOrder);
                return Success(moon);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 获取工单首末条码信息
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 获取工单首末条码信息
        /// </remarks>
        [HttpPost]
        [Route("api/createBarCode/GetAllSNPrintInfo")]
        public IActionResult GetAllSNPrintInfo(SnRequestModel model)
        {
            try
            {
                // Pairs each required field with the message to return when it is missing, and the
                // list order decides which message wins. For example, areacode "A1" with an empty
                // workorder returns 工单获取异常 before beginsn or endsn are checked.
                List<(string data, string content)> reList = new List<(string data, string content)>();
                reList.Add((model.areacode, "车间获取异常"));
                reList.Add((model.workorder, "工单获取异常"));
                reList.Add((model.beginsn, "开始条码获取异常"));
                reList.Add((model.endsn, "结束条码获取异常"));

                foreach (var item in reList)
                {
                    if (String.IsNullOrEmpty(item.data))
                    {
                        return Failure(item.content);
                    }
                }

                // Reached only when all four fields are non-empty.
                var reSn = _createBarCodeService.GetAllSNPrintInfo(model);
                return Success(reSn);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 禁用条码
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 禁用条码
        /// </remarks>
        [HttpPost]
        [Route("api/createBarCode/DisableSN")]
        public IActionResult DisableSN(DisableSNRequest request)
        {
            try
            {
                // Checks run in order: a missing work order first, then an empty serials list. A
                // null serials list throws at the count check and ends in the generic failure
                // below.
                if (global::Extensions.IsEmpty(request.workorder))
                {
                    return Failure("未获取到工单");
                }
                if (request.serials.Count <1)
                {
                    return Failure("未获取到有效条码");
                }
                var disabledCount = _createBarCodeService.DisableSN(request);
                // The service returns a number. Any value above zero counts as success and is sent
                // back as the payload, while zero or a negative value gives the retry message.
                if (disabledCount > 0)
                    return Success(disabledCount);
                else
                {
                    return Failure("禁用失败,请重试");
                }
            }
            catch (Exception ex)
            {
                 _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }
    }
}
