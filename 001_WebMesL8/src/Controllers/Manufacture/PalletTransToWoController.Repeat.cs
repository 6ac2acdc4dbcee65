/*
 * Moves pallets, serial numbers or whole work orders onto another work order through
 * IPalletTransToWoService. Every service call returns a message string, where null or empty means
 * success and any other text becomes the failure reply. Results come back either through an out
 * parameter (the lookups) or through a list that the controller creates and the service fills (the
 * transfers). On an exception, the lookups log it and fall through to a generic data-error reply.
 * The transfer actions log it and return the error together with the exception. The user name from
 * the base controller is passed to every transfer call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.Base;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class PalletTransToWoController : BaseController
    {
        /// <summary>
        /// A logger typed to this controller. It records exceptions, and for ConfirmTrans it also
        /// records the requested operation.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IPalletTransToWoService _palletTransToWoService;

        public PalletTransToWoController(ILogger<PalletTransToWoController> logger, IUnitOfWork unitOfWork, IPalletTransToWoService palletTransToWoService)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _palletTransToWoService = palletTransToWoService;
        }

        /// <summary>
        /// 获取选择工单
        /// </summary>
        /// <param name="areaCode">事业部</param>
        /// <returns></returns>
        [HttpGet, Route("api/palletTransToWo/getSelectedWo")]
        public IActionResult GetSelectedWo([FromQuery] string areaCode)
        {
            try
            {
                // The list is only returned when the message is empty; on failure the out value is
                // ignored.
                var message = _palletTransToWoService.GetSelectedWo(areaCode, out List<dynamic> list);
                if (!string.IsNullOrEmpty(message))
                    return Failure(message);
                return Success(list);
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace, then leaves the try block so execution reaches
                // the generic failure return below.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // Reached only after an exception, because both normal paths return inside the try.
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }

        /// <summary>
        /// 根据托盘获取工单信息
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/palletTransToWo/getPalletDetail")]
        public IActionResult GetPalletDetail(PalletTransToWoModel model)
        {
            try
            {
                // Same out-parameter contract as GetSelectedWo, but the out value is a single
                // PalletDetailModel.
                var message = _palletTransToWoService.GetPalletDetail(model, out PalletDetailModel palletDetailModel);
                if (!string.IsNullOrEmpty(message))
                    return Failure(message);
                return Success(palletDetailModel);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668, "获取数据异常"));
        }

        [HttpPost, Route("api/palletTransToWo/confirmTrans")]
        public IActionResult ConfirmTrans(ConfirmTransToModel model)
        {
            // The current user is read once and used both for the service call and for the log
            // line.
            var username = UserName;
            var message = _palletTransToWoService.ConfirmTrans(model, username);
            // Written after the service call whether it succeeded or not. It records the user, the
            // local time and the request model serialized to JSON with Newtonsoft.Json.
            // ConfirmTrans has no try block, so an exception from the service skips this line.
            _logger.LogInformation(username + "于" + DateTime.Now.ToString() + "执行托盘转工单" + JsonConvert.SerializeObject(model));
            if (!string.IsNullOrEmpty(message))
                return Failure(message);
            return Success("");
        }
        /// <summary>
        /// SN转工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/TransToWo/SNTransToWo")]
        public IActionResult SerialTransWo(SerialTransWoModel model)
        {
            try
            {
                // The service fills this list with per-item results. It is returned only with a
                // success reply and is dropped when a message comes back.
                List<object> result = new List<object>();
                string userName = UserName;
                var message = _palletTransToWoService.SerialTransWo(model, result, userName);
                if (!string.IsNullOrEmpty(message))
                    return Failure(message);
                else
                    return Success(result, "转工单操作完成");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(Lang.KH2(130667, "获取异常"), ex);
            }
        }
        [HttpPost, Route("api/TransToWo/WoTransToWo")]
        public IActionResult WoTransWo(WoTransWoModel model)
        {
            try
            {
                List<object> result = new List<object>();
                string userName = UserName;
                // Same contract as SerialTransWo, but it takes a WoTransWoModel and the success
                // text comes from Lang.KH2.
                var message = _palletTransToWoService.WoTransWo(model, result, userName);
                if (!string.IsNullOrEmpty(message))
                    return Failure(message);
                else
                    return Success(result, Lang.KH2(20873, "转工单操作完成"));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(Lang.KH2(130667, "获取异常"), ex);
            }
        }
        /// <summary>
        /// 九月专用转工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/TransToWo/TransMoonTransWo")]
        public IActionResult TransMoonTransWo(WoTransWoModel model)
        {
            try
            {
                List<object> result = new List<object>();
                string userName = UserName;
                // Takes the same model type and follows the same result-list contract as
                // WoTransWo; only the service method differs.
                var message = _palletTransToWoService.TransMoonTransWo(model, result, userName);
                if (!string.IsNullOrEmpty(message))
                    return Failure(message);
                else
                    return Success(result, Lang.KH2(20873, "转工单操作完成"));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(Lang.KH2(130667, "获取异常"), ex);
            }
        }
    }
}
