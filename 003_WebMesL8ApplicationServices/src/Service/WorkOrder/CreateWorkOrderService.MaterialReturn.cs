/*
 * Handles material returns and finished-product stock-in: it checks MES input, builds request
 * bodies and sends them over HTTP either to the WMS service or to the agent service set in Config.
 * CheckPackages and GetPackages split box-number text on commas and newlines and ask the WMS
 * service to check or look up batches. CheckMaterial writes a return application and its batch
 * rows through _cfgBomMfgRepository before posting to the WMS, while the Jalvoria methods post to
 * the agent URL. Every remote call except the one in GetPackages runs inside _unitOfWork.InTran.
 * Failures reach the caller either as a thrown exception or as a non-empty returned message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.CSharp;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;
using AutoMapper;
using System.Net;
using WebMes_L8.Core;
using RestSharp;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using Newtonsoft.Json.Linq;
using System.Data;
using Apewer;
using One;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using WebMes_L8.Infrastructure.Model;

using FensarenMes.Framework;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces;
using Org.BouncyCastle.Crypto.Engines;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    /// <summary>
    /// 物料管理服务
    /// </summary>
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// 验证工单是否与物料批次匹配
        /// </summary>
        /// <param name="model"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string CheckPackages(PackageCheck model, string userName)
        {
            // The profile is read first because the WMS check below is only set up when both
            // Config.WmsApiUrl and the profile are non-empty; if either is empty, the method only
            // checks its input and returns null.
            var profile = Config.Profile;
            // Input errors are returned as message text rather than thrown, and a missing OrigBack
            // is reported before missing box numbers.
            if (model.OrigBack.IsNull())
            {
                return Lang.First2(21292, "未提供批次数据，请先选择批次数据");
            }
            if (string.IsNullOrEmpty(model.packages))
            {
                return Lang.First2(21290,"请先维护电池箱号数据");
            }
            // Commas and newlines both act as separators and blank pieces are dropped, e.g.
            // "A,B\n\nC" becomes "A\nB\n\nC", then ["A","B","","C"], then ["A","B","C"]; kept
            // pieces are not trimmed, so " A" stays " A".
            var packages = model.packages.Replace(",", "\n").Split("\n").Where(x => x.Trim() != "").ToArray();
            // This is reached when the text holds only separators and whitespace, e.g. ", \n"
            // splits into pieces that are all blank after Trim.
            if (packages.Length < 1)
            {
                return Lang.First2(21293,"箱号数据存在空白字符串，请重新维护");
            }

            var wmsUrl = Config.WmsApiUrl;

            RestClient wmsClient = null;
            RestRequest wmsRequest = null;
            // 暂时读取 WMS 接口服务车间等其他附加参数
            if (wmsUrl.NotEmpty() && profile.NotEmpty())
            {
                // The body carries the profile, the original lot of the selected OrigBack and the
                // split box numbers; the profile is also sent in the query string.
                var tData = new CheckBatchPackage();
                tData.profile = profile;
                tData.batch_no = model.OrigBack.OrigLot;
                tData.packages = packages;
                wmsClient = new RestClient(Config.WmsApiUrl + "/WhMaterialBack/CheckPackages?profile=" + profile);
                wmsRequest = new RestRequest(Method.POST);

                wmsRequest.AddHeader("Content-Type", "application/json");
                wmsRequest.AddParameter("data", JsonConvert.SerializeObject(tData), ParameterType.RequestBody);
            }

            // The request is only executed here, inside the transaction, so any exception thrown
            // below leaves InTran without returning true.
            _unitOfWork.InTran(() =>
            {
                // 绑定包装箱与批次
                if (wmsClient != null && wmsRequest != null)
                {
                    var response = wmsClient.Execute(wmsRequest);
                    // Any status other than 200 is turned into an exception carrying that status,
                    // and the response body is not read.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("HTTP " + response.StatusCode.ToString());
                    }
                    // The reply is bound to WMSResponse; any non-empty message in it counts as a
                    // rejection and is thrown as the exception text.
                    var wms = Apewer.Json.From(response.Content).Object<WMSResponse>(true);
                    if (!string.IsNullOrEmpty(wms?.message))
                    {
                        throw new Exception(wms.message);
                    }
                }

                //绑定包装箱与批次  结束

                return true;
            });


            // Null signals success to the caller, which tells it apart from the message strings
            // returned above; it is also returned when the WMS check was skipped for lack of
            // configuration.
            return null;  // 验证成功
        }

        /// <summary>
        /// 获取箱号允许退料的批次
        /// </summary>
        /// <param name="packages"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public List<PackagesBatch> GetPackages(string packages, string userName)
        {
            // The list stays empty unless the service answers with status "ok".
            List<PackagesBatch> packagesBatchList = new List<PackagesBatch>();

            var profile = Config.Profile;
            // Unlike CheckPackages, input errors here are thrown rather than returned.
            if (string.IsNullOrEmpty(packages))
            {
                throw new Exception(Lang.First2(21290,"请先维护电池箱号数据"));
            }
            var packagesList = packages.Replace(",", "\n").Split("\n").Where(x => x.Trim() != "").ToArray();
            if (packagesList.Length < 1)
            {
                throw new Exception(Lang.First2(21293,"箱号数据存在空白字符串，请重新维护"));
            }

            // The URL is used as it is; there is no empty check like the one in CheckPackages.
            var wmsUrl = Config.WmsApiUrl;
            {
                // The query carries the profile and the box numbers joined again with commas, so
                // input "A\nB" is sent as "A,B".
                Dictionary<string, string> dataDict = new Dictionary<string, string>();
                dataDict.Add("profile", profile);
                dataDict.Add("packages", String.Join(",", packagesList));

                // The lookup is a GET on WhMaterialBack/GetPackages, made outside any transaction.
                One.ApiClient.Response result = new ApiClient(wmsUrl).Get("WhMaterialBack", "GetPackages", new TextSet(dataDict, true));

                if (result.Status == "ok")
                {
                    // Data must be a string for this cast. The text is parsed with Apewer.Json and
                    // then bound to the PackagesBatch list.
                    var resultdata = Apewer.Json.From((string)result.Data);
                    List<PackagesBatch> Batchs = JsonConvert.DeserializeObject<List<PackagesBatch>>(resultdata);
                    packagesBatchList.AddRange(Batchs);
                }
                else
                {
                    // Any status other than "ok" throws the service message, so the caller never
                    // gets a partial list.
                    throw new Exception(result.Message);
                }
            }

            return packagesBatchList;
        }

        /// <summary>
        /// 物料退料
        /// </summary>
        /// <param name="model"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string CheckMaterial(BackMaterial model, string userName)
        {
            // checkTime is parsed and reduced to a year-and-month text for the application row; a
            // value that cannot be parsed throws before anything is written.
            var date = Convert.ToDateTime(model.checkTime).ToString("yyyy - MM");

            //因为分步提交后端可能会多次提交所以在这里进行验证
            var origCheck = _cfgBomMfgRepository.GetBackMfg(model.backNum);

            // If any batch row already exists for this backNum, a message is returned with no
            // database write and no WMS call, which guards against repeated submits of the same
            // number.
            if (origCheck.Count != 0)
            {
                return Lang.KH2(131897,"申请单号:【{0}】已建立！", model.backNum);
            }

            #region 组装退料数据
            // Header row of the application; creation and update times are both the current time.
            MaterialCheck insertApplyModel = new MaterialCheck
            {
                backNum = model.backNum,
                areaCode = model.areaCode,
                workOrder = model.WorkOrder,
                createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                lastUpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                userId = userName,
                username = userName,
                status = model.status,
                type = model.type,
                checkTime = date,
                stockReturnDepartment = model.stockReturnDepartment,
                outReturnDepartment = model.outReturnDepartment
            };

            List<BackOrigMaterialList> olist = model.OrigBackList.ToList();

            // The work order is looked up only to choose the profile below; orderData and its
            // FactoryProfile must be non-null for the IndexOf call.
            var orderData = _cfgBomMfgRepository.getOrdDataByWorkorder(model.WorkOrder);

            var profile = Config.Profile;

            // When the order's factory profile contains the fixed marker text, that profile
            // replaces Config.Profile and goes into both the request body and the query string.
            if (orderData.FactoryProfile.IndexOf("英利集团_") > -1)
            {
                profile = orderData.FactoryProfile;
            }

            List<BatchMaterialCheck> batchMaterialCheckList = new List<BatchMaterialCheck>();
            List<PBatchInfo> parentBatches = new List<PBatchInfo>();

            // Each returned line adds one row for the local batch table and one parent-batch entry
            // for the WMS body, so both lists have the same length and order.
            foreach (var item in olist)
            {
                BatchMaterialCheck batchMateri = new BatchMaterialCheck
                {
                    backNum = model.backNum,
                    materialLot = item.MaterialLot,
                    origLot = item.OrigLot,
                    origId = item.OrigId,
                    backQty = Convert.ToDouble(item.BackQty),
                    userName = userName,
                    createDate = DateTime.Now.Lucid()
                };
                batchMaterialCheckList.Add(batchMateri);
                // The quantity is converted a second time for the WMS entry, where it is sent as
                // text, e.g. BackQty 12.5 gives PBatchNumber "12.5".
                var backQty = Convert.ToDouble(item.BackQty);

                // Child batches are sent as an empty list for every parent.
                List <CBatchInfo> CBlist = new List<CBatchInfo>();
                parentBatches.Add(new PBatchInfo() { PBatchCode = item.OrigLot, PBatchNumber = backQty.ToString(),secondeSupper = item.OrigSecondSupplierCode, CBlist = CBlist });


            }

            // The WMS body repeats the header data with status fixed at "1"; Remark carries the
            // raw checkTime, not the year-and-month text stored locally.
            StockBack thatBody = new StockBack();
            thatBody.profile = profile;
            thatBody.StockReturnNo = model.backNum;
            thatBody.Workshop = model.areaCode;
            thatBody.WorkshopName = model.areaDesc;
            thatBody.workOrder = model.WorkOrder;
            thatBody.NworkOrder = model.newWorkorder;
            thatBody.type = model.type.ToString();
            thatBody.status = "1";
            thatBody.applicant = userName;
            thatBody.Plist = parentBatches;
            thatBody.productCode = model.newProductCode;
            thatBody.Remark = model.checkTime;
            thatBody.StockReturnDepartment = model.stockReturnDepartment;
            thatBody.OutReturnDepartment = model.outReturnDepartment;
            #endregion

            #region 对接WMS接口服务，出入库
            // 2、对接WMS接口服务，出入库
            RestClient client = new RestClient(Config.WmsApiUrl + "/WhMaterialBack/CheckMaterial?profile=" + thatBody.profile);
            // The request is fully built before the transaction so that only its execution happens
            // inside.
            RestRequest request = new RestRequest(Method.POST);

            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("data", JsonConvert.SerializeObject(thatBody), ParameterType.RequestBody);

            // msg stays empty on success, so an empty returned string means the application went
            // through.
            string msg = string.Empty;

            // The steps run in a fixed order: the application row, then the batch rows, then the
            // WMS call; a local write failure stops the method before the WMS is contacted.
            _unitOfWork.InTran(() =>
            {
                var iResult = _cfgBomMfgRepository.AddBackApplication(insertApplyModel);


                // Only a negative result counts as failure; zero passes.
                if (iResult < 0)
                {
                    msg = Lang.KH2(20695,"申请单号提交失败");
                    return false;
                }

                if (batchMaterialCheckList.Count > 0)
                {
                    // The insert count must equal the number of rows, e.g. three lines with two
                    // inserted rows gives the failure message.
                    if (_cfgBomMfgRepository.AddBackMfg(batchMaterialCheckList) != batchMaterialCheckList.Count)
                    {
                        msg = Lang.KH2(20697,"母批次新增失败");
                        return false;
                    }
                }

                // The WMS is called last, after the local writes in the same transaction; a
                // rejection returns false with its message in msg.
                var response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var wms = JsonConvert.DeserializeObject<WMSResponse>(response.Content);
                    if (!string.IsNullOrEmpty(wms?.message))
                    {
                        msg = wms.message;
                        return false;
                    }
                    return true;
                }
                else
                {
                    // A status other than 200 sets a fixed message and the body is ignored.
                    msg = Lang.KH2(20742,"wms 服务端没有消息正确消息应答");
                    return false;
                }
            });
            #endregion
            // Returns an empty string on success or the first failure message.
            return msg;
        }


        /// <summary>
        /// 获取申请退料列表
        /// </summary>
        /// <returns></returns>
        public List<MaterialReturninfo> GetMaterialCheckJalvoria()
        {
            // The list is filled inside the delegate through the captured variable.
            List<MaterialReturninfo> list = new List<MaterialReturninfo>();
            var AgentUrl = Config.AgentUrl;
            _unitOfWork.InTran(() =>
            {
                // No filter fields are sent, so the agent decides which returns to list.
                var tData = new { };

                One.ApiClient.Response result = new ApiClient(AgentUrl).Post("Mes", "GetMaterialReturns", tData);

                if (result.Status == "ok")
                {
                    var resultdata = Apewer.Json.From((string)result.Data);

                    List<MaterialReturninfo> Batchs = JsonConvert.DeserializeObject<List<MaterialReturninfo>>(resultdata);
                    // Results are appended to the list created above, so the method returns the
                    // agent's list as bound.
                    list.AddRange(Batchs);
                }
                else
                {
                    throw new Exception(result.Message);    // 执行回滚
                }

            });
            return list;
        }

        /// <summary>
        /// 获取申请料号
        /// </summary>
        /// <param name="mainKey"></param>
        /// <returns></returns>
        public List<MaterialReturnItem> GetSaveBatchMaterialcheckJalvoria(string mainKey)
        {
            List<MaterialReturnItem> list = new List<MaterialReturnItem>();
            var AgentUrl = Config.AgentUrl;
            _unitOfWork.InTran(() =>
            {
                // mainKey is the only field sent and selects whose detail lines are returned.
                var tData = new { mainKey = mainKey };

                One.ApiClient.Response result = new ApiClient(AgentUrl).Post("Mes", "GetMaterialReturnDetails", tData);

                if (result.Status == "ok")
                {
                    var resultdata = Apewer.Json.From((string)result.Data);

                    List<MaterialReturnItem> Batchs = JsonConvert.DeserializeObject<List<MaterialReturnItem>>(resultdata);
                    // Each line is enriched from the local material data by its materialCode.
                    foreach (var item in Batchs)
                    {
                        var materialInfo = _cfgBomMfgRepository.GetMaterialInfo(item.materialCode);
                        // Lines with no material row keep materialDesc and partType as the agent
                        // sent them.
                        if (materialInfo.Count > 0)
                        {
                            // Only the first row is used; its properties are resolved at run time,
                            // so a row without materialDesc or partType throws a
                            // RuntimeBinderException.
                            dynamic model = materialInfo.First();
                            item.materialDesc = model.materialDesc;
                            item.partType = model.partType;
                        }
                    }
                    list.AddRange(Batchs);
                }
                else
                {
                    throw new Exception(result.Message);    // 执行回滚
                }

            });
            return list;
        }

        /// <summary>
        /// 退料申请：只提交原物料批次，不产生任何库存变化，点击提交按钮发送申请，记录形成的退料申请单
        /// </summary>
        /// <param name="model"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string CheckMaterialJalvoria(BackMaterial model, string userName)
        {
            var date = Convert.ToDateTime(model.checkTime).ToString("yyyy - MM");
            // A new key is made on each call and used as the return number, so model.backNum is
            // not used and no duplicate check is made, unlike CheckMaterial.
            var StockReturnNo = Apewer.TextUtility.Key();
          

            #region 组装退料数据

            List<BackOrigMaterialList> olist = model.OrigBackList.ToList();

            List<BatchMaterialCheck> batchMaterialCheckList = new List<BatchMaterialCheck>();

            foreach (var item in olist)
            {
                // Same fields as in CheckMaterial plus the unit taken from uom; these rows are
                // only sent, not written locally.
                BatchMaterialCheck batchMateri = new BatchMaterialCheck
                {
                    backNum = StockReturnNo,
                    materialLot = item.MaterialLot,
                    origLot = item.OrigLot,
                    origId = item.OrigId,
                    backQty = Convert.ToDouble(item.BackQty),
                    userName = userName,
                    createDate = DateTime.Now.Lucid(),
                    unit=item.uom
                };
                batchMaterialCheckList.Add(batchMateri);
            }

            // This body always uses Config.Profile and sends the lines in materialList instead of
            // Plist; no new work order or departments are set.
            StockBack thatBody = new StockBack();
            thatBody.profile = Config.Profile;
            thatBody.StockReturnNo = StockReturnNo;
            thatBody.Workshop = model.areaCode;
            thatBody.WorkshopName = model.areaDesc;
            thatBody.workOrder = model.WorkOrder;
            thatBody.type = model.type.ToString();
            thatBody.status = "1";
            thatBody.applicant = userName;
            thatBody.materialList = batchMaterialCheckList;
            thatBody.productCode = model.newProductCode;
            thatBody.Remark = model.checkTime;
            #endregion
            // The request goes to Mes/CreateMaterialReturn on the agent URL rather than the WMS
            // URL.
            var url = Config.AgentUrl;
            #region 对接WMS接口服务，出入库
            // 2、对接WMS接口服务，出入库
            RestClient client = new RestClient(url + "/Mes/CreateMaterialReturn");
            RestRequest request = new RestRequest(Method.POST);

            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("data", JsonConvert.SerializeObject(thatBody), ParameterType.RequestBody);

            string msg = string.Empty;

            // No database writes happen in this transaction; only the HTTP outcome decides msg.
            _unitOfWork.InTran(() =>
            {
                var response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var wms = JsonConvert.DeserializeObject<WMSResponse>(response.Content);
                    if (!string.IsNullOrEmpty(wms?.message))
                    {
                        msg = wms.message;
                        return false;
                    }
                    return true;
                }
                else
                {
                    msg = Lang.KH2(20742,"wms 服务端没有消息正确消息应答");
                    return false;
                }
            });
            #endregion
            // An empty string means success; the generated return number is not returned to the
            // caller.
            return msg;
        }

        /// <summary>
        /// 获取仓库入库单列表
        /// </summary>
        /// <returns></returns>
        public List<ErpStockIninfo> GetErpStockInJalvoria()
        {
            List<ErpStockIninfo> list = new List<ErpStockIninfo>();
            var AgentUrl = Config.AgentUrl;
            _unitOfWork.InTran(() =>
            {
                // No filter fields are sent.
                var tData = new { };

                One.ApiClient.Response result = new ApiClient(AgentUrl).Post("Mes","GetErpStockInList",tData);

                if (result.Status == "ok")
                {
                    var jsonObject = Apewer.Json.From((string)result.Data);
                    // The list is replaced rather than appended, so a null result from
                    // deserialization makes the method return null.
                    list = JsonConvert.DeserializeObject<List<ErpStockIninfo>>(jsonObject);

                }
                else
                {
                    throw new Exception(result.Message);    // 执行回滚
                }

            });
            return list;
        }

        /// <summary>
        /// 仓库入库单详情
        /// </summary>
        /// <param name="mainKey"></param>
        /// <returns></returns>
        public List<ErpStockInDetailInfo> GetErpStockInDetailJalvoria(string mainKey)
        {
            List<ErpStockInDetailInfo> list = new List<ErpStockInDetailInfo>();
            var AgentUrl = Config.AgentUrl;
            _unitOfWork.InTran(() =>
            {
                // mainKey is the only field sent and selects the stock-in document whose details
                // are returned.
                var tData = new { mainKey = mainKey };

                One.ApiClient.Response result = new ApiClient(AgentUrl).Post("Mes", "GetErpStockInDetailList", tData);

                if (result.Status == "ok")
                {
                    var resultdata = Apewer.Json.From((string)result.Data);

                    List<ErpStockInDetailInfo> Batchs = JsonConvert.DeserializeObject<List<ErpStockInDetailInfo>>(resultdata);

                    list.AddRange(Batchs);
                }
                else
                {
                    throw new Exception(result.Message);    // 执行回滚
                }

            });
            return list;
        }

        /// <summary>
        /// 成品入库
        /// </summary>
        /// <param name="model"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string CheckErpStockInJalvoria(ErpStockInJalvoria model, string userName)
        {
            // A new stock-in number is made on each call and only sent in the body.
            var StockInNo = Apewer.TextUtility.Key();
      
            // 检查托盘状态
            var palletList = model.pallets.ToList();
            // Each pallet number has its single quotes doubled and the numbers are joined into an
            // IN list, e.g. ["P1","O'K"] gives in ('P1', 'O''K'); model.pallets must be non-null
            // for ToList.
            pack_pallets[] pallets = _cfgBomMfgRepository.Query<pack_pallets>("select * from pack_pallets where pallet_nbr in ('" + palletList.Select(x => EscapeSqlText(x)).Join("', '") + "')");
            // This only fails when no row matches at all; the loop below checks whichever rows
            // were found.
            if (pallets.IsEmpty())
            {
                throw new Exception(Lang.KH2(132702,"所有托盘均不存在"));
            }
            foreach (var pallet in pallets)
            {
                // Only Sealed and Remove pass; every other status, including values outside the
                // enum, throws, so one pallet in a bad state stops the whole stock-in before any
                // HTTP call.
                switch (pallet.pallet_status)
                {
                    case (byte)FensarenMes.Framework.Param.PalletStatus.Sealed:  // 已封箱
                        break;
                    case (byte)FensarenMes.Framework.Param.PalletStatus.Remove:  // 移除
                        break;                
                    case (byte)FensarenMes.Framework.Param.PalletStatus.Sealing: // 尚未封箱
                        throw new Exception(Lang.KH2(132703,"托盘【{0}】尚未封箱，无法入库",pallet.pallet_nbr));
                    case (byte)FensarenMes.Framework.Param.PalletStatus.Cleared: // 已申请入库
                        throw new Exception(Lang.KH2(132704,"托盘【{0}】已申请入库，无法执行 ERP 入库",pallet.pallet_nbr));
                    case (byte)FensarenMes.Framework.Param.PalletStatus.Warehoused:   // 入库
                        throw new Exception(Lang.KH2(132705,"托盘【{0}】已入库，无法再次执行入库",pallet.pallet_nbr));
                    case (byte)FensarenMes.Framework.Param.PalletStatus.Delivered:   // 发货
                        throw new Exception(Lang.KH2(132706,"托盘【{0}】已发货，无法再次执行入库",pallet.pallet_nbr));
                    default:
                        throw new Exception(Lang.KH2(132707,"托盘【{0}】状态为 【{1}】，无法执行 ERP 入库",pallet.pallet_nbr, pallet.pallet_status.ToString()));
                }
            }

            List<ErpStockPalletInfo> list = new List<ErpStockPalletInfo>();
            // Pallet details come from the repository for the same number list and replace the
            // empty list.
            list = _cfgBomMfgRepository.getPalletsInfo(palletList);

            // The body carries the generated number, status "1", the applicant and the pallet
            // details, with an empty Remark.
            ErpStockInfo thatBody = new ErpStockInfo();
            thatBody.profile = Config.Profile;
            thatBody.StockInNo = StockInNo;
            thatBody.status = "1";
            thatBody.applicant = userName;
            thatBody.ErpStockPalletInfo = list;
            thatBody.Remark = "";

            #region 对接WMS接口服务，出入库
            var url = Config.AgentUrl;
            // 2、对接WMS接口服务，出入库
            RestClient client = new RestClient(url + "/Mes/WarehousingProduct");
            RestRequest request = new RestRequest(Method.POST);

            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("data", JsonConvert.SerializeObject(thatBody), ParameterType.RequestBody);

            string msg = string.Empty;

            // The HTTP call and the pallet update share one transaction; the update only runs
            // after the agent accepts the request.
            _unitOfWork.InTran(() =>
            {
                var response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var wms = JsonConvert.DeserializeObject<WMSResponse>(response.Content);
                    if (!string.IsNullOrEmpty(wms?.message))
                    {
                        msg = wms.message;
                        return false;
                    }

                    // All listed pallets are set to status 3 using the same escaped IN list as the
                    // query above.
                    var execute = _cfgBomMfgRepository.Execute("update pack_pallets set pallet_status = 3 where pallet_nbr in ('" + palletList.Select(x => EscapeSqlText(x)).Join("', '") + "')");
                    if (execute.Success)
                    {
                        // The serialized request is logged for the success case.
                        Logger.Write("Jalvoria", "CheckErpStockInJalvoria", "OK", Apewer.Json.From(request));
                    }
                    else
                    {
                        Logger.Write("Jalvoria", "CheckErpStockInJalvoria", "Error", "API 调用成功，更新托盘表失败。", execute.Message, Apewer.Json.From(request));
                        // The failure is logged with the request and then thrown, although the
                        // agent has already accepted the stock-in at this point.
                        throw new SqlException(execute);
                    }

                    return true;
                }
                else
                {
                    // A status other than 200 sets a fixed message, and the pallets are left
                    // unchanged.
                    msg = Lang.KH2(20742,"wms 服务端没有消息正确消息应答");
                    return false;
                }
            });
            #endregion
            return msg;
        }

        #region 作废
        
        #endregion

        /// <summary>
        /// 转义 SQL 文本中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Null passes through unchanged; otherwise each single quote is doubled, e.g. "O'K"
            // becomes "O''K".
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
