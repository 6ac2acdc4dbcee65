/*
 * Fetches lists from a WMS web service and issues per-day serial identifiers. Each WMS method
 * builds an ApiClient on Config.WmsApiUrl and posts to the "WhOpen" controller with
 * Config.Profile. When Config.SecondProfile is not empty it repeats the call with that profile and
 * appends the second result to the first. A non-"ok" status from either call throws with the
 * response message, and the ref msg parameters are never written. GetBarcode and CreateApplyId
 * each read and advance a counter row in rule_ApplyId, keyed by date prefix, inside a shared
 * static lock.
 */
using Apewer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Base
{
	public partial class ApplyStoreService : IApplyStoreService
	{
		/// <summary>
		/// Shared by GetBarcode and CreateApplyId, so one thread's read of NowWaterCode and its
		/// following UPDATE or INSERT finish before another thread reads the same row.
		/// </summary>
		private static readonly object _counterLock = new object();

		#region WMS接口
		/// <summary>
		/// Rows from the primary profile come first, followed by rows from the second profile if
		/// one is configured.
		/// </summary>
		public List<WMSReturnData> GetReturnData(string code, ref string msg)
		{
			string wmsUrl = Config.WmsApiUrl;
			string Profile = Config.Profile;
			List<WMSReturnData> DataList = new List<WMSReturnData>();
			One.ApiClient client = new One.ApiClient(wmsUrl);
			var res = client.Post("WhOpen", "ListForMesStockReturn", new { profile = Profile, code = code }, null, timeout: 30000);
			if (res.Status == "ok")
			{
				// The response Data is converted to GetWMSdata, and only its list member is kept.
				GetWMSdata data = res.Data.Object<GetWMSdata>();
				DataList.AddRange(data?.list);
			}
			else
				throw new Exception(res.Message);
			var Profile1 = Config.SecondProfile;
			// With no second profile configured, only one request is sent.
			if (Profile1.NotEmpty())
			{
				var res1 = client.Post("WhOpen", "ListForMesStockReturn", new { profile = Profile1, code = code }, null, timeout: 30000);
				if (res1.Status == "ok")
				{
					GetWMSdata data = res1.Data.Object<GetWMSdata>();
					DataList.AddRange(data?.list);
				}
				else
					throw new Exception(res1.Message);

			}
			return DataList;
		}
		#endregion

		/// <summary>
		///拿组装信息 
		/// </summary>
		/// <returns></returns>
		public List<assembly_status> GetAssemblyStatus(string palletNbr)
		{
			// Returns every assembly_status row whose pallet_nbr equals palletNbr.
			return _assemblyStatusRepository.QueryList(s => s.pallet_nbr == palletNbr);
		}

		/// <summary>
		/// The barcode is pro followed by the date as yyMMdd and a four-digit serial. For example,
		/// a stored NowWaterCode of 7 becomes "07", gives the serial "0007", and the counter is set
		/// to 8. A stored 12 gives "0012" and the counter becomes 13. Null is returned when the
		/// counter write affects no rows.
		/// </summary>
		public string GetBarcode(string pro)
		{
			string barcode = string.Empty;
			DateTime nows = DateTime.Now;
			string prefix = pro + nows.ToString("yy") + nows.ToString("MM") + nows.ToString("dd");
			lock (_counterLock)
			{
			// Matches on the full prefix, so each pro value keeps its own daily counter; only the
			// first matching row is used.
			var list = _itrawruleapplyidRepository.QueryList(s=>s.prefix==prefix);
			if (list.Count>0)
			{
				string no = "0";
				// A single-digit counter gets a leading zero. PadLeft(4) widens it to four digits
				// anyway, and Convert.ToInt32 drops the zero again when the next value is
				// computed.
				if (list.FirstOrDefault().NowWaterCode.ToString().Length == 1)
				{
					no += list.FirstOrDefault().NowWaterCode.ToString();
				}
				else
				{
					no = list.FirstOrDefault().NowWaterCode.ToString();
				}

				barcode = prefix  + no.PadLeft(4,'0');
				// The prefix is escaped because it includes the caller-supplied pro text.
				var sql = $"UPDATE mes_main.dbo.rule_ApplyId SET NowWaterCode = {Convert.ToInt32(no) + 1}  WHERE prefix = '{EscapeSqlText(prefix)}'";
				// ExecuteSql returns the affected row count. Less than one means the counter did
				// not advance, so the barcode is withheld.
				if (_itrawruleapplyidRepository.ExecuteSql(sql) < 1)
				{
					return null;
				}

			}
			else
			{
				// The first barcode of a day for this prefix gets serial 0001, and the counter row
				// is created holding 2, the next serial.
				barcode = prefix + "1".PadLeft(4,'0');
				// The new row gets its id from TextUtility.Key().
				string sql = $@"INSERT mes_main.dbo.rule_ApplyId (id,[prefix], [NowWaterCode]) VALUES ('" + Apewer.TextUtility.Key() + "', N'" + EscapeSqlText(prefix) + "',2)";

				if (_itrawruleapplyidRepository.ExecuteSql(sql) < 1)
				{
					return null;
				}

			}
			}
			// Reached only after the counter row was written, or an empty string if neither branch
			// produced a value.
			return barcode;
		}

		public void ChangeRecord(PermissionRecord record)
		{
			// Every text field is escaped and written as an N'' Unicode literal; createTime is the
			// current local time formatted by Lucid.
			var sql = $"INSERT INTO mes_auth.[dbo].[PermissionRecord]([key], [button_name], [createTime], [changeDesc], [operatorName], [permissionAccount]) VALUES (N'{EscapeSqlText(record.key)}', N'{EscapeSqlText(record.button_name)}', N'{DateTime.Now.Lucid(true, true, true, true)}', N'{EscapeSqlText(record.changeDesc)}', N'{EscapeSqlText(record.operatorName)}', N'{EscapeSqlText(record.permissionAccount)}');";
			_ruleApplyWarehousingRepository.Execute(sql, false);
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal. A null value
		/// yields null, which string interpolation renders as empty text.
		/// </summary>
		private static string EscapeSqlText(object value)
		{
			return value?.ToString()?.Replace("'", "''");
		}

		/// <summary>
        /// 拼接id
        /// </summary>
        /// <returns></returns>
		public string CreateApplyId()
		{
			// The id has the form yyMMdd-NN and uses the same rule_ApplyId table. A stored 5
			// yields "-05" and the counter becomes 6, while a stored 123 yields "-123". The first
			// id of a day is "-01", and its row starts at 2. Unlike GetBarcode, the write result
			// is not checked, and the id is returned either way.
			string applyId = string.Empty;
			// The prefix here is only the date, with no product part.
			string prefix = DateTime.Now.ToString("yy") + DateTime.Now.ToString("MM") + DateTime.Now.ToString("dd");
			lock (_counterLock)
			{
			List<trawruleapplyid> trule_ApplyIds = _itrawruleapplyidRepository.QueryList(s => s.prefix == prefix);
			if (trule_ApplyIds.Count > 0)
			{
				string no = "0";
				if (trule_ApplyIds.FirstOrDefault().NowWaterCode.ToString().Length == 1)
				{
					no += trule_ApplyIds.FirstOrDefault().NowWaterCode.ToString();
				}
				else
				{
					no = trule_ApplyIds.FirstOrDefault().NowWaterCode.ToString();
				}

				applyId = prefix + "-" + no;
				// The prefix holds only date digits, so it is inserted without escaping.
				var sql = $"UPDATE mes_main.dbo.rule_ApplyId SET NowWaterCode = {Convert.ToInt32(no) + 1}  WHERE prefix = '{prefix}'";
				_itrawruleapplyidRepository.ExecuteSql(sql);
				return applyId;
			}
			else
			{
				applyId = prefix + "-" + "01";
				string sql = $@"INSERT mes_main.dbo.rule_ApplyId (id,[prefix], [NowWaterCode]) VALUES ('{
					Apewer.TextUtility.Key()}', N'" + prefix + "',2)";

				_itrawruleapplyidRepository.ExecuteSql(sql);
				return applyId;
			}
			}
		}

		#region WMS 

		/// <summary>
		/// Sends groupCode to each profile and merges the returned option lists.
		/// </summary>
		public List<OptionBaseResponse> GetWMSDealAndProject(string groupCode, ref string msg)
		{
			string wmsUrl = Config.WmsApiUrl;
			string Profile = Config.Profile;
			List<OptionBaseResponse> DataList = new List<OptionBaseResponse>();
			One.ApiClient client = new One.ApiClient(wmsUrl);
			var jsonResponse = client.Post("WhOpen", "GetGroupListByGroup", new { profile = Profile, groupCode = groupCode }, null, timeout: 30000);
			if (jsonResponse.Status == "ok")
			{
				// Data holds a JSON text whose "list" member is deserialized by Newtonsoft.
				var dataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OptionBaseResponse>>(Apewer.Json.From((string)jsonResponse.Data)["list"]);
				DataList.AddRange(dataList);
			}
			else
				throw new Exception(jsonResponse.Message);
			var Profile1 = Config.SecondProfile;
			if (Profile1.NotEmpty())
			{
				var jsonResponse1 = client.Post("WhOpen", "GetGroupListByGroup", new { profile = Profile1, groupCode = groupCode }, null, timeout: 30000);
				if (jsonResponse1.Status == "ok")
				{
					var dataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OptionBaseResponse>>(Apewer.Json.From((string)jsonResponse1.Data)["list"]);
					DataList.AddRange(dataList);
				}
				else
					throw new Exception(jsonResponse1.Message);

			}
			return DataList;
		}


		/// <summary>
		/// Takes no filter, and reads the "dataList" member rather than "list".
		/// </summary>
		public List<ROptionPageModel> GetDealTypeInfo(ref string msg)
		{
			string wmsUrl = Config.WmsApiUrl;
			string Profile = Config.Profile;
			List<ROptionPageModel> DataList = new List<ROptionPageModel>();
			One.ApiClient client = new One.ApiClient(wmsUrl);
			var jsonResponse = client.Post("WhOpen", "GetRmOptionList", new { profile = Profile }, null, timeout: 30000);
			if (jsonResponse.Status == "ok")
			{
				var dataList = JsonConvert.DeserializeObject<List<ROptionPageModel>>(Apewer.Json.From((string)jsonResponse.Data)["dataList"]);
				DataList.AddRange(dataList);
			}
			else
				throw new Exception(jsonResponse.Message);
			var Profile1 = Config.SecondProfile;
			if (Profile1.NotEmpty())
			{
				var jsonResponse1 = client.Post("WhOpen", "GetRmOptionList", new { profile = Profile1 }, null, timeout: 30000);
				if (jsonResponse1.Status == "ok")
				{
					var dataList = JsonConvert.DeserializeObject<List<ROptionPageModel>>(Apewer.Json.From((string)jsonResponse1.Data)["dataList"]);
					DataList.AddRange(dataList);
				}
				else
					throw new Exception(jsonResponse1.Message);

			}
			return DataList;
		}


		/// <summary>
		/// Same shape as GetWMSDealAndProject, without a group filter.
		/// </summary>
		public List<DepartmentResponse> GetGroupDepartmentList(ref string msg)
		{
			string wmsUrl = Config.WmsApiUrl;
			string Profile = Config.Profile;
			List<DepartmentResponse> DataList = new List<DepartmentResponse>();
			One.ApiClient client = new One.ApiClient(wmsUrl);
			var jsonResponse = client.Post("WhOpen", "GetGroupDepartmentList", new { profile = Profile }, null, timeout: 30000);
			if (jsonResponse.Status == "ok")
			{
				var dataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DepartmentResponse>>(Apewer.Json.From((string)jsonResponse.Data)["list"]);
				DataList.AddRange(dataList);
			}
			else
				throw new Exception(jsonResponse.Message);
			var Profile1 = Config.SecondProfile;
			if (Profile1.NotEmpty())
			{
				var jsonResponse1 = client.Post("WhOpen", "GetGroupDepartmentList", new { profile = Profile1 }, null, timeout: 30000);
				if (jsonResponse1.Status == "ok")
				{
					var dataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DepartmentResponse>>(Apewer.Json.From((string)jsonResponse1.Data)["list"]);
					DataList.AddRange(dataList);
				}
				else
					throw new Exception(jsonResponse1.Message);

			}
			return DataList;
		}
		/// <summary>
		/// Both profiles receive the same page and pagesize, so the result concatenates one page
		/// from each rather than forming a single merged page.
		/// </summary>
		public List<ApplyResponse> GetApplyStorageInList(string type, int page, int pagesize, string applyno, ref string msg)
		{
			string wmsUrl = Config.WmsApiUrl;
			string Profile = Config.Profile;
			List<ApplyResponse> DataList = new List<ApplyResponse>();
			One.ApiClient client = new One.ApiClient(wmsUrl);
				var jsonResponse = client.Post("WhOpen", "GetApplyStorageInList", new {profile= Profile ,type= type ,page= page, pagesize  = pagesize , applyno  = applyno }, null, timeout: 30000);
			if (jsonResponse.Status == "ok")
			{
				var dataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApplyResponse>>(Apewer.Json.From((string)jsonResponse.Data)["dataList"]);
				DataList.AddRange(dataList);
			}
			else
				throw new Exception(jsonResponse.Message);
			var Profile1 = Config.SecondProfile;
			if (Profile1.NotEmpty())
			{
				var jsonResponse1 = client.Post("WhOpen", "GetApplyStorageInList", new { profile = Profile1, type = type, page = page, pagesize = pagesize, applyno = applyno }, null, timeout: 30000);
				if (jsonResponse1.Status == "ok")
				{
					var dataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApplyResponse>>(Apewer.Json.From((string)jsonResponse1.Data)["dataList"]);
					DataList.AddRange(dataList);
				}
				else
					throw new Exception(jsonResponse1.Message);

			}
			return DataList;
		}
		/// <summary>
		/// Looks up the detail lines of one application key in each profile.
		/// </summary>
		public List<ApplyDetailResponse> GetApplyDetailList(string applykey, ref string msg)
		{
			string wmsUrl = Config.WmsApiUrl;
			string Profile = Config.Profile;
			List<ApplyDetailResponse> DataList = new List<ApplyDetailResponse>();
			One.ApiClient client = new One.ApiClient(wmsUrl);
            var jsonResponse = client.Post("WhOpen", "GetApplyDetailList", new {profile = Profile,  applykey= applykey }, null, timeout: 30000);
			if (jsonResponse.Status == "ok")
			{
				// Here Data itself is the array: the whole parsed value is turned back into text
				// and deserialized, with no member lookup.
				var dataList = JsonConvert.DeserializeObject<List<ApplyDetailResponse>>((string)Apewer.Json.From((string)jsonResponse.Data));
				DataList.AddRange(dataList);
			}
			else
				throw new Exception(jsonResponse.Message);
			var Profile1 = Config.SecondProfile;
			if (Profile1.NotEmpty())
			{
				var jsonResponse1 = client.Post("WhOpen", "GetApplyDetailList", new { profile = Profile1, applykey = applykey }, null, timeout: 30000);
				if (jsonResponse1.Status == "ok")
				{
					var dataList = JsonConvert.DeserializeObject<List<ApplyDetailResponse>>((string)Apewer.Json.From((string)jsonResponse1.Data));
					DataList.AddRange(dataList);
				}
				else
					throw new Exception(jsonResponse1.Message);

			}
			// Primary-profile details come before second-profile details.
			return DataList;
		}
	    #endregion
	}
}
