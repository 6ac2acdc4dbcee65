/*
 * Exposes the work-order data endpoints of the API. Each action hands its request model or query
 * value to the injected IOrderDataService and wraps the outcome with the Success or Failure
 * helpers of BaseController. The add, update and delete actions read the service's string result
 * as an error message: null or empty means the change succeeded. Any exception is logged and
 * turned into a fixed failure message, so the caller never gets an unhandled error from these
 * actions.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.WorkOrder
{
    /// <summary>
    /// 订单控制器类
    /// </summary>
    [ApiController]
    public class OrderDataController : BaseController
    {
        /// <summary>
        /// Used only in the catch blocks, to record exceptions before a failure response is
        /// returned.
        /// </summary>
        private readonly ILogger<OrderDataController> _logger;
        /// <summary>
        /// 订单信息接口
        /// </summary>
        private readonly IOrderDataService _orderDataService;

        /// <summary>
        /// 订单信息类
        /// </summary>
        /// <param name="logger">日志</param>
        /// <param name="orderDataService">订单信息接口</param>
        public OrderDataController(ILogger<OrderDataController> logger,
            IOrderDataService orderDataService)
        {
            _logger = logger;
            // Both dependencies come from the constructor, so the DI container must have
            // IOrderDataService registered or the controller cannot be created.
            _orderDataService = orderDataService;
        }
        /// <summary>
        /// 获取订单信息列表
        /// </summary>
        /// <param name="model">实体信息</param>
        /// <returns>返回一个消息实体类</returns>
        [HttpPost]
        [Route("api/orderData/getOrderDataPage")]
        public IActionResult GetOrderDataPage(OrderTypePageModel model)
        {
            try
            {
                // The paged result goes to Success unchanged. Filtering and page size are applied
                // inside the service.
                var pageItem = _orderDataService.GetOrderDataList(model);
                return Success(pageItem);
            }
            catch (Exception ex)
            {
                // Logs the exception object and also its message and stack trace joined by "--".
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(Lang.KH2(130603, "操作异常"));
            }
        }


        /// <summary>
        /// 获取订单信息列表
        /// </summary>
        /// <param name="saleorder">销售订单号</param>
        /// <returns>返回一个消息实体类</returns>
        [HttpGet]
        [Route("api/orderData/GetOrderDataByProductCode")]
        public IActionResult GetOrderDataByProductCode(string saleorder)
        {
            try
            {
                // On a GET action with [ApiController], the simple string parameter is bound from
                // the query string. A missing value reaches the service as null.
                var pageItem = _orderDataService.GetOrderDataListByProductCode(saleorder);
                return Success(pageItem);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(Lang.KH2(130603, "操作异常"));
            }
        }

        /// <summary>
        /// 添加订单信息
        /// </summary>
        /// <param name="model">实体信息</param>
        /// <returns>返回一个消息实体类</returns>
        [HttpPost]
        [Route("api/orderData/addOrderData")]
        public IActionResult AddOrderData([FromBody] AddOrderDataModel model)
        {
            try
            {
                var error = this._orderDataService.AddOrderData(model);
                // Any non-empty string from the service is a user-facing error and is returned as
                // it is. Null or empty means the add succeeded.
                if (!string.IsNullOrEmpty(error))
                {
                    return Failure(error);
                }
                // Returns the SaleOrder the client sent, not a value read back from the service.
                return Success(model.SaleOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(Lang.KH2(130605, "新增失败"), ex);
            }
        }

        /// <summary>
        /// 修改订单信息
        /// </summary>
        /// <param name="model">实体信息</param>
        /// <returns>返回一个消息实体类</returns>
        [HttpPost]
        [Route("api/orderData/updateOrderData")]
        public IActionResult UpdateOrderData(UpdateOrderDataModel model)
        {
            try
            {
                var error = _orderDataService.UpdateOrderData(model);
                // Uses the same rule as add: a non-empty string is an error message.
                if (!string.IsNullOrEmpty(error))
                {
                    return Failure(error);
                }
                // Echoes the Id from the request model as the success payload.
                return Success(model.Id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure("修改失败", ex);
            }
        }

        /// <summary>
        /// 删除订单信息
        /// </summary>
        /// <param name="model">实体信息</param>
        /// <returns>返回一个消息实体类</returns>
        [HttpPost]
        [Route("api/orderData/deleteOrderData")]
        public IActionResult DeleteOrderData(DeleteOrderDataModel model)
        {
            try
            {
                var error = this._orderDataService.DeleteOrderData(model);
                if (!string.IsNullOrEmpty(error))
                {
                    return Failure(error);
                }
                // A successful delete has no data to return, so an empty string is the payload.
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Unlike add and update, the exception object is not passed to Failure here.
                return Failure(Lang.KH2(40317, "删除失败"));
            }
        }
    }
}
