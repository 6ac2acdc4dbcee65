/*
 * Exposes barcode endpoints for parsing a code, reading assembly status, searching, scrapping,
 * restoring and returning serials. The first three actions wrap the service in try/catch and log
 * message plus stack trace. The later ones check the request first and call the service without a
 * catch. Scrap, recover and return turn a comma-separated list into a quoted-list form before
 * passing it on. Each of them decides success by comparing the service's returned string to a
 * fixed success text; any other string is sent back as the failure message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.WorkOrder
{
    [ApiController]
    public class BarCodeController : BaseController
    {
        private readonly ILogger<BarCodeController> _logger;
        private readonly IBarCodeService _barCodeService;
        public BarCodeController(ILogger<BarCodeController> logger, IBarCodeService barCodeService)
        {
            _logger = logger;
            _barCodeService = barCodeService;
        }
        [HttpPost]
        [Route("api/barcode/barcodesubstring")]
        public IActionResult BarCodeSubstring(string code)
        {
            try
            {
                // The service returns a model whose BadMsg carries any parse error. A non-empty
                // BadMsg is sent as the failure even though the call itself did not throw.
                var model = _barCodeService.GetBarCodeSbuString(code);
                if (!string.IsNullOrEmpty(model.BadMsg))
                {
                    return Failure(model.BadMsg);
                }
                return Success(model);
            }
            catch (Exception e)
            {
                // The client gets a fixed parse-failure text instead of the exception details,
                // which go only to the log.
                _logger.LogError(e, e.Message + "---" + e.StackTrace);
                return Failure("条码解析失败");
            }
        }


        [HttpPost]
        [Route("api/barcode/getassemblystatusbybarcode")]
        public IActionResult GetAssemblyStatusByBarCode(string code)
        {
            try
            {
                var list = _barCodeService.GetAssemblyStatusByBarCode(code);
                // Only a result passing NotNull is returned. A null result and an exception both
                // produce the same fixed message, so the client cannot tell them apart.
                if (list.NotNull())
                {
                    return Success(list);
                }
                return Failure("未获取到生码信息");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "---" + e.StackTrace);
                return Failure("未获取到生码信息");
            }
        }


        [HttpPost]
        [Route("api/barcode/changeAssemblyStatus")]
        public IActionResult SetCodeSubstring()
        {
            try
            {
                // Takes no input and returns no data; success is signalled with an empty string
                // payload.
                _barCodeService.SetBarCodeSbuList1();
                return Success("");

            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "---" + e.StackTrace);
                // Unlike the other handlers, the full exception text from e.ToString() is returned
                // to the client.
                return Failure(e.ToString());
            }
        }


        /// <summary>
        /// 查询报废条码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/barcode/search")]
        public IActionResult SelectScrapBarCode(BarCodeRequest request)
        {
            // Either bound is enough; the request is rejected only when both StartBarCode and
            // EndBarCode are empty.
            if (string.IsNullOrEmpty(request.StartBarCode) && string.IsNullOrEmpty(request.EndBarCode))
            {
                return Failure(Lang.KH2(130767, "请输入条码"));
            }
            var model = _barCodeService.SelectScrapBarCode(request);
            // BadMsg is tested against null here, not emptiness as in BarCodeSubstring, so an
            // empty BadMsg counts as success.
            if (model.BadMsg != null)
            {
                return Failure(model.BadMsg);
            }
            return Success(model);
        }

        /// <summary>
        /// 报废操作
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/barcode/scrap")]
        public IActionResult BarCodeScrap(BarCodeScrapRequest request)
        {
            if (string.IsNullOrEmpty(request.BarCodes))
            {
                return Failure(Lang.KH2(130766, "请输入报废条码！"));
            }
            // Each single quote is doubled and each comma becomes ',' so the list reads as quoted
            // items. For example A01,B'2 becomes A01','B''2. The outer quotes are not added here.
            string quotedBarCodes = request.BarCodes.Replace("'", "''").Replace(",", @"','");

            // The returned string is matched exactly against the scrap success text. Any other
            // value, including null, becomes the failure message.
            var error = _barCodeService.GetAssemblyStatus(quotedBarCodes, request.UserId);

            if (error == "报废成功")
            return Success(Lang.KH2(130769, "报废成功"));
            else
        return Failure(error);
        }

        /// <summary>
        /// 恢复报废操作
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/barcode/recover")]
        public IActionResult BarCodeRecover(BarCodeScrapRequest request)
        {
            if (string.IsNullOrEmpty(request.BarCodes))
            {
                return Failure(Lang.KH2(130765, "请输入恢复条码！"));
            }
            // Uses the same quoting step as the scrap action before handing the list to the
            // service.
            string quotedBarCodes = request.BarCodes.Replace("'", "''").Replace(",", @"','");
            var error = _barCodeService.RecoverBarcode(quotedBarCodes, request.UserId);
            // Success here returns the plain text rather than the Lang.KH2 form used by the scrap
            // action.
            if (error == "恢复成功")
            {
                return Success("恢复成功");
            }
            else
            {
                return Failure(error);
            }
        }

        /// <summary>
        /// 查询条码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/barcode/searchbarcode")]
        public IActionResult SearchBarCode(BarCodeRequest request)
        {
            // Unlike the scrap search, StartBarCode is required, so an EndBarCode alone is
            // rejected.
            if (string.IsNullOrEmpty(request.StartBarCode))
            {
                return Failure(Lang.KH2(130767, "请输入条码"));
            }
            var model = _barCodeService.SearchBarCode(request);
            if (model.BadMsg != null)
            {
                return Failure(model.BadMsg);
            }
            return Success(model);
        }

        /// <summary>
        /// 序列号退回
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/barcode/serialnbrreturn")]
        public IActionResult SerialReturn(BarCodeScrapRequest request)
        {
            if (string.IsNullOrEmpty(request.BarCodes))
            {
                return Failure(Lang.KH2(130766, "请输入退回条码，进行查询！"));
            }
            // The same quoting step again; the service's reply is compared to its own fixed
            // success text.
            string quotedBarCodes = request.BarCodes.Replace("'", "''").Replace(",", @"','");
            var error = _barCodeService.SerialReturn(quotedBarCodes, request.UserId);
            if (error == "退回成功")
            {
                return Success(Lang.KH2(1, "条码退回生码站点成功"));
            }
            else
            {
                return Failure(error);
            }
        }
    }
}
