/*
 * Implements system-setting operations for mark labels and EL grade mappings, plus read-only
 * lookup lists, by delegating to repositories and the logger that the class holds. The
 * string-returning methods return an empty string on success and a message built by Lang.KH2
 * otherwise. The list methods log any exception and return an empty list. The delete methods check
 * that the row exists before deleting, and the add method rejects a duplicate key before
 * inserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.System
{
	public partial class SystemSettingService : ISystemSettingService
	{
		/// <summary>
		/// The checks run in order: blank id, then existence, then use by any pack pallet, then the
		/// delete. A label still referenced by a pallet is therefore never removed.
		/// </summary>
		public string DeleteMarkLabel(string markLabelId)
		{
			string text = "";
			if (string.IsNullOrWhiteSpace(markLabelId))
			{
				return Lang.KH2(132592L, "未选择数据", Array.Empty<string>());
			}
			try
			{
				if (!_configMarkLabelsRepository.GetMarkLabelUnique(markLabelId).Any())
				{
					return Lang.KH2(131743L, "数据不存在", Array.Empty<string>());
				}
				if (_packPalletsRepository.GetPackPalletByMarkLabel(markLabelId).Any())
				{
					return Lang.KH2(131746L, "已被使用", Array.Empty<string>());
				}
				return _configMarkLabelsRepository.DeleteMarkLabel(markLabelId) ? "" : Lang.KH2(131747L, "删除失败", Array.Empty<string>());
			}
			catch (Exception ex)
			{
				// The exception is logged with its message and stack trace, and the caller
				// receives only a generic message.
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				text = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
			}
			return text;
		}

		/// <summary>
		/// On an exception this returns an empty list, so callers cannot tell a failed query from
		/// one with no rows.
		/// </summary>
		public List<object> GetDfSourceListByGroupName(string groupName)
		{
			List<object> result = new List<object>();
			try
			{
				result = _dfSourceRepository.GetDfSourceListByGroupName(groupName);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// Uses the same log-and-return-empty pattern as the other lookups.
		/// </summary>
		public List<df_miscellaneous> GetMiscellaneousList()
		{
			List<df_miscellaneous> result = new List<df_miscellaneous>();
			try
			{
				result = _miscellaneousRepository.GetMiscellaneousList();
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
			}
			return result;
		}

		public List<object> GetWorkStationList()
		{
			List<object> result = new List<object>();
			try
			{
				result = _configWorkStationRepository.GetWorkStationList();
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
			}
			return result;
		}

		public List<object> GetIVWorkStationList()
		{
			List<object> result = new List<object>();
			try
			{
				result = _configWorkStationRepository.GetIVWorkStationList();
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
			}
			return result;
		}

		public List<config_elgrade_mapping> GetElGradeMappingList()
		{
			List<config_elgrade_mapping> result = new List<config_elgrade_mapping>();
			try
			{
				result = _configElGradeMappingRepository.GetElGradeMappingList();
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
			}
			return result;
		}

		public string AddElGradeMapping(MappingAddModel model)
		{
			string text = "";
			// Validation runs outside the try, and only the first validation error is returned.
			ValidationResult validationResult = new MappingAddModelValidator().Validate(model);
			if (!validationResult.IsValid)
			{
				return validationResult.Errors[0].ErrorMessage;
			}
			try
			{
				config_elgrade_mapping data = new config_elgrade_mapping
				{
					wks_id = model.WksId,
					dir_name = model.DirName,
					el_grade = model.Grade
				};
				// The key is WksId plus DirName; Grade takes no part, so a new grade for an
				// existing pair is rejected rather than updated.
				if (_configElGradeMappingRepository.GetElGradeMappingUnique(model.WksId, model.DirName).Any())
				{
					return Lang.KH2(131695L, "数据已存在，无法新增", Array.Empty<string>());
				}
				// Success requires AddData to report at least one affected row.
				return (_configElGradeMappingRepository.AddData(data) > 0) ? "" : Lang.KH2(131696L, "新增失败", Array.Empty<string>());
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				text = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
			}
			return text;
		}

		public string DeleteElGradeMapping(DelCfgElMappingModel model)
		{
			string text = "";
			ValidationResult validationResult = new DelCfgElMappingModelValidator().Validate(model);
			if (!validationResult.IsValid)
			{
				return validationResult.Errors[0].ErrorMessage;
			}
			try
			{
				// Existence is checked by the same WksId and DirName key that AddElGradeMapping
				// uses for uniqueness.
				if (!_configElGradeMappingRepository.GetElGradeMappingUnique(model.WksId, model.DirName).Any())
				{
					return Lang.KH2(131743L, "数据不存在", Array.Empty<string>());
				}
				return _configElGradeMappingRepository.DeleteElGradeMapping(model) ? "" : "删除失败";
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
				text = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
			}
			return text;
		}

		public List<object> GetWorkStationListForShow(string areaCode, string LineId, string processCode, string username)
		{
			List<object> list = new List<object>();
			list = _configWorkStationRepository.GetWorkStationListForShow(areaCode, LineId, processCode);
			// The list is narrowed to the user's own station only when the user's trimmed wks_id
			// is non-empty and is not the literal text "null". For example, " W01 " trims to
			// "W01", so only rows whose wks_id equals "W01" are kept; otherwise the full list is
			// returned.
			if (username.NotEmpty())
			{
				try
				{
					df_user userByName = _dfUserRepository.GetUserByName(username);
					string userWksId = userByName.wks_id.ToTrim();
					if (userByName != null && userWksId != "null" && userWksId.NotEmpty())
					{
						list = list.FindAll((dynamic x) => x.wks_id == userWksId);
						return list;
					}
					return list;
				}
				catch
				{
					// Any failure during the user lookup falls back to the unfiltered list,
					// without logging.
					return list;
				}
			}
			return list;
		}
	}
}
