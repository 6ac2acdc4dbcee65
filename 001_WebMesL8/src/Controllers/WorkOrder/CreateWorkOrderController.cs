/*
 * Exposes the work-order HTTP API: listing, reading, creating, copying, updating, signing and
 * voiding work orders; editing their MBOM, properties, code rules, extended attributes and
 * nameplate grade data; and handling material-return applications, checks and audits. Each action
 * is a thin wrapper. It forwards the bound request model or query values to the injected
 * ICreateWorkOrderService and turns the outcome into Success or Failure from BaseController. Many
 * mutating calls share one contract: the service returns a string that is null or empty on success
 * and otherwise holds the error text passed to Failure. Many read calls instead catch exceptions,
 * log them and fall through to a generic Failure message. The controller holds no state between
 * requests beyond its two injected dependencies.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.WorkOrder
{
    /// <summary>
    /// With ApiController, complex parameters such as the *Model types are bound from the JSON body
    /// and simple string parameters from the query string. Invalid model state is answered with a
    /// 400 before an action runs. Every action must carry an attribute route, and here each route
    /// is a full path with no class-level prefix.
    /// </summary>
    [ApiController]
    public class CreateWorkOrderController : BaseController
    {
        /// <summary>
        /// Used only inside catch blocks; each entry passes the exception object and also puts its
        /// message and stack trace into the text, joined by three dashes.
        /// </summary>
        private readonly ILogger<CreateWorkOrderController> _logger;
        /// <summary>
        /// Carries all work-order logic and data access; every action delegates to it and none
        /// reads or writes data itself.
        /// </summary>
        private readonly ICreateWorkOrderService _createWorkOrderService;

        /// <summary>
        /// Both dependencies come from the ASP.NET Core container for each controller instance;
        /// nothing is checked here, so a missing registration fails when the controller is
        /// activated rather than inside an action.
        /// </summary>
        public CreateWorkOrderController(ILogger<CreateWorkOrderController> logger, ICreateWorkOrderService createWorkOrderService)
        {
            _logger = logger;
            _createWorkOrderService = createWorkOrderService;
        }
        /// <summary>
        /// 订单列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/getWorkOrderPage")]
        public IActionResult GetWorkOrderPage(WorkOrderModel model)
        {
            // Any exception from the paged query is logged and swallowed, so the client gets the
            // generic failure below instead of an error status.
            try
            {
                var data = _createWorkOrderService.GetWorkOrderPageList(model);
                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            // Reached only after an exception; the first few read actions use message code 130603,
            // while most later ones use 130735 with the same fallback text.
            return Failure(Lang.KH2(130603, "操作异常"));
        }


        [HttpPost]
        [Route("api/createWorkOrder/getWorkOrderList")]
        public IActionResult GetWorkOrderList(GetWorkOrderModel model)
        {
            // Same catch-and-fall-through shape as the paged list, but it binds GetWorkOrderModel
            // and returns whatever GetWorkOrderList produces.
            try
            {

                var data = _createWorkOrderService.GetWorkOrderList(model);
                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }



        /// <summary>
        /// 获取单个WorkOrder
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/createWorkOrder/getSingleWorkOrder")]
        public IActionResult GetSingleWorkOrder(string workOrder)
        {
            try
            {
                // workOrder comes from the query string and is passed on unchecked, so a null or
                // empty number reaches the service as is.
                var data = _createWorkOrderService.GetWorkOrderByWo(workOrder);
                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 判断工单Model是否能进行修改 
        /// </summary>
        /// <param name="workorder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/createWorkOrder/IsModifyPrd")]
        public IActionResult IsModifyPrd(string workorder)
        {
            // No catch here; a non-empty reason from the service becomes the Failure message, and
            // on success Success receives the null or empty string itself.
            var ret = _createWorkOrderService.IsModifyPrd(workorder);
            if (!string.IsNullOrEmpty(ret))
            {
                return Failure(ret);
            }
            return Success(ret);
        }


        /// <summary>
        /// 新建工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/AddWorkOrder")]
        public IActionResult AddWorkOrder(AddWorkOrderModel model)
        {
            // Service errors come back as text and become Failure; an exception is not caught, so
            // it leaves the action for the framework's error handling instead of producing
            // Failure.
            var ret = _createWorkOrderService.AddWorkOrder(model);
            if (!string.IsNullOrEmpty(ret))
            {
                return Failure(ret);
            }
            // The work order number is read from the model after the service call and sent back as
            // the success payload.
            return Success(model.WorkOrder);
        }

        /// <summary>
        /// 复制工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/CopyWorkOrder")]
        public IActionResult CopyWorkOrder(CopyWorkOrderModelNew model)
        {
            // Copy follows the same string-result contract as AddWorkOrder; on success the payload
            // is the model's WorkOrder, read after the call.
            var ret = _createWorkOrderService.CopyWorkOrder(model);
            if (!string.IsNullOrEmpty(ret))
            {
                return Failure(ret);
            }
            return Success(model.WorkOrder);
        }


        /// <summary>
        /// 更新工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/UpdateWorkOrder")]
        public IActionResult UpdateWorkOrder(UpdateWorkOrderModel model)
        {
            // Same contract: empty text means the update went through, and anything else is
            // returned as the failure message.
            var ret = _createWorkOrderService.UpdateWorkOrder(model);
            if (!string.IsNullOrEmpty(ret))
            {
                return Failure(ret);
            }
            return Success(model.WorkOrder);
        }
        /// <summary>
        /// 工单与数量相关修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/UpdateWorkOrderAboutNum")]
        public IActionResult UpdateWorkOrderAboutNum(UpdateWorkOrderAboutNumModel model)
        {
            // Quantity-related changes use their own model and service call; this model's property
            // is spelled Workorder with a lower-case o, unlike the other update models.
            var ret = _createWorkOrderService.UpdateWorkOrderAboutNum(model);
            if (!string.IsNullOrEmpty(ret))
            {
                return Failure(ret);
            }
            return Success(model.Workorder);
        }


        /// <summary>
        /// 作废工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/DeleteWorkOrder")]
        public IActionResult DeleteWorkOrder(DeleteWorkOrderModel model)
        {
            try
            {
                // The service result is not inspected: whatever DeleteWorkOrder returns is wrapped
                // in Success, and only an exception leads to the 130735 failure.
                var ret = _createWorkOrderService.DeleteWorkOrder(model);
                return Success(ret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }

        /// <summary>
        /// 取消签核工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/SignOutWorkOrder")]
        public IActionResult SignOutWorkOrder(DeleteWorkOrderModel model)
        {
            try
            {
                // Reuses DeleteWorkOrderModel as its input and, like DeleteWorkOrder, returns the
                // service result through Success unchecked.
                var ret = _createWorkOrderService.SignOutWorkOrder(model);
                return Success(ret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 工单签核
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/SignWorkOrder")]
        public IActionResult SignWorkOrder(SignWorkOrderModel model)
        {
            // Single sign-off uses the empty-string-means-success contract and has no catch.
            var ret = _createWorkOrderService.SignWorkOrder(model);
            if (!string.IsNullOrEmpty(ret))
            {
                return Failure(ret);
            }
            return Success(model.WorkOrder);
        }
        /// <summary>
        /// 工单批量签核
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/SignWorkOrderMultiple")]
        public IActionResult SignWorkOrderMultiple(SignWorkOrderMultipleModel model)
        {
            // Batch sign-off binds SignWorkOrderMultipleModel but still answers with its WorkOrder
            // property on success, under the same empty-string rule.
            var ret = _createWorkOrderService.SignWorkOrderMultiple(model);
            if (!string.IsNullOrEmpty(ret))
            {
                return Failure(ret);
            }
            return Success(model.WorkOrder);
        }

        /// <summary>
        /// 添加工单MBOM
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/addMBom")]
        public IActionResult AddMBom(MBomModel model)
        {
            try
            {
                // AddMBom, DeleteMBom and SaveMBom all wrap the service result in Success
                // unchecked and turn only exceptions into the generic failure.
                var ret = _createWorkOrderService.AddMBom(model);
                return Success(ret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 删除工单MBOM
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/deleteMBom")]
        public IActionResult DeleteMBom(DeleteMBomModel model)
        {
            try
            {
                var ret = _createWorkOrderService.DeleteMBom(model);
                return Success(ret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }

        /// <summary>
        /// 保存工单MBOM
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/saveMBom")]
        public IActionResult SaveMBom(SaveMBomModel model)
        {
            try
            {
                var ret = _createWorkOrderService.SaveMBom(model);
                return Success(ret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }

        /// <summary>
        /// 查询工单MBOM
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/createWorkOrder/getMBom")]
        public IActionResult GetMBom(string workOrder)
        {
            try
            {
                // GetMBom and GetMBomMfg have the same shape and differ only in which service
                // query they call.
                var data = _createWorkOrderService.GetMBom(workOrder);
                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130735, "操作异常"));
        }

        [HttpGet]
        [Route("api/createWorkOrder/getMBomMfg")]
        public IActionResult GetMBomMfg(string workOrder)
        {
            try
            {
                var data = _createWorkOrderService.GetMBomMfg(workOrder);
                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130735, "操作异常"));
        }

        [HttpGet]
        [Route("api/createWorkOrder/addMbomItem")]
        public IActionResult AddMBomItem(string workorder, string part_nbr, string process_code)
        {
            // The GET form takes query values. Its POST twin on the same route binds MbomEditModel
            // from the body and calls back into this overload, so both verbs run one code path.
            var data = _createWorkOrderService.AddMBomItem(workorder, part_nbr, process_code);
            return Success(data);
        }
        [HttpPost]
        [Route("api/createWorkOrder/addMbomItem")]
        public IActionResult AddMBomItem(MbomEditModel model)
        {
            // Delegating keeps one implementation; a field missing from the JSON body binds as
            // null and is passed on unchanged.
            return AddMBomItem(model.workorder, model.part_nbr, model.process_code);
        }

        [HttpGet]
        [Route("api/createWorkOrder/deleteMbomItem")]
        public IActionResult DeleteMBomItem(string workorder, string part_nbr)
        {
            // Any result of the service call is discarded; Success with no payload follows
            // whenever no exception is thrown.
            _createWorkOrderService.DeleteMBomItem(workorder, part_nbr);
            return Success();
        }
        [HttpPost]
        [Route("api/createWorkOrder/deleteMbomItem")]
        public IActionResult DeleteMBomItem(MbomEditModel model)
        {
            // The POST form reads only workorder and part_nbr from MbomEditModel.
            return DeleteMBomItem(model.workorder, model.part_nbr);
        }

        [HttpGet]
        [Route("api/createWorkOrder/setMbomSupplier")]
        public IActionResult SetMBomSupplier(string workorder, string part_nbr, string supplier_code)
        {
            // As with item deletion, the service result is not used and Success carries no data.
            _createWorkOrderService.SetMBomSupplier(workorder, part_nbr, supplier_code);
            return Success();
        }
        [HttpPost]
        [Route("api/createWorkOrder/setMbomSupplier")]
        public IActionResult SetMBomSupplier(MbomEditModel model)
        {
            // Reuses MbomEditModel, this time reading supplier_code in addition to workorder and
            // part_nbr.
            return SetMBomSupplier(model.workorder, model.part_nbr, model.supplier_code);
        }

        /// <summary>
        /// 获取工单属性
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/createWorkOrder/getProperty")]
        public IActionResult GetProperty(string workOrder)
        {
            // Read without try/catch, so an exception here escapes to the framework rather than
            // producing Failure.
            var ret = _createWorkOrderService.GetWorkOrderProperty(workOrder);
            return Success(ret);
        }


        /// <summary>
        /// 保存工单属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/updateProperty")]
        public IActionResult UpdateProperty(WoPropertyModel model)
        {
            try
            {
                // SaveWorkOrderProperty is overloaded on the service; this form takes a single
                // WoPropertyModel and returns error text or empty.
                var data = _createWorkOrderService.SaveWorkOrderProperty(model);
                if (!string.IsNullOrEmpty(data))
                {
                    return Failure(data);
                }
                // Success carries an empty string, not the saved data.
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }
        /// <summary>
        /// 保存工单属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/updatePropertylist")]
        public IActionResult UpdateProperty(List<WoProperty> model)
        {
            // The list overload on updatePropertylist saves many WoProperty entities in one call;
            // unlike the single-model action it has no catch, so exceptions are not turned into
            // Failure.
            var data = _createWorkOrderService.SaveWorkOrderProperty(model);
            if (!string.IsNullOrEmpty(data))
            {
                return Failure(data);
            }
            return Success("");
        }


        /// <summary>
        /// 工单编码规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/updateCodeRule")]
        public IActionResult UpdateCodeRule(WoCodeRuleModel model)
        {
            try
            {

                // UpdateWorkOrderCodeRule receives only the model, whereas the serial and pallet
                // rule saves below also receive UserName.
                var data = _createWorkOrderService.UpdateWorkOrderCodeRule(model);
                if (!string.IsNullOrEmpty(data))
                {
                    return Failure(data);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 工单编码规则--保存流水号规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/updateSerialCodeRule")]
        public IActionResult UpdateSerialCodeRule(WoCodeRuleModel model)
        {
            try
            {
                // UserName comes from BaseController and is handed to the service with the model.
                var user = this.UserName;
                var data = _createWorkOrderService.UpdateSerialCodeRule(model, user);
                if (!string.IsNullOrEmpty(data))
                {
                    return Failure(data);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }
        /// <summary>
        /// 工单编码规则--保存栈板号规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/updatePalletCodeRule")]
        public IActionResult UpdatePalletCodeRule(WoCodeRuleModel model)
        {
            try
            {
                var user = this.UserName;
                // Same flow as the serial number rule, routed to UpdatePalletCodeRule with the
                // same WoCodeRuleModel type.
                var data = _createWorkOrderService.UpdatePalletCodeRule(model, user);
                if (!string.IsNullOrEmpty(data))
                {
                    return Failure(data);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 获取工单扩展属性
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/createWorkOrder/getWoAttributeData")]
        public IActionResult GetWoAttributeData(string workOrder)
        {
            // Extended attributes are read with no catch, and a null workOrder is passed through.
            var ret = _createWorkOrderService.GetWoAttributeData(workOrder);
            return Success(ret);
        }


        /// <summary>
        /// 保存工单扩展属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/addWoAttributeData")]
        public IActionResult AddWoAttributeData(AddWoAttributeDataModel model)
        {
            try
            {
                // AddWoAttributeData, UpdateWoAttributeData and DeleteWoAttributeData combine both
                // styles. Error text from the service becomes Failure, an exception is logged and
                // becomes the 130735 failure, and success echoes the whole request model back.
                var ret = _createWorkOrderService.AddWoAttributeData(model);
                if (!string.IsNullOrEmpty(ret))
                {
                    return Failure(ret);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 更新工单扩展属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/updateWoAttributeData")]
        public IActionResult UpdateWoAttributeData(UpdateWoAttributeDataModel model)
        {
            try
            {
                var ret = _createWorkOrderService.UpdateWoAttributeData(model);
                if (!string.IsNullOrEmpty(ret))
                {
                    return Failure(ret);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 删除工单扩展属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/createWorkOrder/deleteWoAttributeData")]
        public IActionResult DeleteWoAttributeData(DeleteWoAttributeDataModel model)
        {
            try
            {
                var ret = _createWorkOrderService.DeleteWoAttributeData(model);
                if (!string.IsNullOrEmpty(ret))
                {
                    return Failure(ret);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 铭牌阶级数据
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/WorkOrderSetting/getWoNamplateGradeData")]
        public IActionResult getWoNamplateGradeData(string workOrder)
        {
            // These nameplate grade actions sit in this controller but answer under
            // api/WorkOrderSetting, because each route is written as a full path.
            try
            {
                var data = _createWorkOrderService.getWoNamplateGradeData(workOrder);
                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 新增铭牌阶级数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/WorkOrderSetting/addWoNamplateGradeData")]
        public IActionResult AddWoNamplateGradeData(AddNPGradeDataModel model)
        {
            try
            {
                var ret = _createWorkOrderService.AddWoNamplateGradeData(model);
                if (!string.IsNullOrEmpty(ret))
                {
                    return Failure(ret);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }


        /// <summary>
        /// 删除铭牌阶级数据
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/WorkOrderSetting/deleteWoNamplateGradeData")]
        public IActionResult DeleteWoNamplateGradeData(string ID)
        {
            try
            {
                // ID arrives as a string query value and goes to the service unchecked; on success
                // it is echoed back as the payload.
                var ret = _createWorkOrderService.DeleteWoNamplateGradeData(ID);
                if (!string.IsNullOrEmpty(ret))
                {
                    return Failure(ret);
                }
                return Success(ID);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130735, "操作异常"));
        }

        #region 退料申请

        /// <summary>
        /// 物料退料申请保存
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/backMaterial/applyBackMaterial")]
        public IActionResult SaveBackMaterial(BackMaterial model)
        {
            // A return application needs its number before anything is saved; a null or empty
            // backNum stops the request with message code 130778.
            if (string.IsNullOrEmpty(model.backNum))
            {
                return Failure(Lang.KH2(130778, "暂未获取到申请单号"));
            }
            // Salesman key and caption may arrive as the literal text undefined; that text, and
            // any value IsEmpty accepts, is replaced with an empty string before saving. Example:
            // ErpSalesmanKey "undefined" becomes "", while "S01" is kept as is.
            model.ErpSalesmanKey = model.ErpSalesmanKey.IsEmpty() || model.ErpSalesmanKey == "undefined" ? "" : model.ErpSalesmanKey;
            model.ErpSalesmanCaption = model.ErpSalesmanCaption.IsEmpty() || model.ErpSalesmanCaption == "undefined" ? "" : model.ErpSalesmanCaption;
            var userName = this.UserName;
            // The service result, named isSuccess, is wrapped in Success whatever its value, so
            // the client must read the payload to learn the outcome.
            var isSuccess = _createWorkOrderService.SaveBackMaterial(model, userName);
            return Success(isSuccess);
        }

        /// <summary>
        ///箱数核查
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/backMaterial/packagesCheck")]
        public IActionResult PackagesCheck(PackageCheck model)
        {
            var userName = this.UserName;
            // The box-count check passes the whole PackageCheck model plus the user name, and the
            // result is returned unchecked.
            var isSuccess = _createWorkOrderService.CheckPackages(model, userName);
            return Success(isSuccess);
        }

        [HttpPost]
        [Route("api/backMaterial/getPackages")]
        public IActionResult GetPackages(PackageCheck model)
        {
            // Only the packages member of PackageCheck is used here, together with the current
            // user name.
            var packages = model.packages;
            string username=this.UserName;
            var res = _createWorkOrderService.GetPackages(packages, username);
            return Success(res);
        }

        /// <summary>
        /// 物料退料核查保存
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/backMaterial/CheckMaterial")]
        public IActionResult SaveCheckMaterial(BackMaterial model)
        {
            // Same backNum guard as the application save, but the salesman fields are not
            // normalized before CheckMaterial.
            if (string.IsNullOrEmpty(model.backNum))
            {
                return Failure(Lang.KH2(130778, "暂未获取到申请单号"));
            }
            var userName = this.UserName;
            var isSuccess = _createWorkOrderService.CheckMaterial(model, userName);
            return Success(isSuccess);
        }

        /// <summary>
        /// 物料退料查询
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/backMaterial/GetApply")]
        public IActionResult GetApply()
        {
            // Takes no filter; whatever GetSaveApply returns is sent back.
            var list = _createWorkOrderService.GetSaveApply();
            return Success(list);
        }

        /// <summary>
        /// 物料退料核查查询
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/backMaterial/GetMaterialCheck")]
        public IActionResult GetMaterialCheck()
        {
            var list = _createWorkOrderService.GetMaterialCheck();
            return Success(list);
        }

        /// <summary>
        /// 获取已保存的批号
        /// </summary>
        /// <param name="backNum"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/backMaterial/GetBatchMaterial")]
        public IActionResult GetBatchMaterialList(string backNum)
        {
            try
            {
                // Saved batch lines are looked up by return number alone, and exceptions become
                // the 130603 failure.
                var ret = _createWorkOrderService.GetSaveBatchMaterial(backNum);
                return Success(ret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取已保存的核查批号
        /// </summary>
        /// <param name="backNum"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/backMaterial/GetBatchMaterialCheck")]
        public IActionResult GetBatchMaterialListCheck(string backNum)
        {
            try
            {
                var ret = _createWorkOrderService.GetSaveBatchMaterialcheck(backNum);
                return Success(ret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            // This fallback passes the literal text straight to Failure instead of going through
            // Lang.KH2 like its neighbours.
            return Failure("操作异常");
        }

        /// <summary>
        /// 获取已保存的批号
        /// </summary>
        /// <param name="backNum"></param>
        /// <param name="origid"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/backMaterial/GetLotMaterial")]
        public IActionResult GetLotMaterialList(string backNum, string origid)
        {
            try
            {
                // Lot lines are narrowed by both backNum and origid.
                var ret = _createWorkOrderService.GetSaveLotMaterial(backNum, origid);
                return Success(ret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "---" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }


        #endregion 退料申请

        #region 退料审批
        /// <summary>
        /// 退料审核列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/MaterialAudit/getMaterialAuditList")]
        public IActionResult GetApplyStorageInList()
        {
            // msg starts empty and the service fills it through ref; any text in it takes
            // precedence, and the returned list is then dropped in favour of Failure.
            String msg = string.Empty;
            List<RStockOutLogMain> list = _createWorkOrderService.getMaterialAuditList(ref msg);
            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }
            return Success(list);
        }

        /// <summary>
        /// 退料审批
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/MaterialAudit/auditMaterialAudit")]
        public IActionResult ExecuteApplyStorageIn(Key key)
        {
            String msg;
            try
            {
                var user = this.UserName;
                // Only key.key is sent to the service; an empty result counts as success, and
                // Success then carries that empty text.
                msg = _createWorkOrderService.auditMaterialAudit(key.key);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success(msg);
            }
            catch (Exception ex)
            {
                // Unlike the other catches, this one logs only the message and returns Failure
                // with the exception object itself instead of the generic 130735 message.
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }



        /// <summary>
        /// 退料单保量驳回
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/MaterialAudit/auditMaterialAuditDetailReject")]
        public IActionResult auditMaterialAuditDetailReject(Key key)
        {
            String msg;
            try
            {
                var user = this.UserName;
                // Passes both key.key and key.entrykey from the Key model, under the same
                // empty-means-success rule as the audit action.
                msg = _createWorkOrderService.auditMaterialAuditDetailReject(key.key, key.entrykey);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success(msg);
            }
            catch (Exception ex)
            {
                // Same exception handling as the audit action: only the message is logged, and the
                // exception is passed to Failure.
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }



        #endregion 退料审批

    }
}
