/*
 * Handles sales-order requests by validating input, consulting repositories and returning a
 * message string, where an empty string means success. Listing passes the request to the order
 * repository, which reports the full match count through an out parameter that becomes the page
 * total. Adding and updating run a FluentValidation validator first and return only its first
 * error before touching any repository. Deletion gives each id its own unit-of-work transaction,
 * so a failing id never undoes another, and joins the per-id messages into one string.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using System.Linq;
using WebMes_L8.Domain.Validator;
using FluentValidation;
using WebMes_L8.Infrastructure.unitOfWork;
using FluentValidation.Results;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    /// <summary>
    /// Holds no state beyond its injected logger, unit of work and two repositories, so each call
    /// stands on its own.
    /// </summary>
    public class OrderDataService: IOrderDataService
    {
        private readonly ILogger<OrderDataService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IOrderDataRepository _orderDataRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        public OrderDataService(ILogger<OrderDataService> logger, IUnitOfWork unitOfWork, IOrderDataRepository orderDataRepository,IWorkOrderInfoRepository workOrderInfoRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _orderDataRepository = orderDataRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
        }

        /// <summary>
        /// Page and PageSize are echoed from the request unchanged, while Total is the count the
        /// repository writes to the ref parameter, not the size of DataList.
        /// </summary>
        public PageItem<object> GetOrderDataList(OrderTypePageModel model)
        {
            int total = 0;
            var dataList = _orderDataRepository.GetOrderDataList(model, ref total);
            return new PageItem<object>()
            {
                DataList = dataList,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total,
            };
        }

        /// <summary>
        /// Passes the argument straight to the repository with no validation, so null or empty
        /// input reaches it unchanged.
        /// </summary>
        public List<object> GetOrderDataListByProductCode(string saleorder)
        {
            return _orderDataRepository.GetOrderDataListByProductCode(saleorder);
        }

        public string AddOrderData(AddOrderDataModel model)
        {
            string error = "";
            AddOrderDataModelValidator validator = new AddOrderDataModelValidator();
            ValidationResult results = validator.Validate(model);
            // Only the first validation error is returned, so a model with several problems
            // reports one at a time.
            if (!results.IsValid)
            {
                return results.Errors[0].ErrorMessage;

            }
            try
            {

                // Any existing row with the same sale order number blocks the insert.
                var hasBeRepeatSaleOrder = _orderDataRepository.GetOrderDataForCheck(model.SaleOrder).Any();
                if (hasBeRepeatSaleOrder)
                {
                    return Lang.KH2(131921L, "订单号有重复，无法新增");
                }

                // New orders always start with online and offline counts at zero, stamped with the
                // server's local time, and PowerGear is stored as text.
                Infrastructure.Entity.L8.OrderData orderData = new Infrastructure.Entity.L8.OrderData
                {
                    BeginTime = model.BeginTime,
                    EndTime=model.EndTime,
                    CreateTime = DateTime.Now,
                    CreateUser = model.UserName,
                    ProductCode = model.ProductCode,
                    SaleOrder = model.SaleOrder,
                    TotalNum = model.TotalNum,
                    Customer=model.Customer,
                    InboundNum = model.InboundNum,
                    OfflineNum = 0,
                    OnlineNum = 0,
                    SaleNum=model.SaleNum,
                    PowerGear=model.PowerGear.ToString(),
                    PowerGearRange1=model.PowerGearRange1,
                    PowerGearRange2=model.PowerGearRange2
                };
                var result = this._orderDataRepository.AddOrderData(orderData);
                // A result of zero or less counts as a failed insert.
                if (result <= 0)
                {
                    return Lang.KH2(130605L, "新增失败");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller only sees the message
                // string.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace, Array.Empty<object>());
                return Lang.KH2(130666L, "执行异常");
            }
            // Reached only on success, so this is always the empty string.
            return error;


        }

        public string UpdateOrderData(UpdateOrderDataModel model)
        {
            string error = "";
            UpdateOrderDataModelValidator validator = new UpdateOrderDataModelValidator();
            ValidationResult results = validator.Validate(model);
            if (!results.IsValid)
            {
              return  results.Errors[0].ErrorMessage;

            }
            try
            {
              var dataList= _orderDataRepository.GetOrderDataForCheck(model.Id);
                // Exactly one non-null row must match the Id, so both a missing order and
                // duplicate rows are rejected.
                if(dataList.Count!=1 || dataList.FirstOrDefault() == null)
                {
                    return "获取订单号异常";
                }
                var OrderInfo = dataList.FirstOrDefault();
                var totalCount = _workOrderInfoRepository.GetTotalCountBySaleOrder(OrderInfo.SaleOrder);
                // Equal values pass: with a count of 120, a TotalNum of 120 is accepted while 100
                // is refused.
                if (totalCount > model.TotalNum)
                {
                    return $"总数不能少于已下线数量（{totalCount}）";
                }
                // Both times are turned into strings here because the repository update takes them
                // as strings.
                string begintime = model.BeginTime.Lucid(true,true,true,false);
                string endtime = model.EndTime.Lucid(true, true, true, false);
                if (!_orderDataRepository.UpdateOrderData(model.TotalNum,model.InboundNum, model.SaleNum, model.PowerGear,model.Customer,model.Id, begintime,endtime,model.PowerGearRange1,model.PowerGearRange2))
                {
                    return "操作失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace, Array.Empty<object>());
                // Unlike the add path, the exception message is stored and returned at the end of
                // the method.
                error = "执行异常";
            }
            return error;

        }
        
        public string DeleteOrderData(DeleteOrderDataModel model)
        {
           // An empty id list is rejected before any transaction begins.
           List<int> changeIdList = model.Id.ToList();
            if (!changeIdList.Any())
            {
                return Lang.KH2(130821L, "参数错误");
            }
            var result = new List<string>();
            foreach (var id in changeIdList)
            {
                try
                {
                    // Every exit from this iteration must end this transaction, either by rollback
                    // or by the commit below, before the next id begins its own.
                    _unitOfWork.BeginTran();
                    var dataList = _orderDataRepository.GetOrderDataForCheck(id);
                    if (!dataList.Any())
                    {
                        result.Add(Lang.KH2(130496L, "【订单id：【{0}】】数据不存在，无法删除", new string[1]
                        {
                            id.ToString()??""
                        }));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    
                    var orderData = dataList.FirstOrDefault();
                    // An order counts as in use when any work order refers to its sale order
                    // number.
                    var workOrderInfoList = _workOrderInfoRepository.GetWorkOrderInfoBySaleOrder(orderData.SaleOrder);
                    if (workOrderInfoList.Any())
                    {
                        result.Add(Lang.KH2(130497L, "【订单id：【{0}】】数据已被使用，无法删除", new string[1]
                        {
                            id.ToString()??""
                        }));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                   
                    if (!_orderDataRepository.DeleteOrderData(id))
                    {
                        result.Add(Lang.KH2(130494L, "【订单id：【{0}】】删除失败", new string[1]
                        {
                             id.ToString()??""
                        }));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // Commit is reached only after existence, usage and delete checks all pass for
                    // this id.
                    _unitOfWork.CommitTran();

                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace, Array.Empty<object>());
                    result.Add(Lang.KH2(130495L, "【订单id：【{0}】】执行异常", new string[1]
                    {
                                id.ToString()??""
                    }));
                   _unitOfWork.RollBackTran();
                }
            }
            // Only failures leave messages: deleting ids 3 and 7 when 3 is missing returns just
            // the message for 3, and an empty string means every id was deleted.
            return string.Join(",", result);
        }
    }
}
