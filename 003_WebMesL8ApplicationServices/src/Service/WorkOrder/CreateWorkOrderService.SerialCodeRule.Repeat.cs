/*
 * Replaces a work order's serial-number coding rule inside one transaction. After the model passes
 * validation, the method checks that the work order exists and updates or inserts its rule band
 * record. It then deletes the work order's "SN" rule detail rows, rebuilds them from the rule's
 * code sections, stores the rule on the work order and writes an audit record before committing. A
 * failing step rolls back and returns a localized message, and an empty string means success.
 */
using System;
using System.Linq;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
	public partial class CreateWorkOrderService : ICreateWorkOrderService
	{
		/// <summary>
		/// Exceptions are caught, logged and rolled back, so callers only ever get a string back.
		/// </summary>
		public string UpdateSerialCodeRule(WoCodeRuleModel model, string user)
		{
			string result = "";
			ValidationResult validationResult = new WoCodeRuleModelValidator().Validate(model);
			if (!validationResult.IsValid)
			{
				// Only the first validation error is returned, before any transaction has begun.
				return validationResult.Errors[0].ErrorMessage;
			}
			try
			{
				_unitOfWork.BeginTran();
				if (!_workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder).Any())
				{
					_unitOfWork.RollBackTran();
					return Lang.KH2(131455L, "工单不存在");
				}
				// An existing band row is updated in place; otherwise a new row is inserted with
				// an empty packing rule.
				if (_woRuleBandRepository.GetDataListByWo(model.WorkOrder).Any())
				{
					if (!_woRuleBandRepository.UpdateRuleBand(model.WorkOrder, model.CodeRule, "", "smRule"))
					{
						_unitOfWork.RollBackTran();
						return Lang.KH2(131905L, "更新工单规则记录失败");
					}
				}
				else
				{
					rule_WoRuleBand row = new rule_WoRuleBand
					{
						workorder = model.WorkOrder,
						CodingRule_SM = model.CodeRule,
						CodingRule_Pack = ""
					};
					if (_woRuleBandRepository.AddRuleBand(row) <= 0)
					{
						_unitOfWork.RollBackTran();
						return Lang.KH2(131906L, "新增工单规则记录失败");
					}
				}
				// Only detail rows tagged "SN" are replaced, and rows of other coding objects for
				// the same work order are left alone.
				string strCodingObject = "SN";
				// Deletion is attempted only when "SN" rows exist; with none, this step is
				// skipped.
				if (_ruleCreateNewWorkOrderRepository.GetDataListByWo(model.WorkOrder, strCodingObject).Any() && !_ruleCreateNewWorkOrderRepository.DeleteDataByWorkOrder(model.WorkOrder, strCodingObject))
				{
					_unitOfWork.RollBackTran();
					return Lang.KH2(131907L, "工单规则细节删除失败");
				}
				var ruleList = _codeSectionRepository.GetRuleList2(model.CodeRule);
				foreach (dynamic item in ruleList)
				{
					rule_Create_NewWorkorder row2 = new rule_Create_NewWorkorder();
					// Items whose section code is in _codeSectionList add no detail row.
					if (!_codeSectionList.Contains(item.CodeSection_Code))
					{
						dynamic sectionList = _codeSectionRepository.GetRuleWorkerOrder(item.AttributeCode);
						// Empty remark and descriptions values on each entry are filled from the
						// rule item. Codes containing "Custom" store "un" as the source code and
						// use the entry's name as the description. The row inserted below is the
						// one built on the last pass.
						if (sectionList.Count > 0)
						{
							foreach (dynamic section in sectionList)
							{
								bool isCustom = ((string)section.Code).Contains("Custom");
								if (string.IsNullOrEmpty(section.remark))
								{
									section.remark = item.source_value;
								}
								if (string.IsNullOrEmpty(section.descriptions))
								{
									section.descriptions = item.source_desc;
								}
								row2 = new rule_Create_NewWorkorder
								{
									workorder = model.WorkOrder,
									SourceGroup_Code = (section.Code == null) ? item.source_value : section.Code,
									SourceGroup_Desc = (section.Name == null) ? item.source_desc : section.Name,
									Source_Code = (isCustom ? "un" : section.remark),
									Source_Desc = (isCustom ? section.Name : section.descriptions),
									SqlString = section.sqlstring,
									setkey = item.id.ToString(),
									Attribute = strCodingObject,
									Message = section.Message
								};
							}
						}
						else if (item.CodeSection_Code == "WorkAreas")
						{
							// Work area sections take their source values from the request's
							// areaCode and areaDesc.
							row2 = new rule_Create_NewWorkorder
							{
								workorder = model.WorkOrder,
								SourceGroup_Code = item.CodeSection_Code,
								SourceGroup_Desc = item.CodeSection_Decs,
								Source_Code = model.areaCode,
								Source_Desc = model.areaDesc,
								Attribute = strCodingObject
							};
						}
						else
						{
							// Every other section copies the rule item's source value and
							// description.
							row2 = new rule_Create_NewWorkorder
							{
								workorder = model.WorkOrder,
								SourceGroup_Code = item.CodeSection_Code,
								SourceGroup_Desc = item.CodeSection_Decs,
								Source_Code = item.source_value,
								Source_Desc = item.source_desc,
								Attribute = strCodingObject
							};
						}
						// Each qualifying rule item gets one insert, and a failed insert aborts
						// the whole update.
						if (_ruleCreateNewWorkOrderRepository.AddData(row2) <= 0)
						{
							_unitOfWork.RollBackTran();
							return Lang.KH2(131908L, "工单规则细节新增失败");
						}
					}
				}
				if (!_workOrderInfoRepository.UpdateSerialCodeRule(model.WorkOrder, model.CodeRule))
				{
					_unitOfWork.RollBackTran();
					return Lang.KH2(131909L, "更新失败");
				}
				// The audit row records the serialized request model, the calling user and the API
				// route.
				RollbackRecord row3 = new RollbackRecord
				{
					ProcessId = "生码规则修改",
					OperateMethod = "api/createWorkOrder/updateSerialCodeRule",
					OperateUser = user,
					OperateTable = "rule_WoRuleBand",
					OperateCount = 1,
					OperateParam = Newtonsoft.Json.JsonConvert.SerializeObject(model),
					CreateTime = DateTime.Now
				};
				// The audit row is written inside the same transaction, so it is committed
				// together with the rule changes.
				_rollbackRecordRepository.AddSingleBool(row3);
				_unitOfWork.CommitTran();
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				// This message replaces the empty success result.
				result = Lang.KH2(130666L, "执行异常");
				_unitOfWork.RollBackTran();
			}
			return result;
		}
	}
}
