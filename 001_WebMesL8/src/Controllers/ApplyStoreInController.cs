/*
 * Exposes the store-in application workflow as HTTP endpoints: workstation apply rules, searching
 * and executing store-in applications, return-warehouse queries, bring-out, and lookup lists for
 * projects, deal types and departments. Each action does little validation itself. It passes
 * request values and, in several actions, the current UserName to the injected IApplyStoreService,
 * then wraps the outcome in a Success or Failure result from BaseController. Most service calls
 * report problems through a returned or ref error string, and any non-empty text becomes a
 * Failure. Only the search action runs inside WKSLocker.Lock, keyed by workstation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// Routes are declared on each action rather than on the class, so each endpoint's full path
    /// sits on its own Route attribute.
    /// </summary>
    [ApiController]
    public class ApplyStoreInController : BaseController
    {
        /// <summary>
        /// All three dependencies come from the constructor. The logger records exceptions caught
        /// by the try/catch actions, and the actions hand their work to the apply-store service.
        /// </summary>
        private ILogger<ApplyStoreInController> _logger;
        private IApplyStoreService _IapplyStoreService;
        private readonly IUnitOfWork _unitOfWork;

        public ApplyStoreInController(ILogger<ApplyStoreInController> logger,IApplyStoreService IapplyStoreService, IUnitOfWork unitOfWork)
        {
            _logger = logger;
            _IapplyStoreService = IapplyStoreService;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        ///  入库申请规则
        /// </summary>
        [HttpGet]
        [Route("api/config/applyrule")]
        public IActionResult PackRuleInOrUpdate(string wksId)
        {
            try
            {
                // Only the workstation code is checked. A null or empty value returns before the
                // service is called, with a message from Lang.KH2.
                if (string.IsNullOrEmpty(wksId))
                {
                    return Failure(Lang.KH2(130702L, "请传入机台编码"));
                }
                var rule = _IapplyStoreService.GetApplyRule(wksId);
                return Success(rule);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        ///  入库申请更新
        /// </summary>
        [HttpGet]
        [Route("api/closeCondition/updateStorageCondition")]
        public IActionResult UpdateStorageCondition(string wksId,string rule)
        {
            try
            {
                string useName = UserName;
                if (string.IsNullOrEmpty(wksId))
                {
                    return Failure(Lang.KH2(130702L, "请传入机台编码"));
                }
                // The rule string is passed on unchecked, so null or empty reaches the service. A
                // false return becomes a failure, and true is echoed back as the success payload.
                var updated = _IapplyStoreService.UpdateApplyRule(wksId, rule, useName);
                if (!updated)
                    return Failure(Lang.KH2(130753L, "更新失败"));
                return Success(updated);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 查询入库申请信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ApplyStorageIn/SearchApplyStorageIn")]
        public IActionResult DoCombineContainer(ApplyStorageIn model)
        {
            string useName = this.UserName;

            // Maps the cbx-prefixed filter fields of the request onto the condition model,
            // including checkRule, which the execute action does not set.
            ReturnApplyStorageModel ConditionInfo = new ReturnApplyStorageModel()
            {
                PowerGrade = model.cbxPower,
                IGrade = model.cbxIpm,
                Color = model.cbxColor,
                FinalGrade = model.cbxFinalGrade,
                CellQty = model.cbxCellQty,
                BarType = model.cbxBarType,
                ModuleSpec = model.cbxModuleSpec,
                checkRule = model.checkRule
            };


            // The service search runs inside WKSLocker.Lock keyed by model.Workstation, and
            // whatever the callback returns becomes this action's result. Exceptions are not
            // caught in this method.
            return WebMes_L8.Application.Services.Service.Pack.WKSLocker.Lock(model.Workstation, () =>
            {
                var result = _IapplyStoreService.SearchApplyStorageIn(Convert.ToInt32(model.WorkshopId), model.Workstation, model.Shift, model.InputData, ConditionInfo, model.Type, model.textareaInfo);
                // A search result with a non-empty Message is reported as a failure with that
                // text; otherwise the whole result object is returned.
                if (!string.IsNullOrEmpty(result.Message))
                {
                    return Failure(result.Message);
                }
                return Success(result);
            });
        }

        /// <summary>
        /// 执行入库申请
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ApplyStorageIn/ExecuteApplyStorageIn")]
        public IActionResult ExecuteApplyStorageIn(ExecuteApplyStorageIn model)
        {
            try
            {
                string useName = this.UserName;

                // Uses the same condition mapping as the search, but from the plainly named
                // request properties and without checkRule.
                ReturnApplyStorageModel ConditionInfo = new ReturnApplyStorageModel()
                {
                    PowerGrade = model.Power,
                    IGrade = model.Ipm,
                    Color = model.Color,
                    FinalGrade = model.FinalGrade,
                    CellQty = model.CellQty,
                    BarType = model.BarType,
                    ModuleSpec = model.ModuleSpec
                };


                string errorMsg = _IapplyStoreService.ExecuteApplyStorageIn(
                   useName,
                    ConditionInfo, model);

                // The service returns error text, and null or empty means success. The success
                // payload is therefore that same empty value.
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    return Failure(errorMsg);
                }
                return Success(errorMsg);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 查询入库
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/ReturnWarehouse/WarehouseList")]
        public IActionResult ExecuteApplyStorageIn(string code)
        {
            try
            {
               string useName = this.UserName;
                string erroMsg = string.Empty;
                // This overload shares its name with the POST action but is a GET on a different
                // route and returns the warehouse list for a code. A non-empty ref error string
                // takes priority over any list returned.
                var list = _IapplyStoreService.GetReturnData(code, ref erroMsg);


                if (!string.IsNullOrEmpty(erroMsg))
                {
                    return Failure(erroMsg);
                }
                return Success(list);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        [HttpPost]
        [Route("api/Permission/changerecord")]
        public IActionResult ChangeRecord(WebMes_L8.Infrastructure.Entity.L8.PermissionRecord record)
        {
            // The operator is overwritten with the signed-in user, so any operatorName sent by the
            // client is replaced. There is no error check here, so success is returned whenever
            // the service call does not throw.
            record.operatorName = UserName;
            _IapplyStoreService.ChangeRecord(record);
            return Success();
        }

        [HttpGet]
        [Route("api/ReturnWarehouse/assemblyStatus")]
        public IActionResult AssemblyStatusList(string code)
        {
            // Sorted ascending by pack_seq before returning. OrderBy is deferred, so the sort runs
            // when the result is enumerated, and a null sequence from the service would throw
            // ArgumentNullException.
            var list = _IapplyStoreService.GetAssemblyStatus(code).OrderBy(s => s.pack_seq);

            return Success(list);
        }

        /// <summary>
        /// 搬出
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ReturnWarehouse/BringOut")]
        public IActionResult BringOut(PackPalletRequset req)
        {
            string useName = this.UserName;
            // The same user name is passed for both user arguments of Bringout. On success the
            // payload is an empty string rather than data.
            string errorMsg = _IapplyStoreService.Bringout(req, useName, useName);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return Failure(errorMsg);
            }

            return Success("");
        }

        [HttpGet]
        [Route("api/code/GetBarcode")]
        public IActionResult GetBarcode(string pro)
        {
            // The pro value goes to the service unchecked, and the barcode it returns is sent back
            // as is.
            var barcode = _IapplyStoreService.GetBarcode(pro);
            return Success(barcode);
        }

         [HttpGet]
         [Route("api/groupInfo/GetProjectInfo")]
        public IActionResult GetProjectInfo(string groupCode)
         {
            // This action, GetDealTypeInfo and GetGroupDepartmentList follow one pattern: the ref
            // error string is checked first, and a non-empty value discards the list.
            string errorMsg = string.Empty;
            var list=_IapplyStoreService.GetWMSDealAndProject(groupCode,ref errorMsg);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return Failure(errorMsg);
            }
            return Success(list);
         }


        [HttpGet]
        [Route("api/groupInfo/GetDealTypeInfo")]
        public IActionResult GetDealTypeInfo()
        {
            string errorMsg = string.Empty;
            var list = _IapplyStoreService.GetDealTypeInfo(ref errorMsg);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return Failure(errorMsg);
            }
            return Success(list);
        }


        [HttpGet]
        [Route("api/groupInfo/GetGroupDepartmentList")]
        public IActionResult GetGroupDepartmentList()
        {
            string errorMsg = string.Empty;
            var list = _IapplyStoreService.GetGroupDepartmentList(ref errorMsg);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return Failure(errorMsg);
            }
            return Success(list);
        }

        /// <summary>
        /// 入库申请页面-入库申请列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ApplyStorageIn/GetApplyStorageInList")]
        public IActionResult GetApplyStorageInList(ApplyModel model)
        {
            string errorMsg = string.Empty;
            // Type, paging and apply-number values come straight from the request model. How page
            // and pagesize are read is left to the service.
            var list = _IapplyStoreService.GetApplyStorageInList(model.type, model.page, model.pagesize, model.applyno, ref errorMsg);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return Failure(errorMsg);
            }
            return Success(list);
        }


        [HttpPost]
        [Route("api/ApplyStorageIn/GetApplyDetailList")]
        public IActionResult GetApplyDetailList(ApplyDetailModel model)
        {

            string errorMsg = string.Empty;
            // Details are fetched by the applykey of one application, with the same ref error
            // handling as the list action.
            var list = _IapplyStoreService.GetApplyDetailList(model.applykey, ref errorMsg);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return Failure(errorMsg);
            }
            return Success(list);
        }

    }
}
