/*
 * Checks, numbers, submits and reverses storage-in applications for sealed pallets, using the
 * pallet-info, application and assembly-status repositories together. SearchApplyStorageIn expands
 * the scanned values into pallet numbers and checks each pallet for seal, detention, inspection,
 * open application and mixed grades. On the first pallet (Type 1) it records that pallet's values
 * as the batch condition and draws a new application number from the per-prefix counter in
 * rule_ApplyId. ExecuteApplyStorageIn checks the chosen pallets again, writes one tapplystoragein
 * row per pallet and posts the application to the WMS inside one transaction. Bringout asks the
 * WMS to move a pallet out and then marks its open application row as returned.
 */
using System;
using Apewer;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using Newtonsoft.Json.Linq;
using AutoMapper;
using NPOI.SS.Formula.Functions;
using Microsoft.Extensions.Logging;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ApplyStoreService : IApplyStoreService
    {

        /// <summary>
        /// 申请入库查询
        /// </summary>
        public ResultModel SearchApplyStorageIn(int workshopId, string workstation, int shift, string inputData,ReturnApplyStorageModel ConditionInfo, int Type, string txtArea)
        {
            ResultModel Result = new ResultModel();
            // The scan can come in either inputData or txtArea, so the call is refused only when
            // both are empty; a missing workstation also fails here.
            if ((string.IsNullOrEmpty(inputData) && string.IsNullOrEmpty(txtArea)) ||
                string.IsNullOrEmpty(workshopId.ToString()) ||
                string.IsNullOrEmpty(workstation) ||
                string.IsNullOrEmpty(shift.ToString()))
            {
                Result.Message = Lang.KH2(131037, "参数异常");
                return Result;
            }

            string str = string.Empty;
            // When both are given, txtArea is used; otherwise the single value in inputData
            // becomes the whole scan list.
            if (string.IsNullOrEmpty(txtArea))
            {
                txtArea = inputData;
            }
            //扫描多托旧托判断
            string[] strArray = txtArea.Replace(",", "\n").Split("\n");
            // Each scanned entry is kept as a pallet number and is also looked up as a stack
            // pallet number, with single quotes doubled inside the IN list. For example, scanning
            // S1, whose stack holds pallets P1 and P2, gives the list S1, P1, P2.
            string sqlInfo = "select pallet_nbr from pack_pallets where stack_pallet_no in('" + string.Join("','", strArray.Select(s => s.Replace("'", "''"))) + "')";
            PackPalletData[] packPalletData = _packPalletsRepository.Query<PackPalletData>(sqlInfo, false);
            List<string> palletNbrs = strArray.ToList();
            // A pallet found through its stack is added only if it is not already in the list, so
            // scanning a stack together with one of its pallets checks that pallet once. Repeats
            // in the scan itself are kept.
            foreach (var d in packPalletData)
            {
                if (palletNbrs.Find(s => s == d.pallet_nbr) == null)
                {
                    palletNbrs.Add(d.pallet_nbr);
                }
            }
            // The pallets run through the checks in list order, and the first failure returns at
            // once. Pallets that passed before that point stay in Result.Data, so the caller gets
            // the message together with those rows.
            foreach (var palletNbr in palletNbrs)
            {
                // inputData is reused as the current pallet number, so it is what every message
                // and output row shows.
                inputData = palletNbr;
                // Empty entries, such as those from a trailing comma or a blank line, are skipped
                // without a message.
                if (!string.IsNullOrEmpty(inputData))
                {
                    var List = _packPalletsRepository.GetPalletInfoList(inputData);
                    if (List.Count == 0)
                    {
                        Result.Message = Lang.KH2(130374, "托盘号【{0}】不存在或者不是封箱状态", new string[] { inputData });
                        return Result;
                    }
                    else
                    {
                        // Only the first info row of the pallet is used for the checks below and
                        // for the output row.
                        var Data = List.FirstOrDefault();
                        //禁用托盘不能申请入库
                        if (Data.detention_status == 1)
                        {
                            Result.Message = Lang.KH2(131413, "托盘号【{0}】已被扣留，请在【托盘扣留/释放】中释放后再申请入库", new string[] { inputData });
                            return Result;
                        }

                        // With checkRule set, only an inspection status of exactly "G" passes. A
                        // missing status and any other status are refused with separate messages.
                        if (ConditionInfo.checkRule)
                        {
                            //报检
                            if (string.IsNullOrEmpty(Data.check_status))
                            {
                                Result.Message = Lang.KH2(130377,"托盘号【{0}】未报检，请进行质量报检！", new string[] { inputData });
                                return Result;
                            }
                            else
                            {
                                if (Data.check_status != "G")
                                {
                                    Result.Message = Lang.KH2(130376, "托盘号【{0}】报检状态【{1}】，无法申请入库", new string[] { inputData, Data.check_status_desc });
                                    return Result;
                                }
                            }
                        }
                        //判断是否重复申请
                        if (_tapplyStorageinRepository.QueryList(s => s.pallet == inputData && s.status == 1).Count > 0)
                        {
                            // An application row still in status 1 blocks the pallet. Bringout
                            // moves that row to status 2, after which the pallet can be applied
                            // for again.
                            Result.Message = Lang.KH2(130375, "托盘号【{0}】已经执行申请入库", new string[] { inputData });
                            return Result;
                        }
                        //获取混等级信息

                        var gradeData = _assemblyStatusRepository.QueryList(s => s.pallet_nbr == inputData);
                        // The mixed-grade checks run only when the assembly-status table has rows
                        // for the pallet, and each check runs only if its condition field is set.
                        // A pallet with no assembly rows skips all three.
                        if (gradeData.Count > 0)
                        {
                            // Example: assembly rows with final grades A, A and B give two
                            // distinct values, so the pallet is refused even if A matches the
                            // batch grade.
                            if (!string.IsNullOrEmpty(ConditionInfo.FinalGrade.ToString()))
                            {
                                //是否混等级
                                if (gradeData.Select(x => x.final_grade).Distinct().Count() > 1)
                                {
                                    Result.Message = Lang.KH2(1, "托盘号【{0}】存在混等级情况", new string[] { inputData });
                                }
                            }
                            // Result.Message is tested after each check, so only the first mixed
                            // attribute found is reported.
                            if (!string.IsNullOrEmpty(Result.Message))
                            {
                                return Result;
                            }
                            if (!string.IsNullOrEmpty(ConditionInfo.PowerGrade.ToString()))
                            {
                                //是否混功率档位
                                if (gradeData.Select(x => x.power_grade).Distinct().Count() > 1)
                                {
                                    Result.Message = Lang.KH2(1, "托盘号【{0}】存在混功率档情况", new string[] { inputData });
                                }
                            }
                            if (!string.IsNullOrEmpty(Result.Message))
                            {
                                return Result;
                            }
                            if (!string.IsNullOrEmpty(ConditionInfo.IGrade.ToString()))
                            {
                                //是否混电流档位
                                if (gradeData.Select(x => x.current_grade).Distinct().Count() > 1)
                                {
                                    Result.Message = Lang.KH2(1, "托盘号【{0}】存在混电流档情况", new string[] { inputData });
                                }
                            }
                            if (!string.IsNullOrEmpty(Result.Message))
                            {
                                return Result;
                            }
                        }


                        //判断条件是否一致
                        if (Type == 1)
                        {

                            //首托信息
                            Result.Condition = new ReturnApplyStorageModel
                            {
                                PowerGrade = string.IsNullOrEmpty(ConditionInfo.PowerGrade.ToString()) ? "" : Data.power_grade.ToString(),
                                Color = string.IsNullOrEmpty(ConditionInfo.Color.ToString()) ? "" : Data.cell_color.ToString(),
                                IGrade = string.IsNullOrEmpty(ConditionInfo.IGrade.ToString()) ? "" : Data.current_grade.ToString(),
                                CellQty = string.IsNullOrEmpty(ConditionInfo.CellQty.ToString()) ? "" : Data.cell_qty.ToString(),
                                FinalGrade = string.IsNullOrEmpty(ConditionInfo.FinalGrade.ToString()) ? "" : Data.final_grade.ToString(),
                                BarType = string.IsNullOrEmpty(ConditionInfo.BarType.ToString()) ? "" : Data.crys_type_id.ToString(),
                                ModuleSpec = string.IsNullOrEmpty(ConditionInfo.ModuleSpec.ToString()) ? "" : Data.mod_spec_id.ToString(),//组件规格
                            };
                            /*****申请入库编号*****/
                            string prefix = Config.FactoryCode + DateTime.Now.ToString("yyMMdd");
                            // The application number is the prefix plus a sequence part. The
                            // prefix is the factory code plus the date as yyMMdd, and rule_ApplyId
                            // holds the next sequence value to hand out for each prefix.
                            var rule_ApplyIds = _itrawruleapplyidRepository.QueryList(s => s.prefix == prefix);
                            if (rule_ApplyIds.Count > 0)
                            {
                                string NowWaterCode = "0";
                                // Example: a stored value of 7 becomes "07", giving prefix-07. A
                                // value of 12 stays "12", and values with three or more digits are
                                // used as they are.
                                if (rule_ApplyIds.FirstOrDefault().NowWaterCode.ToString().Length == 1)
                                {
                                    NowWaterCode += rule_ApplyIds.FirstOrDefault().NowWaterCode.ToString();
                                }
                                else
                                {
                                    NowWaterCode = rule_ApplyIds.FirstOrDefault().NowWaterCode.ToString();
                                }

                                str = prefix + "-" + NowWaterCode;
                                Logger.Write("SearchApplyStorageIn", "生成申请单号【" + str + "】", "托盘号【" + inputData + "】", "NowWaterCode【" + NowWaterCode + "】");
                                //更新单号
                                string sqlnow = string.Format("UPDATE mes_main.dbo.rule_ApplyId SET NowWaterCode = {0}  WHERE prefix = '{1}' AND NowWaterCode = @now", (Convert.ToInt32(NowWaterCode) + 1), prefix);
                                if (_itrawruleapplyidRepository.Execute(sqlnow, new[] { _itrawruleapplyidRepository.Parameter("@now", Convert.ToInt32(NowWaterCode)) }).Rows < 1)
                                {
                                    Result.Message = Lang.KH2(130378, "更新申请入库编号规则数据失败。【{0}】", new string[] { JsonConvert.SerializeObject(prefix) });
                                    _unitOfWork.RollBackTran();
                                    return Result;
                                }
                            }
                            else
                            {
                                // With no row for the prefix yet, the number is always 01, and the
                                // new row stores 2 as the next value.
                                str = prefix + "-01";
                                Logger.Write("SearchApplyStorageIn", "生成申请单号【" + str + "】", "托盘号【" + inputData + "】", "无前缀");
                                //增加单号
                                string insertRuleSql = "INSERT mes_main.dbo.rule_ApplyId (id,[prefix], [NowWaterCode]) SELECT '" + TextUtility.Key() + "', N'" + prefix + "',2 WHERE NOT EXISTS (SELECT 1 FROM mes_main.dbo.rule_ApplyId WITH (UPDLOCK, HOLDLOCK) WHERE prefix = @prefix)";
                                if (_itrawruleapplyidRepository.Execute(insertRuleSql, new[] { _itrawruleapplyidRepository.Parameter("@prefix", prefix) }).Rows < 1)
                                {
                                    Result.Message = Lang.KH2(130524, "inLog插入申请入库编号规则数据失败。【{0}】", new string[] { JsonConvert.SerializeObject(prefix) });
                                    _unitOfWork.RollBackTran();
                                    return Result;
                                }
                            }
                            // Setting Type to 2 and copying the first pallet's values into
                            // ConditionInfo sends every later pallet of this call through the
                            // comparison branch. The number in str is then reused for all of them.
                            // Fields whose condition was empty stay empty and are never compared.
                            Type = 2;
                            ConditionInfo.PowerGrade = ((ReturnApplyStorageModel)Result.Condition).PowerGrade;
                            ConditionInfo.IGrade = ((ReturnApplyStorageModel)Result.Condition).IGrade;
                            ConditionInfo.Color = ((ReturnApplyStorageModel)Result.Condition).Color;
                            ConditionInfo.FinalGrade = ((ReturnApplyStorageModel)Result.Condition).FinalGrade;
                            ConditionInfo.CellQty = ((ReturnApplyStorageModel)Result.Condition).CellQty;
                            ConditionInfo.BarType = ((ReturnApplyStorageModel)Result.Condition).BarType;
                            ConditionInfo.ModuleSpec = ((ReturnApplyStorageModel)Result.Condition).ModuleSpec;

                        }
                        else
                        {

                            //判条件对比
                            if (!string.IsNullOrEmpty(ConditionInfo.PowerGrade.ToString()) && ConditionInfo.PowerGrade != Data.power_grade.ToString())
                            {
                                // Each comparison runs only for a condition field that is set, and
                                // matches the text against the pallet value's string form. The
                                // first mismatch ends the search with ErrCode 0.
                                Result.ErrCode = 0;
                                Result.Message = Lang.KH2(130198, "托盘【{0}】功率等级【{1}】与当前第一托申请入库功率等级【{2}】不符", new string[] { inputData, Data.power_grade.ToString(), ConditionInfo.PowerGrade.ToString() });
                                return Result;
                            }

                            if (!string.IsNullOrEmpty(ConditionInfo.IGrade.ToString()) && ConditionInfo.IGrade != Data.current_grade.ToString())
                            {
                                Result.ErrCode = 0;
                                Result.Message = Lang.KH2(130203, "托盘【{0}】电流等级【{1}】与当前第一托申请入库电流等级【{2}】不符", new string[] { inputData, Data.current_grade.ToString(), ConditionInfo.IGrade.ToString() });
                                return Result;
                            }

                            if (!string.IsNullOrEmpty(ConditionInfo.Color.ToString()) && ConditionInfo.Color != Data.cell_color.ToString())
                            {
                                Result.ErrCode = 0;
                                Result.Message = Lang.KH2(130202, "托盘【{0}】电池颜色【{1}】与当前第一托申请入库电池颜色【{2}】不符", new string[] { inputData, Data.cell_color.ToString(), ConditionInfo.Color.ToString() });
                                return Result;
                            }

                            if (!string.IsNullOrEmpty(ConditionInfo.FinalGrade.ToString()) && ConditionInfo.FinalGrade != Data.final_grade.ToString())
                            {
                                Result.ErrCode = 0;
                                Result.Message = Lang.KH2(130200, "托盘【{0}】最终功率【{1}】与当前第一托申请入库最终功率【{2}】不符", new string[] { inputData, Data.final_grade.ToString(), ConditionInfo.FinalGrade.ToString() });
                                return Result;
                            }

                            if (!string.IsNullOrEmpty(ConditionInfo.CellQty.ToString()) && ConditionInfo.CellQty != Data.cell_qty.ToString())
                            {
                                Result.ErrCode = 0;
                                Result.Message = Lang.KH2(130201, "托盘【{0}】电池数量【{1}】与当前第一托申请入库电池数量【{2}】不符", new string[] { inputData, Data.cell_qty.ToString(), ConditionInfo.CellQty.ToString() });
                                return Result;
                            }

                            if (!string.IsNullOrEmpty(ConditionInfo.BarType.ToString()) && ConditionInfo.BarType != Data.crys_type_id.ToString())
                            {
                                Result.ErrCode = 0;
                                Result.Message = Lang.KH2(130199, "托盘【{0}】晶体类型【{1}】与当前第一托申请入库晶体类型【{2}】不符", new string[] { inputData, Data.crys_type_id.ToString(), ConditionInfo.BarType.ToString() });
                                return Result;
                            }

                            if (!string.IsNullOrEmpty(ConditionInfo.ModuleSpec.ToString()) && ConditionInfo.ModuleSpec != Data.mod_spec_id.ToString())
                            {
                                Result.ErrCode = 0;
                                Result.Message = Lang.KH2(130204, "托盘【{0}】组件规格【{1}】与当前第一托申请入库组件规格【{2}】不符", new string[] { inputData, Data.mod_spec_id.ToString(), ConditionInfo.ModuleSpec.ToString() });
                                return Result;
                            }
                        }


                    }

                    // The output row carries the pallet's own values. applyId is the number drawn
                    // in this call, or empty when the call started with Type 2 and no number was
                    // drawn.
                    Result.Data.Add(new
                    {
                        applyId = str,
                        pallet = inputData,
                        powerGrade = List.FirstOrDefault().power_grade.ToString(),
                        currentGrade = List.FirstOrDefault().current_grade.ToString(),
                        color = List.FirstOrDefault().mod_color.ToString(),
                        finalGrade = List.FirstOrDefault().final_grade.ToString(),
                        cellQty = List.FirstOrDefault().cell_qty.ToString(),
                        barType = List.FirstOrDefault().crys_type_id.ToString(),
                        moduleSpec = List.FirstOrDefault().mod_spec_id.ToString(),
                        workorder = List.FirstOrDefault().workorder.ToString(),
                        producecode = List.FirstOrDefault().product_code.ToString(),
                        palletQty = List.FirstOrDefault().pallet_qty.ToString(),
                        stackPalletNo = List.FirstOrDefault().stack_pallet_no?.ToString(),
                        chackStatus = List.FirstOrDefault().check_status_desc == null ? "未检验" : List.FirstOrDefault().check_status_desc//报检
                    });
                }

            }

            // Reaching this point means every pallet passed. A scan list that held only empty
            // entries returns no rows and no message.
            return Result;
        }

        /// <summary>
        /// 执行入库申请: the pallets of the list are applied for storage-in under model.ApplyId. Each pallet must be
        /// sealed, not yet applied for, and match the first pallet's values that ConditionInfo names. The application
        /// (header and one row per pallet, MESApplyRequest) goes to the WMS, and the rows are stored in
        /// tapplystoragein in the same transaction, so a refusal of the WMS stores nothing. Returns an empty string on
        /// success, else the message.
        /// </summary>
        public string ExecuteApplyStorageIn(string userName, ReturnApplyStorageModel ConditionInfo, ExecuteApplyStorageIn model)
        {
            // A null model or list becomes an empty list, blank entries are dropped and duplicates
            // removed, so each pallet gets one row. The count check runs before model.ApplyId is
            // read, so a null model returns the parameter message.
            var pallets = (model?.PalletsList ?? new string[0]).Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList();
            if (pallets.Count == 0 || string.IsNullOrEmpty(model.ApplyId))
            {
                return Lang.KH2(131037, "参数异常");
            }
            var rows = new List<InsertApplyStorageModel>();
            // Only existence, open application, power grade and final grade are checked again
            // here. The other condition fields are copied into the row without comparison, and the
            // first failure returns before anything is written.
            foreach (var pallet in pallets)
            {
                var data = _packPalletsRepository.GetPalletInfoList(pallet).FirstOrDefault();
                if (data == null)
                {
                    return Lang.KH2(130374, "托盘号【{0}】不存在或者不是封箱状态", new string[] { pallet });
                }
                if (_tapplyStorageinRepository.QueryList(s => s.pallet == pallet && s.status == 1).Count > 0)
                {
                    return Lang.KH2(130375, "托盘号【{0}】已经执行申请入库", new string[] { pallet });
                }
                if (!string.IsNullOrEmpty(ConditionInfo.PowerGrade) && ConditionInfo.PowerGrade != data.power_grade.ToString())
                {
                    return Lang.KH2(130198, "托盘【{0}】功率等级【{1}】与当前第一托申请入库功率等级【{2}】不符", new string[] { pallet, data.power_grade.ToString(), ConditionInfo.PowerGrade });
                }
                if (!string.IsNullOrEmpty(ConditionInfo.FinalGrade) && ConditionInfo.FinalGrade != data.final_grade.ToString())
                {
                    return Lang.KH2(130200, "托盘【{0}】最终功率【{1}】与当前第一托申请入库最终功率【{2}】不符", new string[] { pallet, data.final_grade.ToString(), ConditionInfo.FinalGrade });
                }
                // Status 1 is the open state that the duplicate checks look for. Areacode parses
                // workshopId as an integer and uses 0 when it is empty, and a null cell quantity
                // is sent as 0.
                rows.Add(new InsertApplyStorageModel
                {
                    DbName = "mes_main",
                    ApplyId = model.ApplyId,
                    Pallet = pallet,
                    Areacode = Convert.ToInt32(model.workshopId.IsEmpty() ? "0" : model.workshopId),
                    Workstation = model.WorkStation,
                    Shift = model.Shift,
                    Status = 1,
                    PowerGrade = ConditionInfo.PowerGrade,
                    IGrade = ConditionInfo.IGrade,
                    Color = ConditionInfo.Color,
                    FinalGrade = ConditionInfo.FinalGrade,
                    CellQty = ConditionInfo.CellQty,
                    BarType = ConditionInfo.BarType,
                    ModuleSpec = ConditionInfo.ModuleSpec,
                    CreateData = DateTime.Now.Lucid(),
                    PackNumber = Convert.ToInt32(data.pallet_qty),
                    PalletPowerGrade = data.power_grade?.ToString(),
                    PalletCurrentGrade = data.current_grade?.ToString(),
                    PalletFinalGrade = data.final_grade?.ToString(),
                    PalletCellQuantity = data.cell_qty == null ? 0L : Convert.ToInt64(data.cell_qty),
                    PalletCrystalType = data.crys_type_id?.ToString(),
                    PalletSerialColor = data.cell_color?.ToString()
                });
            }
            // CreateUser falls back to the login name when no nickname is given. The header and
            // the per-pallet rows travel in one request.
            var request = new MESApplyRequest
            {
                profile = Config.Profile,
                userId = userName,
                applyMode = new InsertApplyIdModel
                {
                    DbName = "mes_main",
                    workshopId = model.workshopId,
                    ApplyId = model.ApplyId,
                    Areacode = model.Workshop,
                    Workstation = model.WorkStation,
                    Shift = model.Shift,
                    CreateUser = model.nickName.IsEmpty() ? userName : model.nickName,
                    Remark = model.Remark
                },
                palletApplyMode = rows
            };
            // Each local row is inserted before the WMS call, so the WMS is asked only after every
            // insert succeeded. Every failure is thrown as an exception carrying its message
            // instead of being returned.
            return _unitOfWork.InTran(() =>
            {
                foreach (var row in rows)
                {
                    var apply = new tapplystoragein { applyId = model.ApplyId, pallet = row.Pallet, status = 1, createUser = userName, Remark = model.Remark };
                    if (!_tapplyStorageinRepository.AddSingleBool(apply))
                    {
                        throw new Exception(Lang.KH2(132507, "数据插入失败"));
                    }
                }
                // The WMS call waits up to 30000 ms, that is 30 seconds. Any status other than
                // "ok" fails with the WMS message, or with the status text when that message is
                // empty.
                var res = new One.ApiClient(Config.WmsApiUrl).Post("WhOpen", "ApplyStorageIn", request, null, timeout: 30000);
                if (res.Status != "ok")
                {
                    throw new Exception(res.Message.IsEmpty() ? res.Status : res.Message);
                }
                // The log entry is written only once the WMS has accepted the application.
                Logger.Write("ExecuteApplyStorageIn", "申请单号【" + model.ApplyId + "】", "托盘【" + string.Join(",", pallets) + "】", userName);
                return "";
            });
        }

        /// <summary>
        /// 搬出: the WMS takes the pallet out of stock through the port of req.type (4: its own port, 5: transfer
        /// port); its storage-in application row then counts as returned (status 2) by the user. Returns an empty
        /// string on success, else the message.
        /// </summary>
        public string Bringout(PackPalletRequset req, string userId, string userName)
        {
            if (req == null || string.IsNullOrEmpty(req.pack_pallet))
            {
                return Lang.KH2(131037, "参数异常");
            }
            // The WMS is asked first, and req.type is passed through unchanged. On any status
            // other than "ok" the method returns the message, or the status when the message is
            // empty, and no local row changes.
            var res = new One.ApiClient(Config.WmsApiUrl).Post("WhOpen", "BringOut", new { profile = Config.Profile, pallet_nbr = req.pack_pallet, type = req.type, userId = userId, userName = userName }, null, timeout: 30000);
            if (res.Status != "ok")
            {
                return res.Message.IsEmpty() ? res.Status : res.Message;
            }
            // ReturnTime gets the current time as a stamp, and ReturnName gets the user name
            // rather than the user id.
            var parameters = new List<global::System.Data.IDataParameter>
            {
                _tapplyStorageinRepository.Parameter("@time", DateTime.Now.Stamp()),
                _tapplyStorageinRepository.Parameter("@name", userName),
                _tapplyStorageinRepository.Parameter("@pallet", req.pack_pallet)
            };
            // Only rows still in status 1 move to 2, so repeating the call changes nothing more.
            // The affected row count is not read, so success is returned even when the pallet had
            // no open application.
            _tapplyStorageinRepository.Execute("update mes_main.dbo.tapplystoragein set status = 2, ReturnTime = @time, ReturnName = @name where pallet = @pallet and status = 1", parameters);
            return "";
        }

    }
}
