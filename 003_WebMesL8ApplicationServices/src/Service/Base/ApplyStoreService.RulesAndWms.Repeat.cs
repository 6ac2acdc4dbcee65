/*
 * Serves warehousing applications in three ways: it stores and reads rule text per workstation,
 * issues daily serial numbers from a counter table, and records permission changes. It also
 * queries the warehouse (WMS) HTTP API. Every WMS method posts one action to the "WhOpen"
 * controller with Config.Profile. If Config.SecondProfile reports a value, it repeats the call
 * with that profile and appends the second result after the first. A non-"ok" status from either
 * call throws with the response message, and the caller gets no partial list. GetBarcode and
 * CreateApplyId share one counter table and serialize their read-then-update of it through a
 * static lock.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using NPOI.SS.Util;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.ViewModel;
using Newtonsoft.Json.Linq;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// Holds the injected repositories and unit of work. Apart from these, the only shared state is
    /// the static counter lock, so separate instances within one process still coordinate their
    /// serial numbers.
    /// </summary>
    public class ApplyStoreService : IApplyStoreService
    {
        public ApplyStoreService(
            ILogger<ApplyStoreService> logger,
            IRuleApplyWarehousingRepository ruleApplyWarehousingRepository,
            IPackPalletsRepository packPalletsRepository,
            ItapplyStorageinRepository tapplyStorageinRepository,
            ItrawruleapplyidRepository itrawruleapplyidRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IUnitOfWork unitOfWork,
            IWorkOrderRepository workOrderRepository,
            IWoAttributeDataRepository woAttributeDataRepository)
        {
            _unitOfWork = unitOfWork;
            _ruleApplyWarehousingRepository = ruleApplyWarehousingRepository;
            _packPalletsRepository = packPalletsRepository;
            _tapplyStorageinRepository = tapplyStorageinRepository;
            _itrawruleapplyidRepository = itrawruleapplyidRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _logger = logger;
            _workOrderRepository = workOrderRepository;
            _woAttributeDataRepository = woAttributeDataRepository;
        }

        private readonly IRuleApplyWarehousingRepository _ruleApplyWarehousingRepository;
        private readonly IUnitOfWork _unitOfWork;

        private ILogger<ApplyStoreService> _logger;
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly ItapplyStorageinRepository _tapplyStorageinRepository;
        private readonly ItrawruleapplyidRepository _itrawruleapplyidRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        /// <summary>
        /// Static, so every instance in the process contends on the same object. Both serial
        /// generators hold it from reading NowWaterCode until the updated value is written, so two
        /// callers in this process cannot read the same counter and hand out the same serial.
        /// </summary>
        private static readonly object _counterLock = new object();

        /// <summary>
        /// Rule rows are kept as history. The latest one is the row with the highest id for the
        /// workstation. If the workstation has no rows, FirstOrDefault yields null and the ?.
        /// returns null rather than throwing.
        /// </summary>
        public string GetApplyRule(string wksId)
        {
            return _ruleApplyWarehousingRepository.QueryList(s => s.wks_id == wksId).OrderByDescending(x => x.id).FirstOrDefault()?.rules;
        }

        /// <summary>
        /// Never edits an existing row; it appends a new one stamped with local time. GetApplyRule
        /// then returns it whenever it carries the highest id for the workstation. The result is
        /// whatever AddSingleBool reports for the insert.
        /// </summary>
        public bool UpdateApplyRule(string wksId, string rulerequest,string username)
        {
            var apply = new rule_apply_warehousing
            {
                wks_id = wksId,
                rules = rulerequest,
                username = username,
                create_date = DateTime.Now
            };
            return _ruleApplyWarehousingRepository.AddSingleBool(apply);
        }

        /// <summary>
        /// Asks both WMS profiles for stock-return rows for one pallet number and returns them as
        /// one list, first profile's rows first.
        /// </summary>
        public List<WMSReturnData> GetReturnData(string code, ref string msg)
        {
            var url = Config.WmsApiUrl;
            var token = Config.Profile;
            List<WMSReturnData> retlist = new List<WMSReturnData>();
            One.ApiClient api = new One.ApiClient(url: url);
            var res = api.Post(controller: "WhOpen", post: "ListForMesStockReturn", args : new
                                                                                { 
                                                                                    profile = token,
                                                                                    pallet_nbr = code
                                                                                }
                           , timeoutSecond: 30000);
            if (res.Status == "ok")
            {
                var wmsdata = (res.Data).Object<GetWMSdata>();
                // If the conversion yields null, AddRange receives null and throws
                // ArgumentNullException instead of returning an empty list.
                retlist.AddRange(wmsdata?.list); 
            }
            else
            {
                // Thrown before the second profile is contacted, so a failure here means only one
                // request was made.
                throw new Exception(res.Message);
            }
            var secproject = Config.SecondProfile;
            // The second profile is optional. When NotEmpty reports no value, the result contains
            // only the first profile's rows.
            if (secproject.NotEmpty())
            {
                var secres = api.Post(controller: "WhOpen", post: "ListForMesStockReturn", args: new
                                                                                {
                                                                                    profile = secproject,
                                                                                    pallet_nbr = code
                                                                                }
                       , timeoutSecond: 30000);
                if (secres.Status == "ok")
                {
                    var wmsdata = (secres.Data).Object<GetWMSdata>();
                    retlist.AddRange(wmsdata?.list);
                }
                else
                {
                    // Throwing here discards the first profile's rows already gathered in retlist.
                    throw new Exception(secres.Message);
                }
            }
            return retlist;
        }

        public List<assembly_status> GetAssemblyStatus(string st)
        {
            // Returns every assembly_status row whose pallet_nbr equals the argument, or an empty
            // list if none match.
            return _assemblyStatusRepository.QueryList(s => s.pallet_nbr == st);
        }

        /// <summary>
        /// Builds a serial of the form pro + yyMMdd + four-digit counter, with one counter row per
        /// prefix. Returns null when the counter write affects no row, so callers must handle null
        /// as "no serial issued".
        /// </summary>
        public string GetBarcode(string pro)
        {
            string barcode = string.Empty;
            var now = DateTime.Now;
            // Reading DateTime.Now once keeps year, month and day from the same instant. The
            // counter therefore restarts whenever the date part changes, because a new prefix has
            // no row yet.
            string prefix = pro + now.ToString("yy") + (now.ToString("MM")) + (now.ToString("dd"));
            lock (_counterLock)
            {
            // Only the first matching row is used; every FirstOrDefault below reads that same row.
            var query = _itrawruleapplyidRepository.QueryList(s => s.prefix == prefix);
            if (query.Count > 0)
            {
                string lo = "0";
                // A one-digit counter gets a leading zero, and longer values are used as they are.
                // PadLeft then widens to four digits anyway. For example, NowWaterCode 7 gives lo
                // "07" and suffix "0007", and 12 gives "0012". Values above 9999 are not
                // truncated, so the suffix grows longer.
                if (query.FirstOrDefault().NowWaterCode.ToString().Length == 1)
                {
                    lo += query.FirstOrDefault().NowWaterCode.ToString();
                }
                else
                {
                    lo = query.FirstOrDefault().NowWaterCode.ToString();
                }
                barcode = prefix + lo.PadLeft(4, '0');
                // Writes the issued value plus one. Convert.ToInt32("07") is 7, so the row becomes
                // 8. The prefix is quote-escaped by SqlText because it contains caller text.
                var sqlup = string.Format("UPDATE mes_main.dbo.rule_ApplyId SET NowWaterCode = {0}  WHERE prefix = '{1}'", (Convert.ToInt32(lo) + 1), SqlText(prefix));
                // Returning inside the lock still releases it. No barcode is returned when no row
                // was updated.
                if (_itrawruleapplyidRepository.ExecuteSql(sqlup) < 1)
                {
                    return null;
                }
            }
            else
            {
                // The first barcode of the day for this prefix ends in "0001", and the counter row
                // is created with 2, the next serial.
                barcode = prefix + "1".PadLeft(4, '0');
                // The row key comes from Apewer.TextUtility.Key(). The prefix is escaped the same
                // way as in the update.
                var sqlup = "INSERT mes_main.dbo.rule_ApplyId (id,[prefix], [NowWaterCode]) VALUES ('" + Apewer.TextUtility.Key() + "', N'" + SqlText(prefix) + "',2)";
                // A failed insert yields null, like a failed update.
                if (_itrawruleapplyidRepository.ExecuteSql(sqlup) < 1)
                {
                    return null;
                }
            }
            }
            return barcode;
        }

        public void ChangeRecord(PermissionRecord record)
        {
            // Text fields go through SqlText so quotes inside them survive the N'...' literals. A
            // null field concatenates as an empty string. The timestamp text comes from
            // DateTime.Now.Lucid().
            var sql = "INSERT INTO mes_auth.[dbo].[PermissionRecord]([key], [button_name], [createTime], [changeDesc], [operatorName], [permissionAccount]) VALUES (N'" + SqlText(record.key) + "', N'" + SqlText(record.button_name) + "', N'" + DateTime.Now.Lucid() + "', N'" + SqlText(record.changeDesc) + "', N'" + SqlText(record.operatorName) + "', N'" + SqlText(record.permissionAccount) + "');";
            // Runs through the rule repository's Execute. The method returns nothing, so callers
            // learn nothing about the outcome unless Execute throws.
            _ruleApplyWarehousingRepository.Execute(sql);
        }

        /// <summary>
        /// Issues an application id of the form yyMMdd + "-" + counter. It shares the rule_ApplyId
        /// table with GetBarcode, but its prefix has no leading text, so each day has its own row.
        /// </summary>
        public string CreateApplyId()
        {
            string barcode = string.Empty;
            string prefix = DateTime.Now.ToString("yy") + (DateTime.Now.ToString("MM")) + (DateTime.Now.ToString("dd"));
            lock (_counterLock)
            {
            var query = _itrawruleapplyidRepository.QueryList(s => s.prefix == prefix);
            if (query.Count > 0)
            {
                // The counter is shown with at least two digits and is not padded further.
                // NowWaterCode 3 gives "-03", and 120 gives "-120". In each case the row is then
                // set to the next number.
                string lo = "0";
                if (query.FirstOrDefault().NowWaterCode.ToString().Length == 1)
                {
                    lo += query.FirstOrDefault().NowWaterCode.ToString();
                }
                else
                {
                    lo = query.FirstOrDefault().NowWaterCode.ToString();
                }
                barcode = prefix + "-" + lo;
                // The prefix here is built only from date digits, so it is embedded without
                // SqlText.
                var sqlup = string.Format("UPDATE mes_main.dbo.rule_ApplyId SET NowWaterCode = {0}  WHERE prefix = '{1}'", (Convert.ToInt32(lo) + 1), prefix);
                // Unlike GetBarcode, the affected-row count is not checked, and the id is returned
                // whatever the update reports.
                _itrawruleapplyidRepository.ExecuteSql(sqlup);
                return barcode;
            }
            else
            {
                // The first request of the day gets "-01", and a new counter row with a generated
                // key is inserted holding 2, the next serial.
                barcode = prefix + "-01";
                var sqlup = "INSERT mes_main.dbo.rule_ApplyId (id,[prefix], [NowWaterCode]) VALUES ('" + Apewer.TextUtility.Key() + "', N'" + prefix + "',2)";
                _itrawruleapplyidRepository.ExecuteSql(sqlup);
                return barcode;
            }
            }
        }

        /// <summary>
        /// Fetches option entries for a group code from each profile and concatenates them.
        /// </summary>
        public List<OptionBaseResponse> GetWMSDealAndProject(string groupCode, ref string msg)
        {
            var url = Config.WmsApiUrl;
            var token = Config.Profile;
            List<OptionBaseResponse> retlist = new List<OptionBaseResponse>();
            One.ApiClient api = new One.ApiClient(url: url);
            var res = api.Post(controller: "WhOpen", post: "GetGroupListByGroup", args: new
                                                                                { 
                                                                                    profile = token,
                                                                                    groupCode = groupCode
                                                                                }
                                                                                , timeoutSecond: 30000);
            if (res.Status == "ok")
            {
                // Data is cast to string, parsed with Apewer.Json.From, and only its "list" member
                // is deserialized. A Data value that is not a string makes the cast throw
                // InvalidCastException.
                var wmsdata = JsonConvert.DeserializeObject<List<OptionBaseResponse>>(Apewer.Json.From((string)res.Data)["list"]);
                retlist.AddRange(wmsdata); 
            }
            else
            {
                throw new Exception(res.Message);
            }
            var secproject = Config.SecondProfile;
            if (secproject.NotEmpty())
            {
                var secres = api.Post(controller: "WhOpen", post: "GetGroupListByGroup", args: new
                                                                                {
                                                                                    profile = secproject,
                                                                                    groupCode = groupCode
                                                                                }
                       , timeoutSecond: 30000);
                if (secres.Status == "ok")
                {
                    var wmsdata = JsonConvert.DeserializeObject<List<OptionBaseResponse>>(Apewer.Json.From((string)secres.Data)["list"]);
                    retlist.AddRange(wmsdata);
                }
                else
                {
                    throw new Exception(secres.Message);
                }
            }
            return retlist;
        }

        /// <summary>
        /// Fetches the option list without filters. The entries sit under "dataList", not "list".
        /// </summary>
        public List<ROptionPageModel> GetDealTypeInfo(ref string msg)
        {
            var url = Config.WmsApiUrl;
            var token = Config.Profile;
            List<ROptionPageModel> retlist = new List<ROptionPageModel>();
            One.ApiClient api = new One.ApiClient(url: url);
            var res = api.Post(controller: "WhOpen", post: "GetRmOptionList", args: new
                                                                                {
                                                                                    profile = token
                                                                                }
                                                                                , timeoutSecond: 30000);
            if (res.Status == "ok")
            {
                // A null deserialization result would make AddRange throw. The same holds for each
                // JsonConvert-based method below.
                var wmsdata = JsonConvert.DeserializeObject<List<ROptionPageModel>>(Apewer.Json.From((string)res.Data)["dataList"]);
                retlist.AddRange(wmsdata); 
            }
            else
            {
                throw new Exception(res.Message);
            }
            var secproject = Config.SecondProfile;
            if (secproject.NotEmpty())
            {
                var secres = api.Post(controller: "WhOpen", post: "GetRmOptionList", args: new
                                                                                {
                                                                                    profile = secproject
                                                                                }
                       , timeoutSecond: 30000);
                if (secres.Status == "ok")
                {
                    var wmsdata = JsonConvert.DeserializeObject<List<ROptionPageModel>>(Apewer.Json.From((string)secres.Data)["dataList"]);
                    retlist.AddRange(wmsdata);
                }
                else
                {
                    throw new Exception(secres.Message);
                }
            }
            return retlist;
        }

        /// <summary>
        /// Fetches department entries, read from the "list" member of each profile's Data.
        /// </summary>
        public List<DepartmentResponse> GetGroupDepartmentList(ref string msg)
        {
            var url = Config.WmsApiUrl;
            var token = Config.Profile;
            List<DepartmentResponse> retlist = new List<DepartmentResponse>();
            One.ApiClient api = new One.ApiClient(url: url);
            var res = api.Post(controller: "WhOpen", post: "GetGroupDepartmentList", args: new
                                                                                {
                                                                                    profile = token
                                                                                }
                                                                                , timeoutSecond: 30000);
            if (res.Status == "ok")
            {
                var wmsdata = JsonConvert.DeserializeObject<List<DepartmentResponse>>(Apewer.Json.From((string)res.Data)["list"]);
                retlist.AddRange(wmsdata); 
            }
            else
            {
                throw new Exception(res.Message);
            }
            var secproject = Config.SecondProfile;
            if (secproject.NotEmpty())
            {
                var secres = api.Post(controller: "WhOpen", post: "GetGroupDepartmentList", args: new
                                                                                {
                                                                                    profile = secproject
                                                                                }
                       , timeoutSecond: 30000);
                if (secres.Status == "ok")
                {
                    var wmsdata = JsonConvert.DeserializeObject<List<DepartmentResponse>>(Apewer.Json.From((string)secres.Data)["list"]);
                    retlist.AddRange(wmsdata);
                }
                else
                {
                    throw new Exception(secres.Message);
                }
            }
            return retlist;
        }

        /// <summary>
        /// Type, paging and application number go to both profiles, and both responses are read
        /// from "dataList".
        /// </summary>
        public List<ApplyResponse> GetApplyStorageInList(string type, int page, int pagesize, string applyno, ref string msg)
        {
            var url = Config.WmsApiUrl;
            var token = Config.Profile;
            List<ApplyResponse> retlist = new List<ApplyResponse>();
            One.ApiClient api = new One.ApiClient(url: url);
            // page and pagesize are sent to each profile separately. The merged result is
            // therefore one page from the first profile followed by one page from the second, not
            // a single page across both.
            var res = api.Post(controller: "WhOpen", post: "GetApplyStorageInList", args: new
                                                                                {
                                                                                    profile = token,
                                                                                    ApplyType = type,
                                                                                    pageNum = page,
                                                                                    pagesize = pagesize,
                                                                                    applyno = applyno
                                                                                }
                                                                                , timeoutSecond: 30000);
            if (res.Status == "ok")
            {
                var wmsdata = JsonConvert.DeserializeObject<List<ApplyResponse>>(Apewer.Json.From((string)res.Data)["dataList"]);
                retlist.AddRange(wmsdata); 
            }
            else
            {
                throw new Exception(res.Message);
            }
            var secproject = Config.SecondProfile;
            if (secproject.NotEmpty())
            {
                // The second request must carry the same filters as the first; otherwise the two
                // halves of the merged list would describe different queries.
                var secres = api.Post(controller: "WhOpen", post: "GetApplyStorageInList", args: new
                                                                                {
                                                                                    profile = secproject,
                                                                                    ApplyType = type,
                                                                                    pageNum = page,
                                                                                    pagesize = pagesize,
                                                                                    applyno = applyno
                                                                                }
                       , timeoutSecond: 30000);
                if (secres.Status == "ok")
                {
                    var wmsdata = JsonConvert.DeserializeObject<List<ApplyResponse>>(Apewer.Json.From((string)secres.Data)["dataList"]);
                    retlist.AddRange(wmsdata);
                }
                else
                {
                    throw new Exception(secres.Message);
                }
            }
            return retlist;
        }

        /// <summary>
        /// Here the whole Data string is the JSON array of detail rows, not a member of an object.
        /// The application key goes to both profiles' requests.
        /// </summary>
        public List<ApplyDetailResponse> GetApplyDetailList(string applykey, ref string msg)
        {
            var url = Config.WmsApiUrl;
            var token = Config.Profile;
            List<ApplyDetailResponse> retlist = new List<ApplyDetailResponse>();
            One.ApiClient api = new One.ApiClient(url: url);
            var res = api.Post(controller: "WhOpen", post: "GetApplyDetailList", args: new
                                                                                {
                                                                                    profile = token,
                                                                                    applykey = applykey
                                                                                }
                                                                                , timeoutSecond: 30000);
            if (res.Status == "ok")
            {
                // No member is selected, so Data must itself be a JSON array. An object here would
                // fail to deserialize into a list.
                var wmsdata = JsonConvert.DeserializeObject<List<ApplyDetailResponse>>(Apewer.Json.From((string)res.Data));
                retlist.AddRange(wmsdata); 
            }
            else
            {
                throw new Exception(res.Message);
            }
            var secproject = Config.SecondProfile;
            if (secproject.NotEmpty())
            {
                var secres = api.Post(controller: "WhOpen", post: "GetApplyDetailList", args: new
                                                                                {
                                                                                    profile = secproject,
                                                                                    applykey = applykey
                                                                                }
                       , timeoutSecond: 30000);
                if (secres.Status == "ok")
                {
                    var wmsdata = JsonConvert.DeserializeObject<List<ApplyDetailResponse>>(Apewer.Json.From((string)secres.Data));
                    retlist.AddRange(wmsdata);
                }
                else
                {
                    throw new Exception(secres.Message);
                }
            }
            return retlist;
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside one SQL string literal, for example
        /// "O'Neil" becomes "O''Neil". Null input returns null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
