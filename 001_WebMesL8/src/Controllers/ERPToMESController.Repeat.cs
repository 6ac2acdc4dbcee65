/*
 * Receives ERP pushes for materials, work orders and sales orders and forwards each to a service
 * that returns an empty or null string on success or an error message otherwise. Each write action
 * wraps the service call in try/catch and maps a non-empty result to Failure and an empty one to
 * Success carrying the key of the affected record. The work-order and order-data actions also log
 * the attempt and its outcome. Exceptions are logged; AddProduct, both work-order actions and
 * GetMBomMfg then fall through to a generic Failure, while the order-data actions return Failure
 * from inside the catch. GetProduct has no try/catch, so its exceptions propagate.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using static WebMes_L8.Domain.ViewModel.RequestModels;


using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using WebMes_L8.Core;
using System.Linq.Expressions;
namespace WebMes_L8.Controllers
{
    public class ERPToMESController : BaseController
    {
        private readonly ILogger<ERPToMESController> _logger;
        private readonly IERPToMESService _ERPToMESService;
        private readonly IOrderDataService _orderDataService;
        private readonly ICreateWorkOrderService _createWorkOrderService;

        /// <summary>
        /// Stores the injected logger and three services: _ERPToMESService handles materials and
        /// work orders, _orderDataService handles sales orders, and _createWorkOrderService is used
        /// only for the manufacturing BOM.
        /// </summary>
        public ERPToMESController(ILogger<ERPToMESController> logger, IERPToMESService ERPToMESService, IOrderDataService orderDataService,
            ICreateWorkOrderService createWorkOrderService)
        {
            _logger = logger;
            _orderDataService = orderDataService;
            _ERPToMESService = ERPToMESService;
            _createWorkOrderService = createWorkOrderService;
        }

        /// <summary>
        /// 新增物料：MODULE类型新增产品，其余新增主料
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ERPToMES/addMaterial")]
        public IActionResult AddProduct(ERP_MaterialAddModel model)
        {

            try
            {
                //物料新增  

                if (model.MaterialType == "MODULE")
                {
                    string result = _ERPToMESService.AddProduct(model);
                    if (!string.IsNullOrEmpty(result)) return Failure(result);
                    // On success the response echoes the MaterialCode that ERP sent, not a value
                    // produced by the service.
                    return Success(model.MaterialCode);
                }
                else
                {
                    string result = _ERPToMESService.AddMasterPart(model);
                    if (!string.IsNullOrEmpty(result)) return Failure(result);
                    return Success(model.MaterialCode);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            // Reached only after an exception, since both branches of the try return.
            return Failure("新增异常");
        }

        /// <summary>
        /// 新增工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ERPToMES/AddWorkOrder")]
        public IActionResult AddWorkOrder(AddWorkOrderModel model)
        {
            try
            {
                // The attempt is logged before the service call, so a request that throws still
                // leaves the work order number in the log.
                _logger.LogWarning("ERP尝试新增工单：" + model.WorkOrder);
                string result = _ERPToMESService.AddWorkOrder(model);
                if (string.IsNullOrEmpty(result))
                {
                    _logger.LogWarning("ERP新增工单：" + model.WorkOrder + "成功");

                }
                else
                {
                    _logger.LogWarning("ERP新增工单：" + model.WorkOrder + "失败！原因：" + result);
                }

                // The result is tested a second time after logging; the same IsNullOrEmpty rule
                // decides both the log text and the response.
                if (!string.IsNullOrEmpty(result)) return Failure(result);
                return Success(model.WorkOrder);
            }
            catch (Exception e)
            {
                // The message and stack trace are joined into the log text, while the caller only
                // sees the generic failure below.
                _logger.LogError(e, e.Message + "---" + e.StackTrace);
            }
            return Failure("操作异常");
        }


        /// <summary>
        /// 删除工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ERPToMES/DelWorkOrder")]
        public IActionResult AddWorkOrder(DeleteWorkOrderModel model)
        {
            //根据工单号删除工单；若失败，返回失败信息

            try
            {
                // This overload takes DeleteWorkOrderModel and calls DeleteWorkOrder, following
                // the same log, call and map steps as the add action.
                _logger.LogWarning("ERP尝试删除工单：" + model.WorkOrder);
                string result = _ERPToMESService.DeleteWorkOrder(model);
                if (string.IsNullOrEmpty(result))
                {
                    _logger.LogWarning("ERP删除工单：" + model.WorkOrder + "成功");

                }
                else
                {
                    _logger.LogWarning("ERP删除工单：" + model.WorkOrder + "失败！原因：" + result);
                }

                if (!string.IsNullOrEmpty(result)) return Failure(result);
                return Success(model.WorkOrder);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "---" + e.StackTrace);
            }
            return Failure("操作异常");
        }
        /// <summary>
        /// 获取产品列表
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ERPToMES/GetProductList")]
        public IActionResult GetProduct(string code)
        {
            // There is no exception handling here, so a failure inside GetProduct is not caught by
            // this action.
            var res = _ERPToMESService.GetProduct(code);
            return Success(res);
        }
        /// <summary>
        /// 获取工单的制造BOM
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/ERPToMES/getMBomMfg")]
        public IActionResult GetMBomMfg(string workOrder)
        {
            try
            {
                // Errors from GetMBomMfg surface only as exceptions, which are logged and turned
                // into the generic failure after the catch.
                var res = _createWorkOrderService.GetMBomMfg(workOrder);
                return Success(res);

            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "---" + e.StackTrace);
            }
            return Failure("操作异常");
        }


        /// <summary>
        /// 添加订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ERPToMES/addOrderData")]
        public IActionResult AddOrderData(AddOrderDataModel model)
        {


            try
            {
                // Sales orders are identified by SaleOrder in both the log lines and the success
                // payload.
                _logger.LogWarning("ERP尝试新增订单：" + model.SaleOrder);
                string result = _orderDataService.AddOrderData(model);
                if (string.IsNullOrEmpty(result))
                {
                    _logger.LogWarning("ERP新增订单：" + model.SaleOrder + "成功");

                }
                else
                {
                    _logger.LogWarning("ERP新增订单：" + model.SaleOrder + "失败！原因：" + result);
                }
                if (!string.IsNullOrEmpty(result)) return Failure(result);
                return Success(model.SaleOrder);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                // Unlike the work-order actions, this catch returns directly and passes the
                // exception object to Failure along with the message.
                return Failure("新增失败", e);
            }



        }
        ///<summary>
        ///修改订单
        ///</summary>
        ///<returns></returns>
        [HttpPost]
        [Route("api/ERPToMES/updateOrderData")]
        public IActionResult UpdateOrderData(UpdateOrderDataModel model)
        {


            try
            {
                // The whole update model is serialized into each of the three log lines, but the
                // success payload is only model.Id.
                _logger.LogWarning("ERP尝试修改订单：" + JsonConvert.SerializeObject(model));
                string result = _orderDataService.UpdateOrderData(model);
                if (string.IsNullOrEmpty(result))
                {
                    _logger.LogWarning("ERP修改订单：" + JsonConvert.SerializeObject(model) + "成功");

                }
                else
                {
                    _logger.LogWarning("ERP修改订单：" + JsonConvert.SerializeObject(model) + "失败！原因：" + result);
                }
                if (!string.IsNullOrEmpty(result)) return Failure(result);
                return Success(model.Id);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                return Failure("修改失败", e);
            }



        }
        /// <summary>
        /// 删除订单
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ERPToMES/deleteOrderData")]
        public IActionResult DeleteOrderData(DeleteOrderDataModel model)
        {


            try
            {
                // The order to delete is identified only by model.Id, and on success the response
                // carries an empty string instead of the id.
                _logger.LogWarning("ERP尝试删除订单-id:" + model.Id);
                string result = _orderDataService.DeleteOrderData(model);
                if (string.IsNullOrEmpty(result))
                {
                    _logger.LogWarning("ERP删除订单：" + model.Id + "成功");

                }
                else
                {
                    _logger.LogWarning("ERP删除订单：" + model.Id + "失败！原因：" + result);
                }
                if (!string.IsNullOrEmpty(result)) return Failure(result);
                return Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                // This catch returns a plain message without the exception object, unlike the add
                // and update order actions.
                return Failure("删除失败");
            }



        }



    }
}
