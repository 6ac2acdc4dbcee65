/*
 * Moves production between work orders. It lists the orders an area can transfer to, shows a
 * pallet's contents, and transfers a pallet, serial numbers or a whole work order to another
 * order, including the TransMoonTransWo variant. Each action calls one IPalletTransToWoService
 * method that returns a message string, where null or empty means success. Results come back
 * through out parameters or through a list the controller creates and the service fills. Transfer
 * actions pass the current UserName to the service. Exceptions are logged through ILogger: the
 * query actions fall through to a generic failure, and the transfer actions return the failure
 * with the exception attached.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class PalletTransToWoController : BaseController
    {
        private readonly ILogger<PalletTransToWoController> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IPalletTransToWoService _palletTransToWoService;

        public PalletTransToWoController(ILogger<PalletTransToWoController> logger, IUnitOfWork unitOfWork,
            IPalletTransToWoService palletTransToWoService)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _palletTransToWoService = palletTransToWoService;
        }

        /// <summary>
        /// 获取可转工单（待派工和暂停）
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        [HttpGet, Route("api/palletTransToWo/getSelectedWo")]
        public IActionResult GetSelectedWo([FromQuery] string areaCode)
        {
            try
            {
                // The service fills list through the out parameter; a non-empty msg takes
                // priority, and the list is then discarded.
                var msg = _palletTransToWoService.GetSelectedWo(areaCode, out var list);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success(list);
            }
            catch (Exception e)
            {
                // After logging, control leaves the catch and reaches the generic failure below,
                // so this action never rethrows.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            // This is reached only after a caught exception, because the success path and the
            // message-failure path both return earlier.
            return Failure(Lang.KH2(130668, $"获取数据异常"));
        }

        /// <summary>
        /// 查看托盘明细
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/palletTransToWo/getPalletDetail")]
        public IActionResult GetPalletDetail(PalletTransToWoModel model)
        {
            try
            {
                // The service returns the pallet detail through the out parameter and is judged by
                // msg, in the same way as GetSelectedWo.
                var msg = _palletTransToWoService.GetPalletDetail(model, out var entity);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success(entity);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return Failure(Lang.KH2(130668, $"获取数据异常"));
        }

        /// <summary>
        /// 确认执行托盘转工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/palletTransToWo/confirmTrans")]
        public IActionResult ConfirmTrans(ConfirmTransToModel model)
        {
            try
            {
                // UserName, inherited from BaseController, is read once here and used both for the
                // service call and for the audit log line.
                var userName = UserName;
                var msg = _palletTransToWoService.ConfirmTrans(model, userName);
                // The audit entry records the user, the time and the serialized request, and it is
                // written whether or not the service returned a message. If ConfirmTrans throws,
                // this line is skipped and only the error is logged.
                _logger.LogInformation($"{userName}于{DateTime.Now}执行托盘转工单{JsonConvert.SerializeObject(model)}");
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                return Failure(Lang.KH2(130666, $"执行异常"), e);
            }
        }

        /// <summary>
        /// 序列号转工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/TransToWo/SNTransToWo")]
        public IActionResult SerialTransWo(SerialTransWoModel model)
        {
            try
            {
                // The list starts empty and is filled by the service. On success its contents
                // become the response data, and when a message is returned it is dropped.
                List<object> list = new List<object>();
                var userName = UserName;
                var msg = _palletTransToWoService.SerialTransWo(model, list, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success(list, "转工单操作完成");
            }
            catch (Exception e)
            {
                // Only the message is logged here, without the stack trace the pallet actions
                // include.
                _logger.LogError(e, e.Message);
                return Failure(Lang.KH2(130667, $"获取异常"), e);
            }
        }

        /// <summary>
        /// 工单转工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/TransToWo/WoTransToWo")]
        public IActionResult WoTransWo(WoTransWoModel model)
        {
            try
            {
                List<object> list = new List<object>();
                var userName = UserName;
                // The list is filled by WoTransWo and returned as the data for the localized
                // completion message.
                var msg = _palletTransToWoService.WoTransWo(model, list, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success(list, Lang.KH2(20873,$"转工单操作完成"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
                return Failure(Lang.KH2(130667, $"获取异常"), e);
            }
        }

        /// <summary>
        /// 转登月工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/TransToWo/TransMoonTransWo")]
        public IActionResult TransMoonTransWo(WoTransWoModel model)
        {
            try
            {
                List<object> list = new List<object>();
                var userName = UserName;
                // This action takes the same WoTransWoModel as WoTransWo and differs only in the
                // service method it calls.
                var msg = _palletTransToWoService.TransMoonTransWo(model, list, userName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                return Success(list, Lang.KH2(20873, $"转工单操作完成"));
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
                return Failure(Lang.KH2(130667, $"获取异常"), e);
            }
        }
    }
}
