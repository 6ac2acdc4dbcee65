/*
 * Serves the packing HTTP endpoints: pack-rule save and query per workstation, lookups by original
 * serial and pallet number, transactional replacement of a module in a pallet and its history,
 * normal and grading packing, pallet stacking checks and saves, and PDA storage-in applications.
 * Each action passes its inputs to IPackService, INormalPackService or IApplyStoreService and
 * answers through BaseController's Success or Failure. Lookup actions log and convert exceptions,
 * while the write paths signal failure with a non-empty message string. Module replacement is the
 * one place this controller coordinates several service calls inside IUnitOfWork.InTran. Normal
 * packing is serialized through WKSLocker by workstation id.
 */
using Apewer;
using AutoMapper;
using FluentValidation.Results;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.Pack;
using WebMes_L8.Application.Services.Service.Pack;
using WebMes_L8.Configurations;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers
{
    /// <summary>
    ///  打包控制器
    /// </summary>
    [ApiController]
    public class PackController : BaseController
    {
        /// <summary>
        /// Dependencies are injected once per controller and shared by every action below.
        /// </summary>
        private ILogger<PackController> _logger;
        private IPackService _packService;
        private readonly IUnitOfWork _unitOfWork;
        private IApplyStoreService _IapplyStoreService;
        private readonly INormalPackService _normalPackService;

        public PackController(ILogger<PackController> logger, IPackService packService,
            IUnitOfWork unitOfWork, IApplyStoreService IapplyStoreService, INormalPackService normalPackService)
        {
            _logger = logger;
            _packService = packService;
            _unitOfWork = unitOfWork;
            _IapplyStoreService = IapplyStoreService;
            _normalPackService = normalPackService;
        }

        /// <summary>
        /// 打包规则配置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/config/packrule")]
        public IActionResult PackRuleInOrUpdate(Infrastructure.Entity.L8.config_pack_rule request)
        {
            try
            {
                // Validation happens before the audit fields are written, so a rejected request
                // leaves the incoming object untouched.
                if (request.wks_id.IsEmpty())
                {
                    return Failure(Lang.KH2(20991, "机台号不能为空"));
                }

                var cUserName = UserName;
                // Audit fields always come from the server: current user and local time, with the
                // machine name set to an empty string.
                request.last_update_time = DateTime.Now;
                request.last_update_user = cUserName;
                request.last_update_machinename = "";

                // The boolean from SetPackInfo is returned as data, not mapped to Failure.
                var isok = _packService.SetPackInfo(request);
                return Success(isok);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 获取打包规则
        /// </summary>
        /// <param name="WksId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/config/packRuleGet")]
        public IActionResult PackRuleGet(string WksId)
        {
            try
            {
                var result = _packService.GetPackInfo(WksId);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 校验与不良记录
        /// </summary>
        /// <param name="VserialOriginal"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/packrule/getByOriginalCode")]
        public IActionResult GetByOriginalCode(string VserialOriginal)
        {
            try
            {
                // The original serial is passed on as given, and whatever the service returns
                // becomes the payload.
                var result = _packService.GetPackInfoByCode(VserialOriginal);

                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }


        /// <summary>
        /// 根据板号查询外观检测结果明细
        /// </summary>
        /// <param name="PalletNbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/assemblyStatus/getByPalletNbr")]
        public IActionResult GetAssemblyStatusByPalletNbr(string PalletNbr)
        {
            try
            {
                var result = _packService.GetAssemblyStatusByPalletNbr(PalletNbr);

                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        ///  托盘模块替换
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/serial/moduleReplace")]
        public IActionResult ModuleReplace(PackRuleGetRequest request)
        {
            string userName = UserName;
            // The operator is taken from the signed-in user, not from the client, before the
            // request reaches the service.
            request.v_operator = userName;

            // Both checks run before the transaction. Nothing they return is read, so they can
            // stop the replacement only by throwing, and that exception is not caught here.
            _packService.CheckReplaceable(request.serial_original);
            _packService.CheckCanPack(request.serial_new);

            // Declared outside the lambda so the closure can set it and the result can be read
            // after InTran returns.
            string resultMsg = null;

            _unitOfWork.InTran(() =>
            {
                // The new serial's pack info is updated first, as a normal pack type cast to int.
                // A message here makes the lambda return false, so the lot update and pallet swap
                // never run.
                resultMsg = _packService.UpdateAssemblyPackInfo(request.serial_new, (int)PackTypeEnum.正常包装);
                if (!string.IsNullOrEmpty(resultMsg))
                {
                    return false;
                }
                // A lot-update failure is raised as an exception rather than a false return, so it
                // leaves through InTran instead of through resultMsg.
                string msg = _packService.UpdateAssemblyBasisLot(request.serial_new);
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new Exception(msg);
                }
                // The pallet swap runs only after both assembly updates succeeded. It is the last
                // step, so its request still carries the operator set above.
                _packService.ReplaceModuleInPallet(request);
                return true;
            });

            // Only the pack-info failure reaches this check; every other failure path ends in an
            // exception.
            if (!string.IsNullOrEmpty(resultMsg))
            {
                return Failure(resultMsg);
            }

            return Success("Replace success.");
        }

        /// <summary>
        ///  模块替换记录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/serial/replaceRecord")]
        public IActionResult ReplaceRecord(ReplaceRecordRequest request)
        {
            var dataList = _packService.PalletsModuleReplace(request.org_serial);
            var result = new PageItem<pallets_module_replace>();
            // Total is the full record count; with Page 2 and PageSize 15, DataList holds records
            // 16–30.
            result.Total = dataList.Count;
            result.Page = request.Page;
            result.PageSize = request.PageSize;
            result.DataList = dataList.Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();

            return Success(result);
        }
        [HttpPost]
        [Route("api/pack/normalPack")]
        public IActionResult DoNormalPack(PackPalletModel model)
        {
            // Trimming happens before validation, so surrounding whitespace never counts against
            // the validator.
            model.SerialCode = model.SerialCode?.Trim();
            string userName = UserName;

            var validator = new PackPalletModelValidator();
            var vdResult = validator.Validate(model);
            if (!vdResult.IsValid)
            {
                return Failure(vdResult.Errors[0].ErrorMessage);
            }

            // The whole pack, including building the response, runs inside the lock for
            // model.WksId, whose callback result is returned directly.
            return WKSLocker.Lock(model.WksId, () =>
            {
                PackReturnModel retModel;
                // An empty message means success, and retModel then carries the pack result for
                // the client.
                var msg = _normalPackService.DoPackPallet(model, userName, out retModel);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success(retModel);
            });
        }

        /// <summary>
        /// 获取当前线别所有未关闭的托盘
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/pack/getUnClosePallet")]
        public IActionResult GetUnClosePalletList()
        {
            try
            {
                // The parameterless form queries without a workstation filter.
                var result = _normalPackService.GetUnClosePalletList();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 获取未关闭的托盘包括lot的任务单信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/pack/getUnClosePalletById")]
        public IActionResult GetUnClosePalletList(string v_wksId)
        {
            try
            {
                // Same action name as the parameterless form; the route decides which one is
                // called.
                var result = _normalPackService.GetUnClosePalletListById(v_wksId);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 获取指定托盘内的所有模块序列号
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/pack/getSerialByPallet")]
        public IActionResult GetSerialByPallet(string pallet)
        {
            try
            {
                var result = _normalPackService.GetSerialByPallet(pallet);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 根据任务单号获取任务单的模块型号、包装规则、入库规则信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/pack/workOrderBySer")]
        public IActionResult GetWorkOrderInfo(string pallet)
        {
            try
            {
                var result = _normalPackService.GetWorkOrderInfo(pallet);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(ex);
            }
        }

        /// <summary>
        /// Fetches pallet details by pallet number, logging and converting any service exception
        /// like the other lookups.
        /// </summary>
        [HttpGet]
        [Route("api/pack/GetPalletInfoByNo")]
        public IActionResult GetPalletInfoByNo(string pallet)
        {
            try
            {
                var result = _normalPackService.GetPalletInfoByNo(pallet);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(ex);
            }
        }

        /// <summary>
        /// Storage-in for stacked pallets: StackApplyIn finds the next pallet waiting to apply, and
        /// null ends the request with a message that all stacked pallets have already applied.
        /// </summary>
        [HttpGet]
        [Route("api/pack/pdaapplyin")]
        public IActionResult pdaApplyIn()
        {
            var queryApply = _normalPackService.StackApplyIn();
            if (queryApply == null)
            {
                return Failure("未找到可申请入库托盘，历史叠托托盘已全部申请入库");
            }
            // The apply id is created and set on the query result before submission, so
            // ExecuteApplyStorageIn sees it in place.
            string applyId = _IapplyStoreService.CreateApplyId();
            queryApply.ApplyId = applyId;

            var userName = UserName;
            queryApply.nickName = userName;

            // Power, current, color, final grade, cell count, bar type and module spec are copied
            // one to one from the pallet query into the storage model.
            var astmodel = new ReturnApplyStorageModel()
            {
                PowerGrade = queryApply.Power,
                IGrade = queryApply.Ipm,
                Color = queryApply.Color,
                FinalGrade = queryApply.FinalGrade,
                CellQty = queryApply.CellQty,
                BarType = queryApply.BarType,
                ModuleSpec = queryApply.ModuleSpec,
            };

            string msg = _IapplyStoreService.ExecuteApplyStorageIn(userName, astmodel, queryApply);
            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }

            // Reached only when msg is null or empty, so the success payload carries no text.
            return Success(msg);

        }

        /// <summary>
        /// 叠托
        /// </summary>
        /// <param name="pallet1"></param>
        /// <param name="pallet2"></param>
        /// <param name="username"></param>
        /// <param name="areacode"></param>
        /// <param name="classname"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/pack/SaveStackPallet")]
        public IActionResult SaveStackPallet(string pallet1, string pallet2, string username, string areacode, string classname, string resu)
        {
            // Errors come back as text rather than exceptions; an empty string means the stack was
            // stored.
            string msg = _normalPackService.SaveStackPallet(pallet1, pallet2, username, areacode, classname, resu);

            if (string.IsNullOrEmpty(msg))
            {
                return Success(msg);
            }
            return Failure(msg);
        }

        /// <summary>
        /// 判断叠托的两个托盘是否存在混包
        /// </summary>
        /// <param name="pallet1"></param>
        /// <param name="pallet2"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/pack/StackPalletIsMix")]
        public IActionResult StackPalletIsMix(string pallet1, string pallet2)
        {
            try
            {
                // A true result from the mix check is the refusal case; false lets the client go
                // on to SaveStackPallet.
                var result = _normalPackService.StackPalletIsMix(pallet1, pallet2);
                if (result == true)
                {
                    return Failure("托盘【" + pallet1 + "】和【" + pallet2 + "】存在混包现象，无法叠托", "");
                }
                return Success();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(ex);
            }
        }

        /// <summary>
        /// The three required request members are checked before the try, so their
        /// ArgumentNullException escapes without an ApiLog entry.
        /// </summary>
        [HttpPost]
        [Route("api/pack/doGradingPack")]
        public IActionResult DoGradingPack(GradingPackRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (request.WksId == null) throw new ArgumentNullException(nameof(request.WksId));
            if (request.SerialNbr == null) throw new ArgumentNullException(nameof(request.SerialNbr));

            try
            {
                var pallet = _normalPackService.DoGradingPack(request.SerialNbr, request.WksId, request.PalletNbr);
                // The request JSON is logged with "OK" and the resulting pallet number on success,
                // and with "ERROR" and the message on failure.
                ApiLog.Received(
                    "api/pack/doGradingPack",
                    Apewer.Json.From(request)?.ToString(),
                    "OK",
                    pallet.pallet_nbr);
                // The anonymous object carries a single property, pallet_nbr, named after the
                // member it reads.
                return Success(new { pallet.pallet_nbr });
            }
            catch (Exception ex)
            {
                ApiLog.Received(
                    "api/pack/doGradingPack",
                    Apewer.Json.From(request)?.ToString(),
                    "ERROR",
                    ex.Message);
                return Failure(ex);
            }
        }
    }
}
