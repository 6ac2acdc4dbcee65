/*
 * Exposes the barcode-preparation HTTP API under api/createBarCode: each action passes its query
 * value or bound model to the injected ICreateBarCodeService and wraps the outcome with
 * BaseController's Success or Failure. Read actions return the service data directly. Create,
 * reprint and disable actions read a service result in which a non-empty string, or a non-positive
 * count, signals failure. Most actions catch exceptions, log the message plus stack trace, and
 * fall through to a generic localized failure. GetFirstBarCode, CreateBarCode and
 * CreateMaxWaterCode have no such catch, so their exceptions leave the action.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IPreparation;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Models.DbTable;
using WebMes_L8.Infrastructure.Utils;

namespace WebMes_L8.Controllers.Preparation
{
    /// <summary>
    /// With ApiController, complex parameters such as the request models below are bound from the
    /// request body without a FromBody attribute.
    /// </summary>
    [ApiController]
    public class CreateBarCodeController : BaseController
    {
        /// <summary>
        /// The logger and service are set once by dependency injection and are the controller's
        /// only state.
        /// </summary>
        private readonly ILogger<CreateBarCodeController> _logger;
        private readonly ICreateBarCodeService _createBarCodeService;
        public CreateBarCodeController(ILogger<CreateBarCodeController> logger, ICreateBarCodeService createBarCodeService)
        {
            _logger = logger;
            _createBarCodeService = createBarCodeService;
        }

        [HttpGet]
        [Route("api/createBarCode/getWorkStationOption")]

        public IActionResult GetWorkStationOption()
        {
            try
            {
                var datas = _createBarCodeService.GetWorkStationOption();
                return Success(datas);
            }
            catch (Exception ex)
            {
                // After logging, control leaves the catch and reaches the failure return below, so
                // a caught exception always yields that generic message.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }


        [HttpPost]
        [Route("api/createBarCode/getPage")]

        public IActionResult GetPage(SearchWoForBarCodeModel model)
        {
            try
            {
                var datas = _createBarCodeService.GetPage(model);
                // The page result is wrapped in an anonymous object, so the client receives it
                // under a datas property rather than as a bare value like the other reads.
                return Success(new { datas });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }



        [HttpGet]
        [Route("api/createBarCode/getAllWo")]

        public IActionResult GetAllWo([FromQuery] string areaCode)
        {
            try
            {
                var datas = _createBarCodeService.GetWoForBarCode(areaCode);
                return Success(datas);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }

        [HttpGet]
        [Route("api/createBarCode/getLastBarCode")]

        public IActionResult GetLastBarCode([FromQuery] string workOrder)
        {
            try
            {
                // The service's out value is discarded; only the returned barcode is sent.
                var data = _createBarCodeService.GetLastBarCode(workOrder,out _);
                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }

        [HttpGet]
        [Route("api/createBarCode/getFirstBarCode")]

        public IActionResult GetFirstBarCode([FromQuery] string workOrder)
        {
            // There is no try/catch here, so a service exception propagates out of the action
            // instead of becoming a Failure response.
            var data = _createBarCodeService.GetFirstBarCode(workOrder);
            return Success(data);
        }

        [HttpGet]
        [Route("api/createBarCode/getMarkLabelOption")]
        public IActionResult GetMarkLabelOption()
        {
            try
            {
                var datas = _createBarCodeService.GetMarkLabelOption();
                return Success(datas);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }

        [HttpPost]
        [Route("api/createBarCode/createBarCode")]

        public IActionResult CreateBarCode(CreateBarCodeModel model)
        {
            var userName = this.UserName;
            // The returned string is an error message, with empty meaning the codes were created;
            // the print result and the printed assembly_status rows come back through the out
            // parameters.
            var data = _createBarCodeService.CreateBarCode(model, userName, out ReturnPrintModel printResult, out List<assembly_status> printData);
            if (string.IsNullOrEmpty(data))
            {
                // DoWritePower runs only after a successful creation, using the request's
                // WorkOrder and BarCodeList; its result is not checked.
                _createBarCodeService.DoWritePower(model.WorkOrder, model.BarCodeList);
                return Success(new { PrintData = printData, printResult });
            }
            else
            {
                return Failure(data);
            }
        }

        [HttpPost]
        [Route("api/createBarCode/reprintBarCode")]

        public IActionResult ReprintBarCode(ReprintBarCodeModel model)
        {
            try
            {
                var userName = this.UserName;
                var data = _createBarCodeService.ReprintBarCode(model, userName, out ReturnPrintModel printResult);
                // A non-empty string from the service is an error message and is returned as the
                // failure text.
                if (!string.IsNullOrEmpty(data))
                {
                    return Failure(data);
                }
                return Success(printResult);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // This fallback uses message key 130694, unlike the 130668 key used by the other
            // actions.
            return Failure(Lang.KH2(130694, "获取数据异常"));
        }


        [HttpPost]
        [Route("api/createBarCode/CreateMaxWaterCode")]
        public IActionResult CreateMaxWaterCode(CreateBarCodeModel model)
        {
            var userName = this.UserName;
            var data = _createBarCodeService.CreateMaxWaterCode(model);
            // A non-empty service result is sent through Success, and an empty one through Failure
            // with that empty text.
            if (!string.IsNullOrEmpty(data))
            {
                return Success(data);
            }
            else
            {
                return Failure(data);
            }
        }

        [HttpGet]
        [Route("api/createBarCode/GetWoCanTransInfo")]
        public IActionResult GetWoCanTransInfo([FromQuery] string workOrder)
        {
            try
            {
                var datas = _createBarCodeService.GetWoCanTransInfo(workOrder);
                return Success(datas);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }


        [HttpPost]
        [Route("api/createBarCode/GetAllSNPrintInfo")]
        public IActionResult GetAllSNPrintInfo(SnRequestModel model)
        {
            try
            {
                // The pairs are checked in this order, and only the first empty field's message is
                // returned; for example, with areacode set but workorder empty, the workorder
                // message is sent and the service is not called.
                List<(string, string)> CheckInfo = new List<(string, string)>
                 {
                    (model.areacode,"车间获取异常"),(model.workorder,"工单获取异常"),
                                      (model.beginsn,"开始条码获取异常"),(model.endsn,"结束条码获取异常")
                 };
                foreach (var check in CheckInfo)
                {
                    if (string.IsNullOrEmpty(check.Item1))
                    {
                        return Failure(check.Item2);
                    }
                }
                var result = _createBarCodeService.GetAllSNPrintInfo(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }

        /// <summary>
        /// 禁用条码机打
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/createBarCode/DisableSN")]
        public IActionResult DisableSN(DisableSNRequest request)
        {
            try
            {

                if (request.workorder.IsEmpty())
                    return Failure("未获取到工单");
                // A null serials list would throw here; the catch below turns that into the
                // generic failure.
                if (request.serials.Count < 1)
                    return Failure("未获取到有效条码");

                var state = _createBarCodeService.DisableSN(request);
                // Any positive value from the service counts as success and is returned to the
                // client; zero or less gives the retry message.
                if (state > 0) return Success(state);
                else return Failure("禁用失败,请重试");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }
    }
}
