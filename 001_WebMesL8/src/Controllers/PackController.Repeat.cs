/*
 * Serves the small-package (小包装) HTTP endpoints: workstation pack-rule configuration, lookups by
 * serial or pallet, module-replacement history, normal and grading packing of modules into
 * pallets, pallet stacking and PDA storage-in applications. Each action passes its request to
 * IPackService, INormalPackService or IApplyStoreService and wraps the outcome in BaseController's
 * Success or Failure. Most lookups catch exceptions, log them and turn them into a Failure
 * response. Normal packing, stacking and storage-in instead read a returned message string, where
 * null or empty means success. Normal packing also runs under a lock keyed by workstation id, so
 * the pack call and its response are produced inside that lock's callback.
 */
using Apewer;
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.Validator;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.Pack;
using WebMes_L8.Application.AC;
using Microsoft.AspNetCore.Http;
using WebMes_L8.Application.Services.Service.Pack;
using WebMes_L8.Infrastructure.Entity.L8.Pack;
using WebMes_L8.Infrastructure.Util;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.Service.Pack.Request;
using WebMes_L8.Application.Services.IService.Base.Pack;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// Every action carries an absolute Route attribute, so URLs come only from those attributes.
    /// </summary>
    [ApiController]
    public class PackController : BaseController // 小包装
    {
        private ILogger<PackController> _logger;
        private IPackService _packService;
        private readonly IUnitOfWork _unitOfWork;
        private IApplyStoreService _IapplyStoreService;
        private readonly INormalPackService _normalPackService;


        /// <summary>
        /// All five dependencies arrive through constructor injection and are stored in fields that
        /// the actions share.
        /// </summary>
        public PackController(ILogger<PackController> logger, IPackService packService, IUnitOfWork unitOfWork
            ,IApplyStoreService IapplyStoreService, INormalPackService normalPackService)
        {
            this._logger = logger;
            this._packService = packService;
            this._unitOfWork = unitOfWork;
            this._IapplyStoreService = IapplyStoreService;
            this._normalPackService = normalPackService;
        }


        /// <summary>
        /// 小包装参数配置保存
        /// </summary>
        /// <param name="request">Configpackrule.wks_id,Configpackrule.process_code,Configpackrule.power_min,Configpackrule.piece_qty,Configpackrule.org_special</param>
        /// <returns></returns>
        [HttpPost, Route("api/config/packrule")]
        public IActionResult PackRuleInOrUpdate(config_pack_rule request)
        {
            try
            {

                // The workstation id is the only field checked here, and it is checked before any
                // audit field on the request is changed.
                if (request.wks_id.IsEmpty())
                    return this.Failure(Lang.KH2(20991, "机台号不能为空"));


                // The save is stamped with the signed-in user and local server time, and the
                // machine name is always blanked, overwriting whatever the client sent.
                string name = UserName;
                request.last_update_time = DateTime.Now;
                request.last_update_user = name;
                request.last_update_machinename = "";
                // SetPackInfo's boolean goes back as the payload, so a false result still travels
                // inside a Success response.
                bool isOk = _packService.SetPackInfo(request);


                return Success(isOk);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                return this.Failure(ex);
            }

        }

        /// <summary>
        ///  根据工位Id获取规则信息
        /// </summary>
        /// <param name="WksId"></param>
        /// <returns></returns>
        [HttpPost, Route("api/config/packRuleGet")]
        public IActionResult PackRuleGet(string WksId)
        {
            try
            {
                // WksId is passed on unchecked, so a null or empty id goes to the service as it
                // is.
                List<config_pack_rule> result = _packService.GetPackInfo(WksId);
                return Success(result);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                return this.Failure(ex);
            }
        }


        /// <summary>
        /// 根据序列号获取配置表规则信息
        /// </summary>
        /// <param name="VserialOriginal"></param>
        /// <returns></returns>
        [HttpPost, Route("api/packrule/getByOriginalCode")]
        public IActionResult GetByOriginalCode(string VserialOriginal)
        {
            try
            {
                var result = _packService.GetPackInfoByCode(VserialOriginal);
                return Success(result);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                return this.Failure(ex);
            }
        }

        /// <summary>
        /// 根据托号获取工单号
        /// </summary>
        /// <param name="PalletNbr"></param>
        /// <returns></returns>
        [HttpGet, Route("api/assemblyStatus/getByPalletNbr")]
        public IActionResult GetAssemblyStatusByPalletNbr(string PalletNbr)
        {
            try
            {
                // The service returns a list of untyped objects, which is serialized as it stands.
                List<object> result = _packService.GetAssemblyStatusByPalletNbr(PalletNbr);

                return Success(result);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                return this.Failure(ex);
            }
        }



        /// <summary>
        /// 模块换片（批量）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/serial/replaceRecord")]
        public IActionResult ReplaceRecord(ReplaceRecordRequest request)
        {
            // 获取替代记录列表
            var result = _packService.PalletsModuleReplace(request.org_serial);

            // 转换为分页数据
            var page = new PageItem<pallets_module_replace>();
            // Total counts every record before paging, so the client can work out the page count
            // while DataList holds one slice.
            page.Total = result.Count;
            page.Page = request.Page;
            page.PageSize = request.PageSize;
            // Page is 1-based: Page 3 with PageSize 20 skips 40 records and takes records 41–60. A
            // Page of 1 or less gives a skip of zero or less, which Skip treats as no skip.
            page.DataList = result.Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();

            return Success(page);
        }

        [HttpPost, Route("api/pack/normalPack")]
        public IActionResult DoNormalPack(PackPalletModel model)
        {
            // The serial is trimmed before validation, so stray spaces from a scanner do not fail
            // the validator's rules.
            model.SerialCode = model.SerialCode?.Trim();
            // The user name is read here, outside the lock callback, and the callback uses the
            // copy.
            var operUser = this.UserName;
            var valid = new PackPalletModelValidator().Validate(model);
            if (!valid.IsValid)
            {
                // Only the first validation error is returned, even when several rules fail.
                return this.Failure(valid.Errors[0].ErrorMessage);
            }
            

            // The pack call runs inside WKSLocker.Lock keyed by WksId, and the IActionResult the
            // callback returns becomes this action's response.
            return WKSLocker.Lock(model.WksId, () =>
            {
                // DoPackPallet reports failure through a non-empty message and passes the
                // packed-pallet details out through the out parameter.
                var msg = this._normalPackService.DoPackPallet(model, operUser, out PackReturnModel result);
                if (!string.IsNullOrEmpty(msg))
                {
                    return this.Failure(msg);
                }

                return this.Success(result);
            });
        }




        #region 叠托

        /// <summary>
        /// 叠托功能
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/pack/getUnClosePallet")]
        public IActionResult GetUnClosePalletList()
        {
            try
            {
                var data = _normalPackService.GetUnClosePalletList();

                return Success(data);
            }
            catch (Exception ex)
            {
                // The stack trace is appended to the logged message, unlike the pack-rule actions,
                // which log only the message.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return this.Failure(ex);
            }
        }

        /// <summary>
        /// 叠托功能
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/pack/getUnClosePalletById")]
        public IActionResult GetUnClosePalletList(string v_wksId)
        {
            // Shares the method name of the parameterless overload; the two differ by route, and
            // this one narrows the result to the given workstation.
            try
            {
                var data = _normalPackService.GetUnClosePalletListById(v_wksId);

                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return this.Failure(ex);
            }
        }


        /// <summary>
        /// 叠托功能
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/pack/getSerialByPallet")]
        public IActionResult GetSerialByPallet(string pallet)
        {
            try
            {
                var data = _normalPackService.GetSerialByPallet(pallet);

                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return this.Failure(ex);
            }
        }


        /// <summary>
        /// 叠托功能
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/pack/workOrderBySer")]
        public IActionResult GetWorkOrderInfo(string pallet)
        {
            try
            {
                // The pallet argument is passed on as the key for the work-order lookup.
                List<object> data = _normalPackService.GetWorkOrderInfo(pallet);

                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return this.Failure(ex);
            }
        }


        /// <summary>
        /// 订单入库功能
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/pack/GetPalletInfoByNo")]
        public IActionResult GetPalletInfoByNo(string pallet)
        {
            try
            {
                List<object> data = _normalPackService.GetPalletInfoByNo(pallet);

                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return this.Failure(ex);
            }
        }


        #endregion
        #region 申请入库



        /// <summary>
        /// 获取待申请入库的库存组托信息
        /// </summary>
        /// <returns></returns>
        [HttpGet, Route("api/pack/pdaapplyin")]
        public IActionResult pdaApplyIn()
        {
            // StackApplyIn picks the stacked pallet still waiting for a storage-in application;
            // null means none is left.
            var command = _normalPackService.StackApplyIn();
            if (command == null)
            {
                return this.Failure("未找到可申请入库托盘，历史叠托托盘已全部申请入库");
            }

            // A new application id is created and set on the command before ExecuteApplyStorageIn,
            // which receives the command with that id already filled in.
            var applyId = this._IapplyStoreService.CreateApplyId();
            command.ApplyId = applyId;



            var operUser = this.UserName;
            command.nickName = operUser;
            // The grade fields are copied from the pallet query result into the storage model, so
            // both objects passed to ExecuteApplyStorageIn describe the same pallet.
            var addInfo = new ReturnApplyStorageModel()
            {
                PowerGrade = command.Power,
                IGrade = command.Ipm,
                Color = command.Color,
                FinalGrade = command.FinalGrade,
                CellQty = command.CellQty,
                BarType = command.BarType,
                ModuleSpec = command.ModuleSpec
            };
            var msg = this._IapplyStoreService.ExecuteApplyStorageIn(operUser, addInfo, command);
            if (!string.IsNullOrEmpty(msg))
            {
                return this.Failure(msg);
            }
            // On success msg is null or empty, so the payload carries no text.
            return this.Success(msg);
        }

        #endregion
        #region 辅助功能

        [HttpPost, Route("api/pack/SaveStackPallet")]
        public IActionResult SaveStackPallet(string pallet1, string pallet2, string username, string areacode, string classname, string resu)
        {
            // An empty result string means the stack was saved, and a non-empty one is the error
            // text. Exceptions from the service are not caught in this action.
            string result = _normalPackService.SaveStackPallet(pallet1, pallet2,username, areacode, classname, resu);
            if (string.IsNullOrEmpty(result))
            {
                return this.Success(result);
            }
            return this.Failure(result);
        }
        [HttpGet, Route("api/pack/StackPalletIsMix")]
        public IActionResult StackPalletIsMix(string pallet1, string pallet2)
        {
            try
            {
                // A true result means the two pallets would mix packing, so stacking is refused
                // with a message naming both pallets.
                bool isMix = _normalPackService.StackPalletIsMix(pallet1, pallet2);

                if (isMix)
                {
                    return this.Failure($"托盘【{pallet1}】和【{pallet2}】存在混包现象，无法叠托", "");
                }
                else
                {
                    return this.Success();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return this.Failure(ex);
            }
        }
        #endregion

        /// <summary>
        /// 分档包装页面
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, Route("api/pack/doGradingPack")]
        public IActionResult DoGradingPack(GradingPackRequest request)
        {
            // These null checks throw before the try block, so they bypass the ApiLog entries
            // below and surface as unhandled exceptions. PalletNbr is not checked and may be null.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (request.WksId == null)
            {
                throw new ArgumentNullException(nameof(request.WksId));
            }

            if (request.SerialNbr == null)
            {
                throw new ArgumentNullException(nameof(request.SerialNbr));
            }

            try
            {
                // DoGradingPack returns the pallet the serial was placed on, and only its
                // pallet_nbr is sent back.
                var pallet = _normalPackService.DoGradingPack(request.SerialNbr, request.WksId, request.PalletNbr);
                // Each call is logged with the request serialized as JSON, the outcome tag "OK" or
                // "ERROR", and either the pallet number or the exception message.
                ApiLog.Received("api/pack/doGradingPack", Json.From(request)?.ToString(), "OK", pallet.pallet_nbr);
                return Success(new
                {
                    pallet_nbr = pallet.pallet_nbr,
                });
            }
            catch (Exception ex)
            {
                ApiLog.Received("api/pack/doGradingPack", Json.From(request)?.ToString(), "ERROR", ex.Message);
                return Failure(ex);
            }
        }
    }
}
