/*
 * Reads, adds, bulk-replaces and copies separator rule settings through
 * _rulerSeparatorRuleSettingRepository, and writes a log row next to each rule it adds. Errors
 * come back to callers as strings. The single add returns one message, and the bulk add returns a
 * comma-joined list of per-item messages; an empty string means success. The bulk add first
 * deletes the existing settings for the work order, area and line, then inserts each item, looks
 * up its new id, and binds defect groups and EL defect types to that id inside unit-of-work
 * transactions. The copy method reuses the list query and GenerateLogRecord, then writes every
 * copied rule and log inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.System
{
	public partial class SystemSettingService : ISystemSettingService

	{

		/// <summary>
		/// Failures are logged and swallowed, so callers get an empty list both when nothing
		/// matches and when the query throws; CopySeparatorRuleSetting decides on the count of this
		/// list.
		/// </summary>
		public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingList(string workOrder, string separatorLine)
		{
			List<Ruler_SeparatorRuleSetting> result = new List<Ruler_SeparatorRuleSetting>();
			try
			{
				result = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingList(workOrder, separatorLine);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// Like the list query above, this returns an empty list when the repository throws.
		/// </summary>
		public List<Ruler_SeparatorRuleSetting_defect_group> GetRulerSeparatorRuleSettingDefectGroupList()
		{
			List<Ruler_SeparatorRuleSetting_defect_group> result = new List<Ruler_SeparatorRuleSetting_defect_group>();
			try
			{
				result = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingDefectGroupList();
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// Returns an empty string on success; otherwise it returns the first validator error, a
		/// localized duplicate or insert-failure message, or the localized exception message. Only
		/// the eleven base fields are set here, while the bulk path also sets colour, temperature,
		/// detection and grade extras.
		/// </summary>
		public string AddRulerSeparatorRuleSetting(AddSeparatorRuleSettingModel model)
		{
			string result = "";
			ValidationResult validationResult = (new AddSeparatorRuleSettingModelValidator()).Validate(model);
			if (!validationResult.IsValid)
			{
				// Only the first failure is reported, even when several validation rules fail.
				return validationResult.Errors[0].ErrorMessage;
			}
			try
			{
				Ruler_SeparatorRuleSetting setting = new Ruler_SeparatorRuleSetting
				{
					workorder = model.WorkOrder,
					Serial_status = model.SerialStatus,
					El_Grade = model.ElGrade,
					Exterior_grade = model.ExteriorGrade,
					Final_grade = model.FinalGrade,
					Power_grade = model.PowerGrade,
					Current_grade = model.CurrentGrade,
					Work_areas = model.WorkAreas,
					Separator_lines = model.SeparatorLines,
					Separator_positions = model.SeparatorPositions,
					Module_Color = model.ModuleColor
				};
				// The repository decides uniqueness from the built setting, and any match stops
				// the insert before anything is written.
				if (_rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingUnique(setting).Any())
				{
					return Lang.KH2(132391L, "已存在，无法新增", Array.Empty<string>());

				}
				if (_rulerSeparatorRuleSettingRepository.AddData(setting) <= 0)
				{
					return Lang.KH2(132362L, "新增失败", Array.Empty<string>());

				}
				// The log is built from the model, not from the saved entity, and is written only
				// after AddData reports at least one row.
				Ruler_SeparatorRuleSetting_Log log = new Ruler_SeparatorRuleSetting_Log
				{
					workorder = model.WorkOrder,
					Serial_status = model.SerialStatus,
					El_Grade = model.ElGrade,
					Exterior_grade = model.ExteriorGrade,
					Final_grade = model.FinalGrade,
					Power_grade = model.PowerGrade,
					Current_grade = model.CurrentGrade,
					Work_areas = model.WorkAreas,
					Separator_lines = model.SeparatorLines,
					Separator_positions = model.SeparatorPositions,
					Module_Color = model.ModuleColor,
					Create_time = DateTime.Now.Lucid(),
					Operate = "新增",
					Operator = model.User
				};
                // A log failure returns a non-localized message but leaves the rule row that was
                // already added in place.
                return ((_rulerSeparatorRuleSettingRepository.AddLog(log) <= 0) ? "日志新增失败" : "");
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				result = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
			}
			return result;
		}



		/// <summary>
		/// Replaces rather than appends: existing settings for the work order, area code and line
		/// are deleted first, and a failed delete returns before any insert. After that each item
		/// is processed on its own, and a failure adds a message and moves to the next item, so
		/// earlier items stay saved. For example, with three items where the second is a duplicate,
		/// only that item's message is returned and the first and third are inserted.
		/// </summary>
		public string AddSeparatorRuleSettingMultiple(AddSeparatorRuleSettingMultipleModel model)
		{
			List<AddSeparatorRuleSettingModel> list = model.Data.ToList();
			if (!_rulerSeparatorRuleSettingRepository.DeleteSeparatorRuleSetting(model.workOrder, model.areaCode, model.lineId))
			{
				return Lang.KH2(40211L, "删除失败", Array.Empty<string>());


			}
			// The return value of this delete is not checked, and it runs before any item is
			// inserted.
			_rulerSeparatorRuleSettingRepository.DeleteRuler_SeparatorRuleSetting_defect_group();
			List<config_defect_group> defectGroup = _rulerSeparatorRuleSettingRepository.GetDefectGroup();
			List<dynamic> elDefectTypes = new List<dynamic>();
			// Matches the EL defect group by either its Chinese or its English name. When neither
			// is found, elDefectTypes stays empty and every requested EL defect type resolves to null
			// below.
			config_defect_group elDefectGroup = defectGroup.Find((config_defect_group x) => x.defect_group_name == "EL不良" || x.defect_group_name == "EL Defects");
			if (elDefectGroup.NotNull())
			{
				elDefectTypes = _configDefectTypeRepository.GetDefectTypeList(elDefectGroup.defect_group_id);
			}
			List<string> errors = new List<string>();
			foreach (AddSeparatorRuleSettingModel item in list)
			{
				try
				{
					string[] defectGroup2 = item.DefectGroup;
					List<config_defect_group> selectedGroups = new List<config_defect_group>();
					if (!defectGroup2.IsNull())
					{
						string[] array = defectGroup2;
						foreach (string defect in array)
						{
							// An unknown group name adds null to selectedGroups, and reading
							// defect_group_id from that null in the binding loop throws, which is
							// reported as this item's insert error.
							config_defect_group namedGroup = defectGroup.Where((config_defect_group x) => x.defect_group_name == defect).FirstOrDefault();
							selectedGroups.Add(namedGroup);
						}
					}
					int[] elDefectType = item.ElDefectType;
					List<dynamic> selectedElTypes = new List<dynamic>();
					if (!elDefectType.IsNull())
					{
						int[] array2 = elDefectType;
						foreach (int defect2 in array2)
						{
							// The match uses dynamic member access. An id outside the EL group
							// adds null, and reading defect_type_id from that null later throws
							// into this item's catch.
							dynamic elType = elDefectTypes.Where((dynamic x) => x.defect_type_id == defect2).FirstOrDefault();
							selectedElTypes.Add(elType);
						}
					}
					// These pipe-joined strings are used only in the log row. For example, groups
					// A and B give "A|B", and EL ids 3 and 7 give "3|7".
					string strDefect = defectGroup2.Join("|");
					string strEl = item.ElDefectType.Select((int x) => x.ToString()).ToArray().Join("|");
					Ruler_SeparatorRuleSetting setting = new Ruler_SeparatorRuleSetting
					{
						workorder = item.WorkOrder,
						Serial_status = item.SerialStatus,
						El_Grade = item.ElGrade,
						Exterior_grade = item.ExteriorGrade,
						Final_grade = item.FinalGrade,
						Power_grade = item.PowerGrade,
						Current_grade = item.CurrentGrade,
						Work_areas = item.WorkAreas,
						Separator_lines = item.SeparatorLines,
						Separator_positions = item.SeparatorPositions,
						Module_Color = item.ModuleColor,
						Battery_Color = item.BatteryColor,
						Temp_Gear = item.TempGear,
						MoreCode_Check = item.MoreCodeCheck,
						Nameplate_detection = item.Nameplatedetection,
						Energy_detection = item.Energydetection,
						Color_detection = item.Colordetection,
						Jxh_grade = item.Jxhgrade,
						ny_result = item.NyResult
					};
					// The log row is prepared before the duplicate check but is written only after
					// the insert succeeds.
					Ruler_SeparatorRuleSetting_Log log = GenerateLogRecord(setting, "批量新增", model.user, strDefect, strEl);
					List<Ruler_SeparatorRuleSetting> rulerSeparatorRuleSettingUnique = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingUnique(setting);
					List<Ruler_SeparatorRuleSetting> duplicates = new List<Ruler_SeparatorRuleSetting>();
					// When the base fields match an existing rule and defect groups exist, the
					// repository's group check over those matches and the selected groups decides.
					// Otherwise every base-field match counts as a duplicate.
					if (rulerSeparatorRuleSettingUnique.Any() && defectGroup.Count() > 0)
					{
						duplicates = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingGroupUnique(rulerSeparatorRuleSettingUnique, selectedGroups);
					}
					else
					{
						duplicates = rulerSeparatorRuleSettingUnique;
					}
					if (duplicates.Any())
					{
						errors.Add(Lang.KH2(130418L, "【位置：【{0}】】已存在，无法新增", new string[] { item.SeparatorPositions }));
						continue;
					}
					if (_rulerSeparatorRuleSettingRepository.AddData(setting) <= 0)
					{
                        errors.Add(Lang.KH2(130419L, "【位置：【{0}】】数据新增失败", new string[] { item.SeparatorPositions }));
						continue;
					}
					// The insert does not return the new key, so the setting is queried again and
					// the id of the last match is used as the new row's key.
					List<Ruler_SeparatorRuleSetting> rulerSeparatorRuleSettingUnique2 = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingUnique(setting);
					if (rulerSeparatorRuleSettingUnique2.Count() > 0)
					{
						int id = rulerSeparatorRuleSettingUnique2.LastOrDefault().id;

						//拿到主键ID 开启事务 添加不良档位
						_unitOfWork.BeginTran();
						foreach (config_defect_group selectedGroup in selectedGroups)
						{
							Ruler_SeparatorRuleSetting_defect_group groupBinding = new Ruler_SeparatorRuleSetting_defect_group
							{
								setting_id = id,
								defect_group_id = selectedGroup.defect_group_id,
								defect_group_name = selectedGroup.defect_group_name
							};
							// A binding insert that affects no rows rolls back this transaction
							// and stops binding the remaining groups for this item.
							if (_rulerSeparatorRuleSettingRepository.InsertRuler_SeparatorRuleSetting_defect_group(groupBinding) < 1)
							{
								errors.Add(Lang.KH2(21122L, "【位置：【{0}】】不良类型数据绑定未找到档位", new string[] { item.SeparatorPositions }));
								//没有查找到档位 异常
								_unitOfWork.RollBackTran();
								break;
							}
						}
						_unitOfWork.CommitTran();
					}
					else
					{
						errors.Add(Lang.KH2(21122L, "【位置：【{0}】】不良类型数据绑定未找到档位", new string[] { item.SeparatorPositions }));
					}
					// EL bindings run in their own transaction, so group bindings committed above
					// are kept when an EL binding fails.
					if (rulerSeparatorRuleSettingUnique2.Count() > 0)
					{
						int id2 = rulerSeparatorRuleSettingUnique2.LastOrDefault().id;
						//拿到主键ID 开启事务 添加El不良档位
						_unitOfWork.BeginTran();
						foreach (dynamic selectedElType in selectedElTypes)
						{
							// EL bindings reuse the defect-group table, filling the type id and
							// name instead of the group fields.
							Ruler_SeparatorRuleSetting_defect_group elTypeBinding = new Ruler_SeparatorRuleSetting_defect_group
							{
								setting_id = id2,
								defect_type_id = selectedElType.defect_type_id,
								defect_type_name = selectedElType.defect_type_name
							};
							if (_rulerSeparatorRuleSettingRepository.InsertRuler_SeparatorRuleSetting_defect_group(elTypeBinding) < 1)
							{
                                errors.Add(Lang.KH2(21122L, "【位置：【{0}】】EL不良类型数据绑定未找到档位", new string[] { item.SeparatorPositions }));
								//没有查找到档位 异常
								_unitOfWork.RollBackTran();
								break;
							}
						}
						_unitOfWork.CommitTran();
					}
					else
					{
						errors.Add(Lang.KH2(21122L, "【位置：【{0}】】不良类型数据绑定未找到档位", new string[] { item.SeparatorPositions }));
					}
					// The log row is written even when the bindings reported errors, so the log can
					// hold rules whose bindings were never fully stored.
					if (_rulerSeparatorRuleSettingRepository.AddLog(log) <= 0)
					{
						errors.Add("【位置：" + item.SeparatorPositions + "】日志数据新增失败");
					}
				}
				catch (Exception ex)
				{
					_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
					// Rolls back any transaction left open by this item's bindings; the rule row
					// itself was added before either transaction began.
					_unitOfWork.RollBackTran();
                    errors.Add(Lang.KH2(130420L, "【位置：【{0}】】数据新增异常", new string[]{item.SeparatorPositions}));
				}
			}
			// An empty string means every item succeeded.
			return string.Join(",", errors);
		}

		/// <summary>
		/// Copies the full set of rule fields, including the extras the single add omits, and
		/// stamps the time, operation and operator. Null strings are stored as empty strings.
		/// </summary>
		private Ruler_SeparatorRuleSetting_Log GenerateLogRecord(Ruler_SeparatorRuleSetting rule, string operate, string @operator, string defects, string eldefects)

		{
			if (rule == null)
			{
				throw new ArgumentNullException("rule");
			}
			return new Ruler_SeparatorRuleSetting_Log
			{
				workorder = rule.workorder,
				Serial_status = rule.Serial_status,
				El_Grade = rule.El_Grade,
				Exterior_grade = rule.Exterior_grade,
				Final_grade = rule.Final_grade,
				Power_grade = rule.Power_grade,
				Current_grade = rule.Current_grade,
				Work_areas = rule.Work_areas,
				Separator_lines = rule.Separator_lines,
				Separator_positions = rule.Separator_positions,
				Module_Color = rule.Module_Color,
				Battery_Color = rule.Battery_Color,
				Temp_Gear = rule.Temp_Gear,
				MoreCode_Check = rule.MoreCode_Check,
				Nameplate_detection = rule.Nameplate_detection,
				Energy_detection = rule.Energy_detection,
				Color_detection = rule.Color_detection,
				Jxh_grade = rule.Jxh_grade,
				ny_result = rule.ny_result,
				Create_time = DateTime.Now.Lucid(),
				Operate = (operate ?? ""),
				Operator = (@operator ?? ""),
				Defect_Group_String = (defects ?? ""),
				Defect_type_String = (eldefects ?? "")
			};
		}

		/// <summary>
		/// Copies every rule of the reference work order on the given line to a new work order. It
		/// throws when separatorLine, workorder or reference is empty, or when the target already
		/// has rules on that line. The fetched entities are changed in place: id is set to 0 and
		/// workorder to the target before insert, and the returned array holds these changed
		/// objects.
		/// </summary>
		public Ruler_SeparatorRuleSetting[] CopySeparatorRuleSetting(string separatorLine, string workorder, string reference, string username)
		{
			if (separatorLine.IsEmpty())
			{
				throw new ArgumentNullException("separatorLine");
			}
			if (workorder.IsEmpty())
			{
				throw new ArgumentNullException("workorder");
			}
			if (reference.IsEmpty())
			{
				throw new ArgumentNullException("reference");
			}
			// Because the list query swallows errors, a failed query here reads as no existing
			// rules.
			if (GetRulerSeparatorRuleSettingList(workorder, separatorLine).Count > 0)
			{
				throw new Exception(Lang.First2(90325L, "工单【{0}】在产线【{1}】中已存在规则，无法导入。", new string[] { workorder, separatorLine }));
			}
			List<Ruler_SeparatorRuleSetting> rules = GetRulerSeparatorRuleSettingList(reference, separatorLine);
			if (rules.Count < 0)
			{
				throw new Exception(Lang.First2(90325L, "工单【{0}】在产线【{1}】中没有规则，无法导入。", new string[] { reference, separatorLine }));
			}
			List<Ruler_SeparatorRuleSetting_Log> logs = new List<Ruler_SeparatorRuleSetting_Log>();
			foreach (Ruler_SeparatorRuleSetting rule2 in rules)
			{
				rule2.id = 0;
				rule2.workorder = workorder;
				// Logs are built before the transaction from rules already moved to the new work
				// order, so they record the target. The operation text names the source, e.g.
				// "CopyRules from [WO1]".
				Ruler_SeparatorRuleSetting_Log item = GenerateLogRecord(rule2, "CopyRules from [" + reference + "]", username, null, null);
				logs.Add(item);
			}
			// Inserts and logs run in one unit-of-work transaction, and the return values of
			// AddData and AddLog are not checked.
			_unitOfWork.InTran(delegate
			{
				foreach (Ruler_SeparatorRuleSetting rule in rules)
				{
					_rulerSeparatorRuleSettingRepository.AddData(rule);
				}
				foreach (Ruler_SeparatorRuleSetting_Log log in logs)
				{
					_rulerSeparatorRuleSettingRepository.AddLog(log);
				}
			});
			return rules.ToArray();
		}
	}
}
