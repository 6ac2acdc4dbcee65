/*
 * Serves order data endpoints under api/orderData, each passing the bound request to the injected
 * IOrderDataService and wrapping the result with the base controller's Success or Failure. Reads
 * return the service result directly. Add, update and delete treat a non-empty returned string as
 * the error message and otherwise reply with SaleOrder, Id or an empty string.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.WorkOrder
{
    [ApiController]
    public class OrderDataController: BaseController
    {
        private readonly ILogger<OrderDataController> _logger;
        private readonly IOrderDataService _orderDataService;

        public OrderDataController(ILogger<OrderDataController> logger,
            IOrderDataService orderDataService)
        {
            _logger = logger;
            _orderDataService = orderDataService;
        }
        [HttpPost]
        [Route("api/orderData/getOrderDataPage")]
        public IActionResult GetOrderDataPage(OrderTypePageModel model)
        {
            var result = _orderDataService.GetOrderDataList(model);
            return Success(result);
        }
        [HttpGet]
        [Route("api/orderData/GetOrderDataByProductCode")]
        public IActionResult GetOrderDataByProductCode(string saleorder)
        {
            var result = _orderDataService.GetOrderDataListByProductCode(saleorder);
            return Success(result);
        }
        /// <summary>
        /// [FromBody] is stated here explicitly; [ApiController] already infers it for the other
        /// complex models in this class, so binding is the same.
        /// </summary>
        [HttpPost]
        [Route("api/orderData/addOrderData")]
        public IActionResult AddOrderData([FromBody] AddOrderDataModel model)
        {
            var res = _orderDataService.AddOrderData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model.SaleOrder);
        }

        [HttpPost]
        [Route("api/orderData/updateOrderData")]
        public IActionResult UpdateOrderData(UpdateOrderDataModel model)
        {
            // On success the reply is model.Id as it stands after the service call, not a value
            // returned by the service.
            var res = _orderDataService.UpdateOrderData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model.Id);
        }

        [HttpPost]
        [Route("api/orderData/deleteOrderData")]
        public IActionResult DeleteOrderData(DeleteOrderDataModel model)
        {
            var res = _orderDataService.DeleteOrderData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }
    }
}
