/*
 * Records a material return request for a work order, moves the returned quantities on its parent
 * batches and child lots, and for some profiles credits a new work order with them.
 * SaveBackMaterial first checks everything before writing anything: the request number must be
 * new, the old and new work orders must share a factory profile, and each batch or lot must hold
 * at least the quantity being returned. It then builds UPDATE text, detail rows, new-work-order
 * rows and a WMS request in memory, and runs all the writes in one delegate passed to
 * _unitOfWork.InTran. Depending on the profile, the WMS call runs inside that delegate, or an ERP
 * call runs after it; an ERP rejection triggers MaterialBackRollBack and comes back as a returned
 * message rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using System.Text;
using Microsoft.AspNetCore.Http;
using System.Net;
using RestSharp;
using WebMes_L8.Domain.ViewModel;
using Newtonsoft.Json;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// Returns null when the request is saved, or when the ERP step is skipped or not needed.
        /// Returns the ERP message string when the ERP rejected the request and the rollback ran.
        /// Throws on validation, write or WMS failures.
        /// </summary>
        public string SaveBackMaterial(BackMaterial model, string userName)
        {
            // GetBackMfg returns the rows already stored under this request number. Any row means
            // the number was used before, so the request stops here, before anything is written.
            if (_cfgBomMfgRepository.GetBackMfg(model.backNum).Count != 0)
            {
                throw new Exception(Lang.KH2(132632, "申请单号:【{0}】已建立！", model.backNum));
            }
            // Header row for the request. It is only built here and is inserted as the first step
            // inside the transaction. userName fills both userId and username.
            MaterialBack insertApplyModel = new MaterialBack
            {
                backNum = model.backNum,
                createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                lastUpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                userId = userName,
                username = userName,
                status = model.status,
                type = model.type,
                areaCode = model.areaCode,
                nareaCode = model.newareaCode,
                workOrder = model.WorkOrder,
                nworkOrder = model.newWorkorder,
                ErpSalesmanKey = model.ErpSalesmanKey,
                ErpSalesmanCaption = model.ErpSalesmanCaption,
                stockReturnDepartment = model.stockReturnDepartment,
                outReturnDepartment = model.outReturnDepartment,
            };
            // ToList takes fixed lists of both incoming sequences. Their Count values are compared
            // later against affected-row counts, and the child list is searched per parent with
            // FindAll.
            List<BackOrigMaterialList> batchBackList = model.OrigBackList.ToList();
            List<BackLotMaterialList> zpBackList = model.ZpBackList.ToList();

            // profile defaults to Config.Profile. It is replaced by the old work order's
            // FactoryProfile only when that work order is found and its profile contains the fixed
            // group prefix. The chosen profile then decides whether new-work-order rows are built,
            // which WMS query is sent, and which branch of both switches runs.
            var ord_data = _cfgBomMfgRepository.getOrdDataByWorkorder(model.WorkOrder);
            string profile = Config.Profile;
            if (ord_data.NotNull())
            {
                if (model.newWorkorder.NotEmpty())
                {
                    // A transfer to a new work order is rejected when its FactoryProfile differs
                    // from the old one's.
                    var ordData = _cfgBomMfgRepository.getOrdDataByWorkorder(model.newWorkorder);
                    // 旧工单同厂区 + 新工单同厂区 + 同 ERP，允许投产退料到另一个工单。
                    if (ord_data.FactoryProfile != ordData.FactoryProfile)
                    {
                        throw new Exception("无法跨厂区退库");
                    }
                }
                if (ord_data.FactoryProfile.IndexOf("英利集团_") > -1)
                {
                    profile = ord_data.FactoryProfile;
                }
            }

            // ostring collects one UPDATE per parent batch and zstring one per child lot. Each is
            // run later as a single batch, and the affected-row total must equal the matching list
            // count.
            StringBuilder ostring = new StringBuilder(); // 保存更新语句
            StringBuilder zstring = new StringBuilder();
            // olist holds the parent detail rows to insert. parentBatches is the WMS payload, with
            // child lots nested under each parent.
            List<BatchMaterialBack> olist = new List<BatchMaterialBack>();
            var parentBatches = new List<PBatchInfo>();
            // Rows for the new work order split two ways. Records not yet there are collected for
            // insert, and existing ones get UPDATE text. updateBatchNbr and updateLotNbr count the
            // UPDATEs so the affected-row totals can be checked.
            var newWorkbatches = new List<batches_OriginBatches>(); // 新工单母批
            var newBatchestring = new StringBuilder();
            var updateBatchNbr = 0;
            var newWorklots = new List<pack_material_lot>(); // 新工单子批
            var newLotstring = new StringBuilder();
            var updateLotNbr = 0;
            // Checked only when a new work order is given and there are parent batches. The new
            // work order's MBom must match at least one returned material, otherwise nothing is
            // written.
            if (!string.IsNullOrEmpty(model.newWorkorder) && batchBackList.Count != 0 && _cfgBomMfgRepository.GetMBomByWoMaterial(model.newWorkorder, model.OrigBackList).Count == 0)
            {
                throw new Exception(Lang.KH2(132633, "新工单：【{0}】MBom中无该转移物料") + model.newWorkorder);
            }
            // The same MBom check, applied to the child lots.
            if(!string.IsNullOrEmpty(model.newWorkorder) && zpBackList.Count != 0 && _cfgBomMfgRepository.GetMBomByWoMaterialLot(model.newWorkorder, model.ZpBackList).Count == 0)
            {
                throw new Exception(Lang.KH2(132633, "新工单：【{0}】MBom中无该转移物料") + model.newWorkorder);
            }
            foreach (var bom in batchBackList)
            {
                double SurplusQty = 0;
                // GetBackQty looks the batch up by lot, Id and old work order. Only the first
                // returned row is used for the quantity check and for the fields copied below.
                List<batches_OriginBatches> obatchList = _cfgBomMfgRepository.GetBackQty(bom.OrigLot, bom.OrigId, model.WorkOrder, Convert.ToDouble(bom.BackQty));
                if (obatchList.Count == 0)
                {
                    throw new Exception(Lang.KH2(132634, "无法找到母批:【{0}】") + bom.OrigLot);
                }
                // The returned quantity may not exceed the batch's surplus. With surplus 50, a
                // return of 60 is rejected, while a return of 20 passes and stores remainQty 30.
                if (Convert.ToDouble(obatchList[0].surplus_qty) < Convert.ToDouble(bom.BackQty))
                {
                    throw new Exception(Lang.KH2(132635, "母批:【{0}】退料数量小于剩余数量，请重新输入！") + bom.OrigLot);
                };

                SurplusQty = Convert.ToDouble(obatchList[0].surplus_qty) - Convert.ToDouble(bom.BackQty);

                BatchMaterialBack backBatch = new BatchMaterialBack
                {
                    backNum = model.backNum,
                    materialLot = bom.MaterialLot,
                    origLot = bom.OrigLot,
                    origId = bom.OrigId,
                    backQty = Convert.ToDouble(bom.BackQty),
                    userName = userName,
                    createDate = DateTime.Now.Lucid(),
                    remainQty = SurplusQty//退料后剩余量
                };
                olist.Add(backBatch);

                double qty = Convert.ToDouble(bom.BackQty);
                // Adds the returned quantity to back_qty and used_qty and subtracts it from
                // surplus_qty. ISNULL treats empty columns as 0. Text values pass through
                // EscapeSql, and Convert.ToInt64 throws on an Id that is not numeric.
                string ostr = string.Format("  UPDATE mes_main.dbo.batches_OriginBatches SET back_qty = ISNULL(back_qty, 0) + {0}," +
                    "surplus_qty = ISNULL(surplus_qty, 0) - {1} ,used_qty =ISNULL(used_qty, 0) + {2} where orig_batch_nbr = '{3}' and Id = {4} and workorder = '{5}';"
                    ,qty,//back_qty
                      qty,//surplus_qty
                      qty,//used_qty
                      EscapeSql(bom.OrigLot), //orig_batch_nbr
                      Convert.ToInt64(bom.OrigId), //Id
                      EscapeSql(model.WorkOrder)//workorder
                     );
                ostring.Append(ostr);

                var zCBatchs = new List<CBatchInfo>();
                // Child lots are linked to this parent by OrigId. Every child lot with the same
                // OrigId is nested under this parent in the WMS payload.
                var zCBatchList = zpBackList.FindAll(s => s.OrigId == bom.OrigId);
                foreach (var item in zCBatchList)
                {
                    zCBatchs.Add(new CBatchInfo { CBatchCode = item.LotNbr, CBatchNumber = item.BackQty.ToString(), secondeSupper = item.ZpSecondSupplierCode });
                }
                parentBatches.Add(new PBatchInfo { PBatchCode = bom.OrigLot, PBatchNumber = qty.ToString(), secondeSupper = bom.OrigSecondSupplierCode, CBlist = zCBatchs });

                // New-work-order rows are built only when a new work order is given and profile
                // contains "seg", which covers both "seg" and "segtest".
                if (!string.IsNullOrEmpty(model.newWorkorder) && profile.Contains("seg"))
                {
                    // zpsum is the total returned on this parent's child lots. It is added to the
                    // new work order's issued quantity but not to its surplus.
                    double zpsum = zCBatchList.Sum(x => Convert.ToDouble(x.BackQty));
                    // If the new work order already has this batch, its quantities are raised.
                    // With qty 20 and zpsum 5, originIssue_qty grows by 25 and surplus_qty by 20.
                    // Otherwise a new batch row is prepared.
                    if (_originBatchesRepository.QueryList(it => it.orig_batch_nbr == bom.OrigLot && it.workorder == model.newWorkorder).Any())
                    {
                        updateBatchNbr++;
                        string sql = $@"
                        UPDATE [mes_main].[dbo].[batches_OriginBatches]
                        SET originIssue_qty = originIssue_qty + {qty + zpsum},surplus_qty = surplus_qty  + {qty}
                        WHERE orig_batch_nbr = '{EscapeSql(bom.OrigLot)}' AND workorder = '{EscapeSql(model.newWorkorder)}';";
                        newBatchestring.Append(sql);
                    }
                    else
                    {
                        // The new batch copies its type, unit, flags, remark, operator and glue
                        // type from the first old batch. Its part_nbr comes from MaterialLot, and
                        // its used and damage quantities start at 0.
                        var newWorkbatch = new batches_OriginBatches
                        {
                            workorder = model.newWorkorder,
                            part_nbr = bom.MaterialLot,
                            part_type = obatchList.First().part_type,
                            uom = obatchList.First().uom,
                            orig_batch_nbr = bom.OrigLot,
                            originIssue_qty = (decimal)(qty + zpsum),
                            surplus_qty = (decimal)qty,
                            used_qty = (decimal)0,
                            damage_qty = (decimal)0,
                            ERP_Flag = obatchList.First().ERP_Flag,
                            remark = obatchList.First().remark,
                            @operator = obatchList.First().@operator,
                            CreateDate = DateTime.Now,
                            gluetype = obatchList.First().gluetype,
                        };
                        newWorkbatches.Add(newWorkbatch);
                    }
                }
            }

            /************ 子批 *************/
            List<ZPMaterialBack> zlist = new List<ZPMaterialBack>();
            // Child lots are processed on their own, whether or not a parent in this request
            // matched them.
            foreach (var bom in zpBackList)
            {
                double SurplusQty = 0;
                // GetBackLotQty looks the lot up by lot number and old work order. Only the first
                // row is used.
                List<pack_material_lot> zlotList = _cfgBomMfgRepository.GetBackLotQty(bom.LotNbr, model.WorkOrder);
                if (zlotList.Count == 0)
                {
                    throw new Exception(Lang.KH2(132636, "无法找到子批:【{0}】") + bom.LotNbr);
                }
                // The same rule as for parents, checked against lot_qty_remaining. With 8
                // remaining, a return of 3 leaves remainQty 5.
                if (Convert.ToDouble(zlotList[0].lot_qty_remaining) < Convert.ToDouble(bom.BackQty))
                {
                    throw new Exception(Lang.KH2(132637, "子批:【{0}】退料数量小于剩余数量，请重新输入！") + bom.LotNbr);
                }
                SurplusQty = Convert.ToDouble(zlotList[0].lot_qty_remaining) - Convert.ToDouble(bom.BackQty);


                double qty = Convert.ToDouble(bom.BackQty);
                // Adds to back_qty and lowers lot_qty_remaining. Child lots carry no used
                // quantity, so none is changed.
                string zstr = string.Format("  UPDATE [mes_main].[dbo].[pack_material_lot] SET back_qty = ISNULL(back_qty, 0) + {0},lot_qty_remaining = ISNULL(lot_qty_remaining, 0) - {1} " +
                    "where lot_nbr = '{2}' and workorder = '{3}' ;"
                    , qty,//back_qty
                      qty,//lot_qty_remaining
                      EscapeSql(bom.LotNbr), //lot_nbr
                      EscapeSql(model.WorkOrder) //workorder
                     );
                zstring.Append(zstr);


                ZPMaterialBack backLot = new ZPMaterialBack
                {
                    backNum = model.backNum,
                    materialLot = bom.MaterialLot,
                    lotNbr = bom.LotNbr,
                    origId = bom.OrigId,
                    backQty = Convert.ToDouble(bom.BackQty),
                    userName = userName,
                    createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    remainQty = SurplusQty//退料后剩余量
                };
                zlist.Add(backLot);

                if (!string.IsNullOrEmpty(model.newWorkorder) && profile.Contains("seg"))
                {
                    // The existence test on the new work order also requires part_nbr to equal
                    // MaterialLot.
                    if (_packMaterialLotRepository.QueryList(it => it.lot_nbr == bom.LotNbr && it.workorder == model.newWorkorder && it.part_nbr == bom.MaterialLot).Any())
                    {
                        updateLotNbr++;
                        // Both lot_qty and lot_qty_remaining of the existing lot grow by the
                        // returned quantity.
                        string sql = $@"
                        UPDATE [mes_main].[dbo].[pack_material_lot]
                        SET lot_qty = lot_qty + {Convert.ToDouble(bom.BackQty)}, lot_qty_remaining = lot_qty_remaining + {Convert.ToDouble(bom.BackQty)}
                        WHERE lot_nbr = '{EscapeSql(bom.LotNbr)}' AND workorder = '{EscapeSql(model.newWorkorder)}';";
                        newLotstring.Append(sql);
                    }
                    else
                    {
                        // The new lot copies most fields from the first old lot, but takes the new
                        // work order and a fixed schedule_nbr of "N/A". Its total and remaining
                        // quantities both equal the returned quantity.
                        var newWorklot = new pack_material_lot
                        {
                            lot_nbr = zlotList.First().lot_nbr,
                            lot_qty = (decimal)Convert.ToDouble(bom.BackQty),
                            create_date = DateTime.Now,
                            part_nbr = zlotList.First().part_nbr,
                            supplier_code = zlotList.First().supplier_code,
                            supplier_lot = zlotList.First().supplier_lot,
                            orig_batch_nbr = zlotList.First().orig_batch_nbr,
                            workorder = model.newWorkorder,
                            schedule_nbr = "N/A",
                            wks_id = zlotList.First().wks_id,
                            uom = zlotList.First().uom,
                            lot_qty_remaining = (decimal)Convert.ToDouble(bom.BackQty),
                            serial_requirement = zlotList.First().serial_requirement,
                            @operator = zlotList.First().@operator,
                            mark = zlotList.First().mark,
                            gluetype = zlotList.First().gluetype,
                        };
                        newWorklots.Add(newWorklot);
                    }
                }
            }

            /************ WMS退料 *************/
            var wms_url = Config.WmsApiUrl;
            // Both objects stay null unless WmsApiUrl and profile are both non-empty. The request
            // is only prepared here; whether it is sent depends on the profile switch inside the
            // transaction.
            RestClient wmsClient = null;
            RestRequest wmsRequest = null;
            if (wms_url.NotEmpty() && profile.NotEmpty())
            {
                // The payload carries parentBatches, with child lots nested under their parents.
                // Its status is fixed at "1".
                var wmsdata = new StockBack
                {
                    profile = profile,
                    StockReturnNo = model.backNum,
                    Workshop = model.areaCode,
                    WorkshopName = model.areaDesc,
                    workOrder = model.WorkOrder,
                    NworkOrder = model.newWorkorder,
                    type = model.type.ToString(),
                    status = "1",
                    applicant = userName,
                    Plist = parentBatches,
                    productCode = model.newProductCode,
                    StockReturnDepartment = model.stockReturnDepartment,
                    OutReturnDepartment = model.outReturnDepartment
                };
                string url = Config.WmsApiUrl + "/WhMaterialBack/ApplyForWarehousing?profile=" + profile;
                wmsClient = new RestClient(url);
                wmsRequest = new RestRequest(Method.POST);
                wmsRequest.AddHeader("Content-Type", "application/json");
                wmsRequest.AddParameter("data", JsonConvert.SerializeObject(wmsdata), ParameterType.RequestBody);
            }

            // Every database write runs inside this delegate. Each check throws on a mismatch,
            // which stops the remaining steps.
            _unitOfWork.InTran(() =>
            {
                // AddBackApplication signals failure with a negative result.
                if (_cfgBomMfgRepository.AddBackApplication(insertApplyModel) < 0)
                {
                    throw new Exception(Lang.KH2(20695, "申请单号提交失败"));
                }
               
                // Each UPDATE should touch exactly one row. Three parent batches must therefore
                // report 3 affected rows; a WHERE that matches no row or several rows changes the
                // total and throws.
                if (!string.IsNullOrEmpty(ostring.ToString()) && _cfgBomMfgRepository.ExecuteSql(ostring.ToString()) != batchBackList.Count)
                {
                    throw new Exception(Lang.KH2(20696, "母批次数据保存错误"));
                }
                // The insert must report one row per detail record.
                if (olist.Count > 0 && _cfgBomMfgRepository.AddBackMfg(olist) != olist.Count)
                {
                    throw new Exception(Lang.KH2(20697, "母批次新增失败"));
                }
                if (!string.IsNullOrEmpty(zstring.ToString()) && _cfgBomMfgRepository.ExecuteSql(zstring.ToString()) != zpBackList.Count)
                {
                    throw new Exception(Lang.KH2(20698, "子批次数据保存错误"));
                }
                if (zlist.Count > 0 && _cfgBomMfgRepository.AddBackLotMfg(zlist) != zlist.Count)
                {
                    throw new Exception(Lang.KH2(20699, "子批数据保存失败"));
                }
                // AddList reports success as a bool. It runs only when there are new rows to
                // insert.
                if (newWorkbatches.Count() > 0 && !_originBatchesRepository.AddList(newWorkbatches))
                {
                    throw new Exception(Lang.KH2(132507, "数据插入失败"));
                }
                if (newWorklots.Count() > 0 && !_packMaterialLotRepository.AddList(newWorklots))
                {
                    throw new Exception(Lang.KH2(132519, "批号插入失败"));
                }
                // The expected total is the number of UPDATEs built for existing rows in the new
                // work order.
                if (!string.IsNullOrEmpty (newBatchestring.ToString()) && _cfgBomMfgRepository.ExecuteSql(newBatchestring.ToString()) != updateBatchNbr)
                {
                    throw new Exception(Lang.KH2(20696, "母批次数据保存错误"));
                }
                if (!string.IsNullOrEmpty(newLotstring.ToString()) && _cfgBomMfgRepository.ExecuteSql(newLotstring.ToString()) != updateLotNbr)
                {
                    throw new Exception(Lang.KH2(20698, "子批次数据保存错误"));
                }
                // The listed profiles skip the WMS call here. Any other profile for which a
                // request was built sends it after all the writes above, so a WMS failure throws
                // inside the delegate.
                switch (profile)
                {
                    case "telvofen": break;
                    case "taltevel": break;
                    case "obnonor": break;
                    case "alralor": break;
                    case "丽瀑测试": break;
                    case "龙嘉测试": break;
                    case "宇辉测试": break;
                    case "晶旭测试": break;
                    case "segtest": break;
                    case "seg": break;
                    default:
                        if (wmsClient != null && wmsRequest != null)
                        {
                            IRestResponse response = wmsClient.Execute(wmsRequest);
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                // Any status other than 200 is raised as an error carrying the
                                // status name.
                                throw new Exception("HTTP " + response.StatusCode.ToString());
                            }
                            var wmsResult = Apewer.Json.From(response.Content).Object<WMSResponse>();
                            // Any non-empty message in the WMS reply counts as a failure. A
                            // successful reply is expected to carry no message.
                            if (!string.IsNullOrEmpty(wmsResult?.message))
                            {
                                throw new Exception(wmsResult.message);
                            }
                        }
                        break;
                }
                ;
                return true;
            });

            // The ERP call runs only after the delegate has completed. "talbenix" is not among the
            // profiles that skip WMS above, so it gets both the WMS call and this ERP call.
            switch (profile)
            {
                case "talbenix":
                case "taltevel":
                case "obnonor":
                case "龙嘉测试":
                case "宇辉测试":
                    Apewer.Logger.Write("CallReturnMaterial", "Begin", insertApplyModel.backNum);
                    try
                    {
                        // The profile travels URL-encoded in a header. The body carries only the
                        // request number, under the key "return".
                        var httpClient = new One.ApiClient(Config.GroupApiUrl) { Headers = new Apewer.StringPairs() };
                        httpClient.Headers.Add("profile", profile.EncodeUrl());
                        var httpResponse = httpClient.Post("MES", "CallErpReturnMaterial", new { @return = insertApplyModel.backNum }, null, 30000);
                        // On a status other than "ok", an empty message is replaced with a
                        // default. The failure is logged, the quantities are undone through
                        // MaterialBackRollBack, and the message is returned to the caller instead
                        // of being thrown.
                        if (httpResponse.Status != "ok")
                        {
                            var message = httpResponse.Message;
                            if (message.IsEmpty()) message = "调用 ERP 退料失败。";
                            Apewer.Logger.Write("CallReturnMaterial", "Error", insertApplyModel.backNum, message);
                            // The rollback applies the exact opposite of each delta written above,
                            // using the same back quantities, so balances return to their earlier
                            // values.
                            // The header and both detail tables are cleared for this request
                            // number, which lets the same number be submitted again.
                            MaterialBackRollBack(batchBackList, zpBackList, model.backNum, model.WorkOrder);
                            return message;
                        }
                        // A successful ERP call sets the header status to 2. This branch does not
                        // check the affected-row count.
                        _cfgBomMfgRepository.ExecuteSql("update MaterialBack set status = 2 where backNum = '" + EscapeSql(insertApplyModel.backNum) + "'");
                        Apewer.Logger.Write("CallReturnMaterial", "Done", insertApplyModel.backNum);
                    }
                    catch (Exception ex)
                    {
                        // Errors, including any raised by MaterialBackRollBack, are logged with
                        // their type name and rethrown.
                        Apewer.Logger.Write("CallReturnMaterial", "Error", insertApplyModel.backNum, ex.GetType().Name, ex.Message);
                        throw ex;
                    }
                    break;
                case "telvofen":
                case "丽瀑测试":
                    Apewer.Logger.Write("CallReturnMaterial", "Begin", insertApplyModel.backNum);
                    try
                    {
                        var httpClient = new One.ApiClient(Config.GroupApiUrl) { Headers = new Apewer.StringPairs() };
                        httpClient.Headers.Add("profile", profile.EncodeUrl());
                        // This variant also sends the user name and a back type. The back type
                        // falls back to "17" when model.backType is null.
                        var httpResponse = httpClient.Post("MES", "CallErpReturnMaterial", new { @return = insertApplyModel.backNum, backtype = model.backType ?? "17", username = userName }, null, 30000);
                        if (httpResponse.Status != "ok")
                        {
                            string message = httpResponse.Message;
                            // A reply containing this fixed phrase returns null without logging or
                            // rollback. The saved data stays in place, and the header status is
                            // not set to 2.
                            if (message.IndexOf("生产环境的配置暂未实现") > -1)
                            {
                                return null;
                            }
                            else
                            {
                                if (message.IsEmpty()) message = "调用 ERP 退料失败。";
                                Apewer.Logger.Write("CallReturnMaterial", "Error", insertApplyModel.backNum, message);
                                MaterialBackRollBack(batchBackList, zpBackList, model.backNum, model.WorkOrder);
                                return message;
                            }
                        }
                        // This branch never moves the header status to 2.
                        Apewer.Logger.Write("CallReturnMaterial", "Done", insertApplyModel.backNum);
                    }
                    catch (Exception ex)
                    {
                        Apewer.Logger.Write("CallReturnMaterial", "Error", insertApplyModel.backNum, ex.GetType().Name, ex.Message);
                        throw ex;
                    }
                    break;
                case "alralor":
                case "晶旭测试":
                    Apewer.Logger.Write("CallReturnMaterial", "Begin", insertApplyModel.backNum);
                    try
                    {
                        var httpClient = new One.ApiClient(Config.GroupApiUrl) { Headers = new Apewer.StringPairs() };
                        httpClient.Headers.Add("profile", profile.EncodeUrl());
                        // The body carries the request number and the old work order.
                        var httpResponse = httpClient.Post("MES", "CallErpReturnMaterial", new { backNum = insertApplyModel.backNum, workOrder = insertApplyModel.workOrder }, null, 30000);
                        if (httpResponse.Status != "ok")
                        {
                            var message = httpResponse.Message;
                            if (message.IndexOf("生产环境的配置暂未实现") > -1)
                            {
                                return null;
                            }
                            else
                            {
                                if (message.IsEmpty()) message = "调用 ERP 退料失败。";
                                Apewer.Logger.Write("CallReturnMaterial", "Error", insertApplyModel.backNum, message);
                                MaterialBackRollBack(batchBackList, zpBackList, model.backNum, model.WorkOrder);
                                return message;
                            }
                        }
                        Apewer.Logger.Write("CallReturnMaterial", "Done", insertApplyModel.backNum);
                    }
                    catch (Exception ex)
                    {
                        Apewer.Logger.Write("CallReturnMaterial", "Error", insertApplyModel.backNum, ex.GetType().Name, ex.Message);
                        throw ex;
                    }
                    break;
                case "segtest":
                case "seg":
                    Apewer.Logger.Write("CallReturnMaterial", "Begin", insertApplyModel.backNum);
                    try
                    {
                        var httpClient = new One.ApiClient(Config.GroupApiUrl) { Headers = new Apewer.StringPairs() };
                        httpClient.Headers.Add("profile", profile.EncodeUrl());
                        // The body adds the new work order to the request number and old work
                        // order.
                        var httpResponse = httpClient.Post("MES", "CallErpReturnMaterial", new { backNum = insertApplyModel.backNum, workOrder = insertApplyModel.workOrder, nworkOrder = insertApplyModel.nworkOrder }, null, 30000);
                        if (httpResponse.Status != "ok")
                        {
                            var message = httpResponse.Message;
                            if (message.IndexOf("生产环境的配置暂未实现") > -1)
                            {
                                return null;
                            }
                            else
                            {
                                if (message.IsEmpty()) message = "调用 ERP 退料失败。";
                                Apewer.Logger.Write("CallReturnMaterial", "Error", insertApplyModel.backNum, message);
                                MaterialBackRollBack(batchBackList, zpBackList, model.backNum, model.WorkOrder);
                                return message;
                            }
                        }
                        // The status update must change exactly one row. Otherwise the exception
                        // raised here is caught below, logged and rethrown, with no rollback.
                        if (_cfgBomMfgRepository.ExecuteSql("update MaterialBack set status = 2 where backNum = '" + EscapeSql(insertApplyModel.backNum) + "'") != 1)
                        {
                            throw new Exception(Lang.KH2(20698, "退料单状态更新失败"));
                        }
                        Apewer.Logger.Write("CallReturnMaterial", "Done", insertApplyModel.backNum);
                    }
                    catch (Exception ex)
                    {
                        Apewer.Logger.Write("CallReturnMaterial", "Error", insertApplyModel.backNum, ex.GetType().Name, ex.Message);
                        throw ex;
                    }
                    break;
                // Other profiles make no ERP call.
                default:
                    break;
            }
            // Null tells the caller the request went through.
            return null;

            // Doubles single quotes so values can sit inside quoted SQL literals. A null input
            // returns null, which the string formatting above writes as empty text.
            static string EscapeSql(string value) => value?.Replace("'", "''");
        }
    }
}
