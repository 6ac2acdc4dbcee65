/*
 * Records assembly serials passing a separation workstation, either one serial or a range of
 * serials from the same work order. Separation validates the request and checks that the station
 * is active. It then sends single serials to SeparationSingle and ranges to SeparationBatch. Both
 * paths look up the work order, product, work order info and process group, and require the
 * station to be the serial's next process step. They then insert visit records and update assembly
 * status inside one unit-of-work transaction. On success they fill the return model with the
 * workstation's class-time history and a comma-separated print line; on failure they return a
 * localized error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.Validator;
using FluentValidation;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
	/// <summary>
	/// 分选
	/// </summary>
	public class SeparationService : ISeparationService
	{
		/// <summary>
		/// Every dependency comes from the constructor and the class keeps no other state, so each
		/// call works only through these repositories and the unit of work that owns the
		/// transaction.
		/// </summary>
		private readonly ILogger<SeparationService> _logger;
		private readonly IUnitOfWork _unitOfWork;
		private readonly IDfProcessRepository _dfProcessRepository;
		private readonly IAssemblyStatusRepository _assemblyStatusRepository;
		private readonly IWorkOrderRepository _workOrderRepository;
		private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
		private readonly ICfgProcessRepository _cfgProcessRepository;
		private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
		private readonly ICfgProductRepository _cfgProductRepository;
		private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
		private readonly IProductSettingService _productSettingService;

		public SeparationService(ILogger<SeparationService> logger, IUnitOfWork unitOfWork, IDfProcessRepository dfProcessRepository, IAssemblyStatusRepository assemblyStatusRepository, IWorkOrderRepository workOrderRepository, IWorkOrderInfoRepository workOrderInfoRepository, ICfgProcessRepository cfgProcessRepository, ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IDfShiftTypeRepository dfShiftTypeRepository, ICfgProductRepository cfgProductRepository, IProductSettingService productSettingService)
		{
			_logger = logger;
			_unitOfWork = unitOfWork;
			_dfProcessRepository = dfProcessRepository;
			_assemblyStatusRepository = assemblyStatusRepository;
			_workOrderRepository = workOrderRepository;
			_workOrderInfoRepository = workOrderInfoRepository;
			_cfgProcessRepository = cfgProcessRepository;
			_traceWorkstationVisitRepository = traceWorkstationVisitRepository;
			_dfShiftTypeRepository = dfShiftTypeRepository;
			_cfgProductRepository = cfgProductRepository;
			_productSettingService = productSettingService;
		}

		/// <summary>
		/// Returns an empty string on success and a localized error message otherwise; data is
		/// always assigned, but it is filled only when the call succeeds.
		/// </summary>
		public string Separation(SeparationModel model, string user, out SeparationReturnModel data)
		{
			data = new SeparationReturnModel();
			// Only the first validator error is returned; any further errors are dropped.
			var result = new SeparationModelValidator().Validate(model);
			if (!result.IsValid)
			{
				return result.Errors[0].ErrorMessage;
			}

			// The station must exist with active_flag 1; any matching row is enough.
			if (!_dfProcessRepository.QueryList(it => it.process_code == model.ProcessCode && it.active_flag == 1).Any())
				return Lang.KH2(131281, "站点不存在");

			// An empty LastSerial turns the request into a single-serial one, so a blank last
			// serial and an equal last serial both take the single path.
			if (string.IsNullOrEmpty(model.LastSerial))
				model.LastSerial = model.FirstSerial;

			if (model.FirstSerial == model.LastSerial)
			{
				return SeparationSingle(model, user, out data);
			}
			return SeparationBatch(model, user, out data);
		}

		/// <summary>
		/// Checks one serial's status, work order, product and process group, then records its pass
		/// and advances it in a single transaction.
		/// </summary>
		private string SeparationSingle(SeparationModel model, string user, out SeparationReturnModel data)
		{
			string result = string.Empty;
			data = new SeparationReturnModel();
			var asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.FirstSerial);
			if (asData == null)
			{
				return Lang.KH2(130142, "序列号【{0}】不存在", model.FirstSerial);
			}

			// Status G always passes, status H passes only when Config.ControlPassH is set, and
			// any other status is refused.
			if (asData.serial_status != "G")
			{
				if (asData.serial_status != "H" || !Config.ControlPassH)
				{
					return Lang.KH2(132201, "组件当前状态为: 【{0}】, 不允许过站！", asData.serial_status);
				}
			}

			var woData = _workOrderRepository.QuerySingle(it => it.workorder == asData.workorder);
			if (woData == null)
			{
				return Lang.KH2(130139, "工单【{0}】不存在", asData.workorder);
			}

			var productData = _cfgProductRepository.QuerySingle(it => it.product_code == woData.product_code);
			if (productData == null)
			{
				return Lang.KH2(132203, "产品【{0}】不存在", asData.product_code);
			}

			var woInfoData = _workOrderInfoRepository.QuerySingle(it => it.workorder == asData.workorder);
			if (woInfoData == null)
			{
				return Lang.KH2(132220, "工单【{0}】信息不存在", asData.workorder);
			}
			// The group id is converted to text for the comparison because the work order info
			// holds ProcessGroupId as a string.
			var cfgProcessData = _cfgProcessRepository.QueryList(it => it.process_group_id.ToString() == woInfoData.ProcessGroupId);
			if (!cfgProcessData.Any())
			{
				return Lang.KH2(130178, "未找到流程组【{0}】的数据", woInfoData.ProcessGroupId);
			}
			var curIdxData = cfgProcessData.Find(x => x.process_code == model.ProcessCode);
			if (curIdxData == null)
			{
				return Lang.KH2(130143, "未找到流程【{0}】的数据", model.ProcessCode);
			}

			// The station must be exactly the next step: if the separation step has process_idx 5,
			// the serial must currently be at 4.
			if (asData.process_idx + 1 != curIdxData.process_idx.Value)
			{
				return Lang.KH2(130146, "组件【{0}】当前不是分选站点", model.FirstSerial);
			}

			try
			{
				// The visit insert and the status update share one transaction, so a failure in
				// either one undoes both; exceptions thrown below, for example from Convert.ToByte
				// on an out-of-range shift type, are rolled back in the catch.
				_unitOfWork.BeginTran();
				var classTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, model.ShiftType);
				var curVisit = new trace_workstation_visit()
				{
					serial_nbr = model.FirstSerial,
					schedule_nbr = asData.workorder,
					wks_id = model.WksId,
					wks_visit_date = DateTime.Now,
					visit_type = "P",
					shift_type = Convert.ToByte(model.ShiftType),
					Operator = user,
					other_user = model.Operators,
					ClassTime = classTime,
					ProcessCode = model.ProcessCode,
					ClassTypeName = model.ClassTypeName,
				};

				if (!_traceWorkstationVisitRepository.AddSingleBool(curVisit))
				{
					_unitOfWork.RollBackTran();
					return Lang.KH2(130145, "组件【{0}】过站记录插入失败", model.FirstSerial);
				}
				// Moves the serial to this station's process code and process index.
				if (!_assemblyStatusRepository.UpdateForWeld(model.ProcessCode, curIdxData.process_idx.Value.ToString(), model.FirstSerial))
				{
					_unitOfWork.RollBackTran();
					return Lang.KH2(131296, "站点更新失败");
				}

				// The history lists every visit at this workstation for the class time sent by the
				// client, not for the one computed above; a ClassTime that cannot be converted
				// throws, and the catch handles it.
				var traceWorkstationVisitsData = _traceWorkstationVisitRepository.QueryList(it => it.ClassTime == Convert.ToDateTime(model.ClassTime) && it.wks_id == model.WksId);
				var visitList = new List<object>();
				traceWorkstationVisitsData.ForEach(x => { visitList.Add(x); });

				data.HistoryList = visitList;
				data.TotalNumber = visitList.Count;
				data.LastSerial = model.FirstSerial;
				data.TemplateCode = model.TemplateCode;
				// 47 commas plus the separator give 48 empty fields before the serial, which
				// matches the 49-field layout the batch path builds for up to 48 serials.
				var lastpadLeftData = string.Empty.PadLeft(47, ',');
				data.PrintText = $"{lastpadLeftData},{model.FirstSerial},{model.RepeatTime},1";
				data.WorkOrder = asData.workorder;
				data.ProductCode = woData.product_code;
				data.ProcessType = productData.process_type_value;
				data.ModSpec = productData.mod_spec_value;
				data.CellQty = woData.cell_qty;
				data.CryType = woData.crys_type;
				_unitOfWork.CommitTran();
			}
			catch (Exception ex)
			{
				_unitOfWork.RollBackTran();
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				result = Lang.KH2(20871, "单块过站执行异常");
			}

			return result;
		}

		/// <summary>
		/// Handles a serial range: both ends must exist and belong to the same work order, and the
		/// range's current index comes from the repository rather than from the first serial alone.
		/// </summary>
		private string SeparationBatch(SeparationModel model, string user, out SeparationReturnModel data)
		{
			string relust = string.Empty;
			data = new SeparationReturnModel();
			var asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.FirstSerial);
			if (asData == null)
			{
				return Lang.KH2(131282, "序列号【{0}】不存在", model.FirstSerial);
			}
			var assemEndData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.LastSerial);
			if (assemEndData == null)
			{
				return Lang.KH2(131282, "序列号【{0}】不存在", model.LastSerial);
			}
			if (asData.workorder != assemEndData.workorder)
			{
				return Lang.KH2(130141, "工单不一致");
			}
			var woData = _workOrderRepository.QuerySingle(it => it.workorder == asData.workorder);
			if (woData == null)
			{
				return Lang.KH2(132430, "工单【{0}】不存在", asData.workorder);
			}
			var productData = _cfgProductRepository.QuerySingle(it => it.product_code == woData.product_code);
			if (productData == null)
			{
				return Lang.KH2(132203, "产品【{0}】不存在", asData.product_code);
			}
			var woInfoData = _workOrderInfoRepository.QuerySingle(it => it.workorder == asData.workorder);
			if (woInfoData == null)
			{
				return Lang.KH2(130140, "工单【{0}】信息不存在", asData.workorder);
			}

			// This index is used both for the next-step check and for choosing which serials in
			// the range get moved.
			var curIdxData = _assemblyStatusRepository.GetMaxProcessIdx(model.FirstSerial, model.LastSerial, asData.workorder);
			if (curIdxData == null)
			{
				return Lang.KH2(130991, "当前站点获取失败");
			}

			var cfgProcessData = _cfgProcessRepository.QueryList(it => it.process_group_id.ToString() == woInfoData.ProcessGroupId);
			if (!cfgProcessData.Any())
			{
				return Lang.KH2(130178, "未找到流程组【{0}】的数据", woInfoData.ProcessGroupId);
			}
			var maxIdxData = cfgProcessData.Find(x => x.process_code == model.ProcessCode);
			if (maxIdxData == null)
			{
				return Lang.KH2(130143, "未找到流程【{0}】的数据", model.ProcessCode);
			}

			if (curIdxData.process_idx + 1 != maxIdxData.process_idx.Value)
			{
				return Lang.KH2(130146, "组件【{0}】当前不是分选站点", model.FirstSerial);
			}

			//获取批量序列号数据
			var batchSerialData = _assemblyStatusRepository.GetBatchSerial(model.FirstSerial, model.LastSerial, asData.workorder, curIdxData.process_idx.ToString());
			if (!batchSerialData.Any())
			{
				return Lang.KH2(130995, "获取序列号失败");
			}
			// The 200 limit is checked before the transaction opens, so an oversized range writes
			// nothing.
			if (batchSerialData.Count > 200)
			{
				return Lang.KH2(131302, "批量过站数量不能超过200");
			}


			try
			{
				_unitOfWork.BeginTran();
				// Each serial gets its own visit record and status update; a failure on any one of
				// them rolls back every serial already written in this call.
				foreach (var item in batchSerialData)
				{
					// Class time is read from the clock for each serial, so a batch that crosses a
					// shift boundary can record different class times.
					var classTime = _dfShiftTypeRepository.GetClassTime(DateTime.Now, model.ShiftType);
					var curVisit = new trace_workstation_visit()
					{
						serial_nbr = item.serial_nbr,
						schedule_nbr = asData.workorder,
						wks_id = model.WksId,
						wks_visit_date = DateTime.Now,
						visit_type = "P",
						shift_type = Convert.ToByte(model.ShiftType),
						Operator = user,
						other_user = model.Operators,
						ClassTime = classTime,
						ProcessCode = model.ProcessCode,
						ClassTypeName = model.ClassTypeName,
					};
					if (!_traceWorkstationVisitRepository.AddSingleBool(curVisit))
					{
						_unitOfWork.RollBackTran();
						return "组件（" + item.serial_nbr + "）过站记录插入失败";
					}

					//更新站点
					if (!_assemblyStatusRepository.UpdateForWeld(model.ProcessCode, maxIdxData.process_idx
						.Value.ToString(), item.serial_nbr))
					{
						_unitOfWork.RollBackTran();
						return Lang.KH2(131296, "站点更新失败");
					}

				}
				var traceWorkstationVisitsData = _traceWorkstationVisitRepository.QueryList(it =>
					it.ClassTime == Convert.ToDateTime(model.ClassTime) && it.wks_id == model.WksId);
				var visitList = new List<object>();
				traceWorkstationVisitsData.ForEach(x => { visitList.Add(x); });

				data.HistoryList = visitList;
				data.TotalNumber = visitList.Count;
				data.LastSerial = model.FirstSerial;
				data.TemplateCode = model.TemplateCode;
				//打印数据内容
				var batchSerial = batchSerialData.Select(it => it.serial_nbr).ToList();
				var batchSerialString = string.Join(",", batchSerial);
				// Up to 48 serials are right-aligned into 49 fields. With 3 serials, 45 commas
				// plus the separator give 46 empty fields, followed by the 3 serials. With 48
				// serials there is one empty field. Above 48, the serials are joined with no
				// padding.
				if (batchSerial.Count > 48)
				{
					data.PrintText = $"{batchSerialString},{model.RepeatTime},1";
				}
				else
				{
					var padLeftData = string.Empty.PadLeft(48 - batchSerial.Count, ',');
					data.PrintText = $"{padLeftData},{batchSerialString},{model.RepeatTime},1";
				}
				data.WorkOrder = asData.workorder;
				data.ProductCode = woData.product_code;
				data.ProcessType = productData.process_type_value;
				data.ModSpec = productData.mod_spec_value;
				data.CellQty = woData.cell_qty;
				data.CryType = woData.crys_type;
				_unitOfWork.CommitTran();
			}
			catch (Exception ex)
			{
				_unitOfWork.RollBackTran();
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				relust = Lang.KH2(20872, "批量过站执行异常");
			}

			return relust;
		}

	}
}
