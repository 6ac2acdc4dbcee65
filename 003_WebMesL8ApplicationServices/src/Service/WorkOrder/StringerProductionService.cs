/*
 * Records stringer production entries. Listing returns the repository's latest list, saving checks
 * required fields and non-negative quantities before calling the repository's Add, and deleting
 * calls a soft delete by id. Each method catches exceptions, logs them and returns an empty list
 * or an error message. For Save and Delete, an empty string means success.
 */
using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;

using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.MesMain;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
	public class StringerProductionService : IStringerProductionService
	{
		private readonly ILogger<StringerProductionService> _logger;
		private readonly IStringerProductionRepository _stringerProductionRepository;

		public StringerProductionService(ILogger<StringerProductionService> logger, IStringerProductionRepository stringerProductionRepository)
		{
			_logger = logger;
			_stringerProductionRepository = stringerProductionRepository;
		}

		/// <summary>
		/// 列表接口
		/// </summary>
		/// <returns></returns>
		public List<object> GetList()
		{
			try
			{
				// Any exception yields an empty list, so callers cannot tell a failure apart from
				// no data.
				return _stringerProductionRepository.GetLatestList();
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				return new List<object>();
			}
		}

		/// <summary>
		/// 新增或编辑插入统一接口
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public string Save(SaveStringerProductionModel model)
		{
			try
			{
				// 基本空值检查
				if (string.IsNullOrEmpty(model.WorkOrder))
				{
					return Lang.First2(131916L, "工单不能为空");
				}
				// An unset DateTime (its default value) counts as a missing date.
				if (model.ProductDate == default)
				{
					return "日期不能为空";
				}
				if (string.IsNullOrEmpty(model.Shift))
				{
					return "班次不能为空";
				}
				// All six quantities must have values, and a missing value gets the same message
				// as a negative one.
				if (!model.BadStringCount.HasValue || !model.RepairModuleCount.HasValue || 
				    !model.InputPieces.HasValue || !model.Capacity.HasValue ||
				    !model.WasteLoss.HasValue || !model.WorkLoss.HasValue)
				{
					return "数量数据不完整或为负数";
				}
				// Zero is allowed; only negative quantities are rejected.
				if (model.BadStringCount < 0 || model.RepairModuleCount < 0 || 
				    model.InputPieces < 0 || model.Capacity < 0 ||
				    model.WasteLoss < 0 || model.WorkLoss < 0)
				{
					return "数量数据不完整或为负数";
				}

				//进行实体拼接
				StringerProduction newData = new StringerProduction()
				{
					WorkOrder = model.WorkOrder,
					ProductDate = model.ProductDate.Date,
					Shift = model.Shift,
					BadStringCount = model.BadStringCount,
					RepairModuleCount = model.RepairModuleCount,
					InputPieces = model.InputPieces,
					Capacity = model.Capacity,
					WasteLoss = model.WasteLoss,
					WorkLoss = model.WorkLoss,
					CreateTime = DateTime.Now,
					CreateUser = model.UserName,
					Flag = 1L
				};
				// An Add result of zero or less is treated as failure.
				if (_stringerProductionRepository.Add(newData) <= 0)
				{
					return Lang.First2(130605L, "新增失败");
				}
				// The empty string is the success result that callers check for.
				return "";
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				return Lang.First2(130666L, "执行异常");
			}
		}

		/// <summary>
		/// 删除接口
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public string Delete(int id)
		{
			try
			{
				// Zero and negative ids are rejected before the repository is called.
				if (id <= 0)
				{
					return "参数无效";
				}
				// A true result from the soft delete becomes the empty success string, and a false
				// result becomes a failure message.
				return _stringerProductionRepository.SoftDeleteById(id) ? "" : "删除失败";
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				return Lang.First2(130666L, "执行异常");
			}
		}
	}
}
