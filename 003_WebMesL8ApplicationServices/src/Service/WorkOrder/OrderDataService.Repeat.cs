/*
 * Manages sale order records. Paged and per-code listing pass straight through to the order
 * repository. Add, update and delete first check their input, then report the outcome as a string,
 * where an empty string means success. Add rejects a sale order number the repository already
 * returns, Update refuses a total below the count the work-order repository reports for that sale
 * order, and Delete refuses orders that already have work orders. Only Delete uses unit-of-work
 * transactions, one per id, so each id commits or rolls back independently of the others.
 */
using FluentValidation.Results;

using WebMes_L8.Infrastructure.Entity.L8;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Linq;

using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.MesMain;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
	public class OrderDataService : IOrderDataService
	{
		private readonly ILogger<OrderDataService> _logger;
		/// <summary>
		/// Used only by DeleteOrderData to begin, commit and roll back a transaction around each
		/// id.
		/// </summary>
		private readonly IUnitOfWork _unitOfWork;
		private readonly IOrderDataRepository _orderDataRepository;
		/// <summary>
		/// Consulted about work orders tied to a sale order: their total count when updating, and
		/// whether any exist when deleting.
		/// </summary>
		private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
		public OrderDataService(ILogger<OrderDataService> logger, IUnitOfWork unitOfWork, IOrderDataRepository orderDataRepository, IWorkOrderInfoRepository workOrderInfoRepository)
		{
			_logger = logger;
			_unitOfWork = unitOfWork;
			_orderDataRepository = orderDataRepository;
			_workOrderInfoRepository = workOrderInfoRepository;
		}

		/// <summary>
		/// 获取订单列表(分页)
		/// </summary>
		/// <returns></returns>
		public PageItem<object> GetOrderDataList(OrderTypePageModel model)
		{
			// The repository fills total through its out parameter, while Page and PageSize are
			// echoed back from the request unchanged.
			int total = 0;
			List<object> orderDataList = _orderDataRepository.GetOrderDataList(model, out total);
			return new PageItem<object>
			{
				DataList = orderDataList,
				Page = model.Page,
				PageSize = model.PageSize,
				Total = total
			};
		}

		/// <summary>
		/// 通过销售订单工艺路线信息获取订单列表
		/// </summary>
		/// <param name="saleorder"></param>
		/// <returns></returns>
		public List<object> GetOrderDataListByProductCode(string saleorder)
		{
			return _orderDataRepository.GetOrderDataListByProductCode(saleorder);
		}

		/// <summary>
		/// 新增订单信息
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public string AddOrderData(AddOrderDataModel model)
		{
			// Stays empty on success, so callers get a non-empty string only for a validation,
			// duplicate, insert or exception failure.
			string retMsg = "";
			var validator = new AddOrderDataModelValidator();
			ValidationResult result = validator.Validate(model);
			if (!result.IsValid)
			{
				// Only the first validation error is reported, even when several rules fail.
				return result.Errors[0].ErrorMessage;
			}
			try
			{ //操作逻辑
              //销售订单重复判断
				if (_orderDataRepository.GetOrderDataForCheck(model.SaleOrder).Any())
				{
					// Any existing row returned for this SaleOrder counts as a duplicate and stops
					// the insert.
					return Lang.KH2(131921L, "订单号有重复，无法新增");
				}
				// New orders start with zero online and offline counts, PowerGear is stored in its
				// string form, and CreateTime uses the server's local clock.
				OrderData newData = new OrderData()
				{
					BeginTime = model.BeginTime,
					EndTime = model.EndTime,
					CreateTime = DateTime.Now,
					CreateUser = model.UserName,
					ProductCode = model.ProductCode,
					SaleOrder = model.SaleOrder,
					TotalNum = model.TotalNum,
					Customer = model.Customer,
					InboundNum = model.InboundNum,
					OfflineNum = 0,
					OnlineNum = 0,
					SaleNum = model.SaleNum,
					PowerGear = model.PowerGear.ToString(),
					PowerGearRange1 = model.PowerGearRange1,
					PowerGearRange2 = model.PowerGearRange2
				};
				// An insert result of zero or less is treated as failure.
				if (_orderDataRepository.AddOrderData(newData) <= 0)
				{
					return Lang.KH2(130605L, "新增失败");
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				return Lang.KH2(130666L, "执行异常");
			}
			return retMsg;
		}


		/// <summary>
		/// 编辑订单信息
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public string UpdateOrderData(UpdateOrderDataModel model)
		{
			string retMsg = "";
			var validator = new UpdateOrderDataModelValidator();
			ValidationResult result = validator.Validate(model);
			if (!result.IsValid)
			{
				return result.Errors[0].ErrorMessage;
			}
			try
			{ //操作逻辑
                //进行数据获取
				List<OrderData> results = _orderDataRepository.GetOrderDataForCheck(model.Id);
				// Exactly one row must match the id; no row or several rows abort the update.
				if (results.Count != 1 || results.FirstOrDefault() == null)
				{
					return "获取订单号异常";
				}
				OrderData update_OrderData = results.FirstOrDefault()!;
				//通过查询总数
				var totalcount = _workOrderInfoRepository.GetTotalCountBySaleOrder(update_OrderData.SaleOrder);
				//判断数量是否足够
				if (totalcount > model.TotalNum)
				{
					// Example: if work orders for this sale order total 120 and the new TotalNum
					// is 100, the update is refused, while a TotalNum of 120 or more passes.
					return $"总数不能少于已下线数量（{totalcount}）";
				}
				// Both dates are turned into strings by Lucid before the repository call, which
				// receives them as text.
				string beginTime = model.BeginTime.Lucid(true, true, true, false);
				string endTime = model.EndTime.Lucid(true, true, true, false);
				// SaleOrder is not among the values passed, so the sale order used for the count
				// check above is the stored one.
				if (!_orderDataRepository.UpdateOrderData(model.TotalNum, model.InboundNum, model.SaleNum,
						model.PowerGear, model.Customer, model.Id, beginTime, endTime, model.PowerGearRange1, model.PowerGearRange2))
				{
					return "操作失败";
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				// Unlike AddOrderData, this failure text is returned after the catch and is not
				// passed through Lang.
				retMsg = "执行异常";
			}
			return retMsg;
		}

		/// <summary>
		/// 删除订单信息，如果已经使用或者绑定过工单，则不允许删除
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public string DeleteOrderData(DeleteOrderDataModel model)
		{
			//获取订单id
			List<int> ids = model.Id.ToList();
			// An empty id list is rejected before any transaction begins.
			if (!ids.Any())
			{
				return Lang.KH2(130821L, "参数错误");
			}
			//定义报错信息列表
			List<string> retMsgList = new List<string>();
			//循环单条删除，每次删除做一次事务
			foreach (var id in ids)
			{
				try
				{
					// Each id gets its own transaction, so a failure on one id rolls back only
					// that id and the loop carries on.
					_unitOfWork.BeginTran();
					//id查询信息是否存在
					List<OrderData> results = _orderDataRepository.GetOrderDataForCheck(id);
					if (!results.Any())
					{
						// Missing rows, orders bound to work orders and failed deletes each add a
						// message, roll back and skip to the next id.
						retMsgList.Add(Lang.KH2(130496L, "【订单id：【{0}】】数据不存在，无法删除", id.ToString()));
						_unitOfWork.RollBackTran();
						continue;
					}
					//转换，只允许单个
					OrderData orderData = results.FirstOrDefault()!;
					//查询订单是否已经绑定工单
					if (_workOrderInfoRepository.GetWorkOrderInfoBySaleOrder(orderData.SaleOrder).Any())
					{
						// Any work order that references this sale order blocks the delete.
						retMsgList.Add(Lang.KH2(130497L, "【订单id：【{0}】】数据已被使用，无法删除", id.ToString()));
						_unitOfWork.RollBackTran();
						continue;
					}
					if (!_orderDataRepository.DeleteOrderData(id))
					{
						retMsgList.Add(Lang.KH2(130494L, "【订单id：【{0}】】删除失败", id.ToString()));
						_unitOfWork.RollBackTran();
						continue;
					}

					_unitOfWork.CommitTran();
				}
				catch (Exception ex)
				{
					_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
					retMsgList.Add(Lang.KH2(130495L, "【订单id：【{0}】】执行异常", id.ToString()));
					_unitOfWork.RollBackTran();
				}
			}
			// Example: for ids [3, 7], where 3 does not exist and 7 deletes cleanly, only the
			// message for 3 is returned; if every id succeeds, the result is an empty string.
			return string.Join(",", retMsgList);
		}


	}
}
