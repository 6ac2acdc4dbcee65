/*
 * Receives ERP requests for materials, work orders and sales orders and hands each to a service
 * whose string result is empty or null on success and an error message otherwise. Each write
 * action turns a non-empty result into Failure and an empty one into Success carrying the key of
 * the affected record. Work-order and order actions log the attempt and the outcome at Warning
 * level. None of the actions catch exceptions, so service errors propagate out of the controller.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers
{
    public class ERPToMESController : BaseController
    {
        private readonly ILogger<ERPToMESController> _logger;
        private readonly IERPToMESService _ERPToMESService;
        private readonly IOrderDataService _orderDataService;
        private readonly ICreateWorkOrderService _createWorkOrderService;

        /// <summary>
        /// Holds the injected logger and services in readonly fields; no other state is kept in the
        /// controller.
        /// </summary>
        public ERPToMESController(ILogger<ERPToMESController> logger,
            IERPToMESService ERPToMESService,
            IOrderDataService orderDataService,
            ICreateWorkOrderService createWorkOrderService)
        {
            _logger = logger;
            _orderDataService = orderDataService;
            _ERPToMESService = ERPToMESService;
            _createWorkOrderService = createWorkOrderService;
        }

        [HttpPost]
        [Route("api/ERPToMES/addMaterial")]
        public IActionResult AddProduct(ERP_MaterialAddModel model)
        {
            #region 新增物料
            // An exact, case-sensitive match on "MODULE" chooses product creation; every other
            // type, including null, becomes a master part.
            if (model.MaterialType == "MODULE")
            {
                string msg = _ERPToMESService.AddProduct(model);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                // Success returns the material code exactly as ERP sent it, not a value produced
                // by the service.
                return Success(model.MaterialCode);

            }
            else
            {
                string msg = _ERPToMESService.AddMasterPart(model);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success(model.MaterialCode);
            }
            #endregion

        }

        [HttpPost]
        [Route("api/ERPToMES/AddWorkOrder")]
        public IActionResult AddWorkOrder(AddWorkOrderModel model)
        {
            // The attempt is logged before the service call, so a thrown exception still leaves
            // the work order number in the log.
            _logger.LogWarning("ERP尝试新增工单：" + model.WorkOrder);
            string msg = _ERPToMESService.AddWorkOrder(model);

            if (string.IsNullOrEmpty(msg))
                _logger.LogWarning("ERP新增工单：" + model.WorkOrder + "成功");
            else
                _logger.LogWarning("ERP新增工单：" + model.WorkOrder + "失败！原因：" + msg);

            // Both checks use IsNullOrEmpty on the same message, so the log text and the response
            // always agree.
            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }
            return Success(model.WorkOrder);
        }

        [HttpPost]
        [Route("api/ERPToMES/DelWorkOrder")]
        public IActionResult AddWorkOrder(DeleteWorkOrderModel model)
        {
            // This AddWorkOrder overload is selected by DeleteWorkOrderModel; it calls
            // DeleteWorkOrder and returns the work order number on success.
            _logger.LogWarning("ERP尝试删除工单：" + model.WorkOrder);
            string msg = _ERPToMESService.DeleteWorkOrder(model);

            if (string.IsNullOrEmpty(msg))
                _logger.LogWarning("ERP删除工单：" + model.WorkOrder + "成功");
            else
                _logger.LogWarning("ERP删除工单：" + model.WorkOrder + "失败！原因：" + msg);

            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }
            return Success(model.WorkOrder);
        }

        [HttpPost]
        [Route("api/ERPToMES/GetProductList")]
        public IActionResult GetProduct(string code)
        {
            // The code filter is passed through without a check, so an empty or null code reaches
            // the service as it is.
            var res = _ERPToMESService.GetProduct(code);
            return Success(res);
        }


        [HttpGet]
        [Route("api/ERPToMES/getMBomMfg")]
        public IActionResult GetMBomMfg(string workOrder)
        {

            // Whatever GetMBomMfg returns is wrapped in Success, with no check of the value.
            var res = _createWorkOrderService.GetMBomMfg(workOrder);

            return Success(res);
        }

        [HttpPost]
        [Route("api/ERPToMES/addOrderData")]
        public IActionResult AddOrderData(AddOrderDataModel model)
        {
            _logger.LogWarning("ERP尝试新增订单：" + model.SaleOrder);
            string msg = _orderDataService.AddOrderData(model);

            if (string.IsNullOrEmpty(msg))
                _logger.LogWarning("ERP新增订单：" + model.SaleOrder + "成功");
            else
                _logger.LogWarning("ERP新增订单：" + model.SaleOrder + "失败！原因：" + msg);

            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }
            return Success(model.SaleOrder);
        }

        [HttpPost]
        [Route("api/ERPToMES/updateOrderData")]
        public IActionResult UpdateOrderData(UpdateOrderDataModel model)
        {

            // For updates the full model is serialized into each log line, while the success
            // payload is only model.Id.
            _logger.LogWarning("ERP尝试修改订单：" + JsonConvert.SerializeObject(model));
            string msg = _orderDataService.UpdateOrderData(model);

            if (string.IsNullOrEmpty(msg))
                _logger.LogWarning("ERP修改订单：" + JsonConvert.SerializeObject(model) + "成功");
            else
                _logger.LogWarning("ERP修改订单：" + JsonConvert.SerializeObject(model) + "失败！原因：" + msg);

            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }
            return Success(model.Id);
        }

        [HttpPost]
        [Route("api/ERPToMES/deleteOrderData")]
        public IActionResult DeleteOrderData(DeleteOrderDataModel model)
        {
            _logger.LogWarning("ERP尝试删除订单-id:" + model.Id);
            string msg = _orderDataService.DeleteOrderData(model);

            if (string.IsNullOrEmpty(msg))
                _logger.LogWarning("ERP删除订单：" + model.Id + "成功");
            else
                _logger.LogWarning("ERP删除订单：" + model.Id + "失败！原因：" + msg);

            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg);
            }
            // Deletion answers with an empty string on success rather than the deleted id.
            return Success("");
        }


    }
}
