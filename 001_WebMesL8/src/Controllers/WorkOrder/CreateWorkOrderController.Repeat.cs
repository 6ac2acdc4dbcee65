/*
 * Serves HTTP endpoints for work orders: lookup and paging, create, copy, update, delete and sign,
 * material bill (MBom) lines, properties and code rules, attribute and nameplate grade data,
 * back-material applications and material audit. Each action passes its bound input to the
 * injected ICreateWorkOrderService and wraps the outcome with the base controller's Success or
 * Failure. Most write actions share one convention: the service returns null or empty on success
 * and error text otherwise, so the action answers Failure with that text or Success echoing
 * something from the request. Actions that pass an acting user read UserName from the base
 * controller. Routes are absolute per action, so some paths fall outside api/createWorkOrder.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.WorkOrder
{
    /// <summary>
    /// [ApiController] makes ASP.NET Core bind complex parameters such as the model classes from
    /// the request body and simple string parameters from the query string, and answer invalid
    /// model state with a 400 before an action runs.
    /// </summary>
    [ApiController]
    public class CreateWorkOrderController : BaseController
    {
        private readonly ILogger<CreateWorkOrderController> _logger;
        /// <summary>
        /// Every action delegates to this service; the controller keeps no other data between
        /// requests.
        /// </summary>
        private readonly ICreateWorkOrderService _createWorkOrderService;

        /// <summary>
        /// Both dependencies come from the dependency injection container, which by default builds
        /// a new controller for each request.
        /// </summary>
        public CreateWorkOrderController(ILogger<CreateWorkOrderController> logger,
            ICreateWorkOrderService createWorkOrderService)
        {
            _logger = logger;
            _createWorkOrderService = createWorkOrderService;
        }

        [HttpPost]
        [Route("api/createWorkOrder/getWorkOrderPage")]
        public IActionResult GetWorkOrderPage(WorkOrderModel model)
        {
            var result = _createWorkOrderService.GetWorkOrderPageList(model);
            return Success(result);
        }

        [HttpPost]
        [Route("api/createWorkOrder/getWorkOrderList")]
        public IActionResult GetWorkOrderList(GetWorkOrderModel model)
        {
            var result = _createWorkOrderService.GetWorkOrderList(model);
            return Success(result);
        }

        [HttpGet]
        [Route("api/createWorkOrder/getSingleWorkOrder")]
        public IActionResult GetSingleWorkOrder(string workOrder)
        {
            // workOrder is read from the query string and is null when the parameter is absent; it
            // is passed on as given.
            var result = _createWorkOrderService.GetWorkOrderByWo(workOrder);
            return Success(result);
        }

        [HttpGet]
        [Route("api/createWorkOrder/IsModifyPrd")]
        public IActionResult IsModifyPrd(string workorder)
        {
            // A non-empty string is treated as a refusal and sent as the failure message;
            // otherwise the null or empty value itself is what Success carries.
            var res = _createWorkOrderService.IsModifyPrd(workorder);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(res);
        }

        [HttpPost]
        [Route("api/createWorkOrder/AddWorkOrder")]
        public IActionResult AddWorkOrder(AddWorkOrderModel model)
        {
            // The service returns null or empty on success and error text otherwise; on success
            // the reply is model.WorkOrder as it stands after the call, not a value returned by
            // the service.
            var res = _createWorkOrderService.AddWorkOrder(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model.WorkOrder);
        }

        [HttpPost]
        [Route("api/createWorkOrder/CopyWorkOrder")]
        public IActionResult CopyWorkOrder(CopyWorkOrderModelNew model)
        {
            // Same string convention as AddWorkOrder, replying with model.WorkOrder read after the
            // service call.
            var res = _createWorkOrderService.CopyWorkOrder(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model.WorkOrder);
        }

        [HttpPost]
        [Route("api/createWorkOrder/UpdateWorkOrder")]
        public IActionResult UpdateWorkOrder(UpdateWorkOrderModel model)
        {
            var res = _createWorkOrderService.UpdateWorkOrder(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model.WorkOrder);
        }

        [HttpPost]
        [Route("api/createWorkOrder/UpdateWorkOrderAboutNum")]
        public IActionResult UpdateWorkOrderAboutNum(UpdateWorkOrderAboutNumModel model)
        {
            // Same convention, but this model names the number Workorder, with a lower-case o.
            var res = _createWorkOrderService.UpdateWorkOrderAboutNum(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model.Workorder);
        }

        [HttpPost]
        [Route("api/createWorkOrder/DeleteWorkOrder")]
        public IActionResult DeleteWorkOrder(DeleteWorkOrderModel model)
        {
            // The service result is wrapped in Success without the empty-string check used by the
            // neighbouring actions, so the client must read the payload to learn the outcome.
            var res = _createWorkOrderService.DeleteWorkOrder(model);
            return Success(res);
        }

        // 工单注销
        [HttpPost]
        [Route("api/createWorkOrder/SignOutWorkOrder")]
        public IActionResult SignOutWorkOrder(DeleteWorkOrderModel model)
        {
            // Shares DeleteWorkOrderModel with DeleteWorkOrder and, like it, returns the service
            // result inside Success whatever it holds.
            var res = _createWorkOrderService.SignOutWorkOrder(model); ;
            return Success(res);
        }

        [HttpPost]
        [Route("api/createWorkOrder/SignWorkOrder")]
        public IActionResult SignWorkOrder(SignWorkOrderModel model)
        {
            // Error text or empty, as for AddWorkOrder; the success reply is model.WorkOrder.
            var res = _createWorkOrderService.SignWorkOrder(model);
            if (!string.IsNullOrEmpty(res))
            {
                return Failure(res);
            }
            else
            {
                return Success(model.WorkOrder);
            }
        }

        [HttpPost]
        [Route("api/createWorkOrder/SignWorkOrderMultiple")]
        public IActionResult SignWorkOrderMultiple(SignWorkOrderMultipleModel model)
        {
            // Same convention as the single-order action, also echoing model.WorkOrder on success.
            var res = _createWorkOrderService.SignWorkOrderMultiple(model);
            if (!string.IsNullOrEmpty(res))
            {
                return Failure(res);
            }
            else
            {
                return Success(model.WorkOrder);
            }
        }
        #region 用料清单相关
        [HttpPost]
        [Route("api/createWorkOrder/addMBom")]
        public IActionResult AddMBom(MBomModel model)
        {
            // The MBom actions do no error-string check; results are returned in Success, or an
            // empty Success is sent once the call returns.
            var res = _createWorkOrderService.AddMBom(model);
            return Success(res);
        }

        [HttpPost]
        [Route("api/createWorkOrder/deleteMBom")]
        public IActionResult DeleteMBom(DeleteMBomModel model)
        {
            var res = _createWorkOrderService.DeleteMBom(model);
            return Success(res);
        }

        [HttpPost]
        [Route("api/createWorkOrder/saveMBom")]
        public IActionResult SaveMBom(SaveMBomModel model)
        {
            var res = _createWorkOrderService.SaveMBom(model);
            return Success(res);
        }

        [HttpGet]
        [Route("api/createWorkOrder/getMBom")]
        public IActionResult GetMBom(string workOrder)
        {
            var result=_createWorkOrderService.GetMBom(workOrder);
            return Success(result);
        }

        [HttpGet]
        [Route("api/createWorkOrder/getMBomMfg")]
        public IActionResult GetMBomMfg(string workOrder)
        {
            var res = _createWorkOrderService.GetMBomMfg(workOrder);
            return Success(res);
        }

        /// <summary>
        /// GET and POST overloads share each of the three item routes below; the verb attribute
        /// picks the overload, and the POST form reads the same fields from an MbomEditModel body
        /// and calls the GET form.
        /// </summary>
        [HttpGet]
        [Route("api/createWorkOrder/addMbomItem")]
        public IActionResult AddMBomItem(string workorder, string part_nbr)
        {
            var res = _createWorkOrderService.AddMBomItem(workorder, part_nbr);
            return Success(res);
        }

        [HttpPost]
        [Route("api/createWorkOrder/addMbomItem")]
        public IActionResult AddMBomItem(MbomEditModel model)
        {
            // A direct method call, not a redirect: no second HTTP request is made, and a null
            // workorder or part_nbr is passed on as null.
            return AddMBomItem(model.workorder, model.part_nbr);
        }

        [HttpGet]
        [Route("api/createWorkOrder/deleteMbomItem")]
        public IActionResult DeleteMBomItem(string workorder, string part_nbr)
        {
            // Any value the service returns is not used; the action answers Success() with no
            // payload whenever the call returns.
            _createWorkOrderService.DeleteMBomItem(workorder, part_nbr);
            return Success();
        }

        [HttpPost]
        [Route("api/createWorkOrder/deleteMbomItem")]
        public IActionResult DeleteMBomItem(MbomEditModel model)
        {
            return DeleteMBomItem(model.workorder, model.part_nbr);
        }

        [HttpGet]
        [Route("api/createWorkOrder/setMbomSupplier")]
        public IActionResult SetMBomSupplier(string workorder, string part_nbr, string supplier_code)
        {
            // Like deleteMbomItem, the reply is an empty Success once the call returns;
            // supplier_code is passed through as given, null included.
            _createWorkOrderService.SetMBomSupplier(workorder, part_nbr,supplier_code);
            return Success();
        }

        [HttpPost]
        [Route("api/createWorkOrder/setMbomSupplier")]
        public IActionResult SetMBomSupplier(MbomEditModel model)
        {
            return SetMBomSupplier(model.workorder, model.part_nbr, model.supplier_code);
        }
        #endregion


        #region 工单属性

        [HttpGet]
        [Route("api/createWorkOrder/getProperty")]
        public IActionResult GetProperty(string workOrder)
        {
            var res = _createWorkOrderService.GetWorkOrderProperty(workOrder);
            return Success(res);
        }

        [HttpPost]
        [Route("api/createWorkOrder/updateProperty")]
        public IActionResult UpdateProperty(WoPropertyModel model)
        {
            // On success the reply is an empty string rather than the model or a key.
            var res = _createWorkOrderService.SaveWorkOrderProperty(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }

        /// <summary>
        /// List overload with its own route, so it does not clash with the single-model route
        /// above; it calls the service's list overload under the same empty-string convention.
        /// </summary>
        [HttpPost]
        [Route("api/createWorkOrder/updatePropertylist")]
        public IActionResult UpdateProperty(List<WoProperty> model)
        {
            var res = _createWorkOrderService.SaveWorkOrderProperty(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }
        #endregion


        //含规则属性
        [HttpPost]
        [Route("api/createWorkOrder/updateCodeRule")]
        public IActionResult UpdateCodeRule(WoCodeRuleModel model)
        {
            // Unlike the serial and pallet variants below, this one passes no user name to the
            // service.
            var res = _createWorkOrderService.UpdateWorkOrderCodeRule(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }

        //含规则属性
        [HttpPost]
        [Route("api/createWorkOrder/updateSerialCodeRule")]
        public IActionResult UpdateSerialCodeRule(WoCodeRuleModel model)
        {
            // UserName from the base controller is handed to the service alongside the model.
            var username=this.UserName;
            var res = _createWorkOrderService.UpdateSerialCodeRule(model, username);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }

        //含规则属性
        [HttpPost]
        [Route("api/createWorkOrder/updatePalletCodeRule")]
        public IActionResult UpdatePalletCodeRule(WoCodeRuleModel model)
        {
            // Same pattern as UpdateSerialCodeRule, calling the pallet rule update instead.
            var username = this.UserName;
            var res = _createWorkOrderService.UpdatePalletCodeRule(model, username);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }

        [HttpGet]
        [Route("api/createWorkOrder/getWoAttributeData")]
        public IActionResult GetWoAttributeData(string workOrder)
        {
            var res = _createWorkOrderService.GetWoAttributeData(workOrder);
            return Success(res);
        }

        [HttpPost]
        [Route("api/createWorkOrder/addWoAttributeData")]
        public IActionResult AddWoAttributeData(AddWoAttributeDataModel model)
        {
            // On success the whole request model is echoed back, not a key.
            var res = _createWorkOrderService.AddWoAttributeData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        [HttpPost]
        [Route("api/createWorkOrder/updateWoAttributeData")]
        public IActionResult UpdateWoAttributeData(UpdateWoAttributeDataModel model)
        {
            var res = _createWorkOrderService.UpdateWoAttributeData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        [HttpPost]
        [Route("api/createWorkOrder/deleteWoAttributeData")]
        public IActionResult DeleteWoAttributeData(DeleteWoAttributeDataModel model)
        {
            // Delete also echoes the request model on success, not just its key.
            var res = _createWorkOrderService.DeleteWoAttributeData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        /// <summary>
        /// These nameplate grade actions sit under api/WorkOrderSetting although declared here;
        /// only the route attribute decides the URL.
        /// </summary>
        [HttpGet]
        [Route("api/WorkOrderSetting/getWoNamplateGradeData")]
        public IActionResult getWoNamplateGradeData(string workOrder)
        {
            var res = _createWorkOrderService.getWoNamplateGradeData(workOrder);
            return Success(res);
        }

         [HttpPost]
        [Route("api/WorkOrderSetting/addWoNamplateGradeData")]
        public IActionResult AddWoNamplateGradeData(AddNPGradeDataModel model)
        {
            var res = _createWorkOrderService.AddWoNamplateGradeData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        [HttpGet]
        [Route("api/WorkOrderSetting/deleteWoNamplateGradeData")]
        public IActionResult DeleteWoNamplateGradeData(string ID)
        {
            // Deletion by ID is exposed as GET with ID from the query string; on success the same
            // ID is echoed back.
            var res = _createWorkOrderService.DeleteWoNamplateGradeData(ID);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(ID);
        }

        [HttpPost]
        [Route("api/backMaterial/applyBackMaterial")]
        public IActionResult SaveBackMaterial(BackMaterial model)
        {
            // A null or empty backNum is rejected with Failure before the service is called.
            if (string.IsNullOrEmpty(model.backNum))
            {
                return Failure(Lang.KH2(130778, "暂未获取到申请单号"));
            }
            // The literal text "undefined" is treated like an empty value: ErpSalesmanKey =
            // "undefined" becomes "", as does any value IsEmpty() reports; other values are kept.
            // The caption on the next line gets the same treatment.
            model.ErpSalesmanKey = model.ErpSalesmanKey.IsEmpty() || model.ErpSalesmanKey == "undefined" ? "" : model.ErpSalesmanKey;
            model.ErpSalesmanCaption = model.ErpSalesmanCaption.IsEmpty() || model.ErpSalesmanCaption == "undefined" ? "" : model.ErpSalesmanCaption;
            var username=this.UserName;
            // The normalised model goes to the service with the caller's UserName; its result is
            // returned in Success without an error check.
            var res = _createWorkOrderService.SaveBackMaterial(model, username);
            return Success(res);
        }

        [HttpPost]
        [Route("api/backMaterial/packagesCheck")]
        public IActionResult PackagesCheck(PackageCheck model)
        {
            string username=this.UserName;
            var res = _createWorkOrderService.CheckPackages(model, username);
            return Success(res);
        }

        [HttpPost]
        [Route("api/backMaterial/getPackages")]
        public IActionResult GetPackages(PackageCheck model)
        {
            // Only the packages member is forwarded; no other field of PackageCheck reaches the
            // service.
            var packages = model.packages;
            string username=this.UserName;
            var res = _createWorkOrderService.GetPackages(packages, username);
            return Success(res);
        }

        [HttpPost]
        [Route("api/backMaterial/CheckMaterial")]
        public IActionResult SaveCheckMaterial(BackMaterial model)
        {
            // Same backNum guard as applyBackMaterial, but the salesman fields are not normalised
            // here.
            if (string.IsNullOrEmpty(model.backNum))
            {
                return Failure(Lang.KH2(130778, "暂未获取到申请单号"));
            }
            var username=this.UserName;
            var res = _createWorkOrderService.CheckMaterial(model, username);
            return Success(res);
        }
        [HttpGet]
        [Route("api/backMaterial/GetApply")]
        public IActionResult GetApply()
        {
            var res = _createWorkOrderService.GetSaveApply();
            return Success(res);
        }

        [HttpGet]
        [Route("api/backMaterial/GetMaterialCheck")]
        public IActionResult GetMaterialCheck()
        {
            var res = _createWorkOrderService.GetMaterialCheck();
            return Success(res);
        }

        [HttpGet]
        [Route("api/backMaterial/GetBatchMaterial")]
        public IActionResult GetBatchMaterialList(string backNum)
        {
            // backNum from the query selects the application; the Check variant below calls a
            // separate service method with the same key.
            var res = _createWorkOrderService.GetSaveBatchMaterial(backNum);
            return Success(res);
        }

        [HttpGet]
        [Route("api/backMaterial/GetBatchMaterialCheck")]
        public IActionResult GetBatchMaterialListCheck(string backNum)
        {
            var res = _createWorkOrderService.GetSaveBatchMaterialcheck(backNum);
            return Success(res);
        }


        [HttpGet]
        [Route("api/backMaterial/GetLotMaterial")]
        public IActionResult GetLotMaterialList(string backNum, string origid)
        {
            // Lot lines are selected by both backNum and origid, each from the query string.
            var res = _createWorkOrderService.GetSaveLotMaterial(backNum, origid);
            return Success(res);
        }
        //获取物料申请列表
        [HttpPost]
        [Route("api/MaterialAudit/getMaterialAuditList")]
        public IActionResult GetApplyStorageInList()
        {
            // The service reports errors through this ref string, not its return value; it starts
            // empty, so any non-empty text afterwards means failure and the list is discarded.
            string errorText = string.Empty;
            var list = _createWorkOrderService.getMaterialAuditList(ref errorText);
            if (!string.IsNullOrEmpty(errorText))
            {
                return Failure(errorText);
            }
            return Success(list);
        }

        //审批物料申请
        [HttpPost]
        [Route("api/MaterialAudit/auditMaterialAudit")]
        public IActionResult ExecuteApplyStorageIn(Key key)
        {
            var User = this.UserName;

            // Here the error is the return value; on success Success carries that same null or
            // empty string.
            string errorText = _createWorkOrderService.auditMaterialAudit(key.key);
            if (!string.IsNullOrEmpty(errorText))
            {
                return Failure(errorText);
            }
            return Success(errorText);
        }

        //审批不通过物料申请
        [HttpPost]
        [Route("api/MaterialAudit/auditMaterialAuditDetailReject")]
        public IActionResult auditMaterialAuditDetailReject(Key key)
        {
            var User = this.UserName;

            // Rejection uses both key.key and key.entrykey from the body; the result follows the
            // empty-means-success rule.
            string errorText = _createWorkOrderService.auditMaterialAuditDetailReject(key.key, key.entrykey);
            if (!string.IsNullOrEmpty(errorText))
            {
                return Failure(errorText);
            }
            return Success(errorText);
        }
    }
}
