/*
 * Work-order attribute, nameplate grade and MBOM (work-order bill of materials) maintenance for
 * the create-work-order service, plus material stock-out audit calls to the WMS web API. Database
 * writes go through the shared `_unitOfWork`: begin a transaction, call the repository, roll back
 * on a failed result, then commit. Most write methods return an empty string on success and a
 * localized message on failure. WMS calls post to the "WhOpen" controller with the configured
 * profile and turn a status other than "ok" into either an exception or a message. The MBOM
 * methods throw exceptions instead of returning messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Apewer;
using One;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {

        /// <summary>
        /// 获取工单属性数据
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> GetWoAttributeData(string workOrder)
        {
            List<object> list = new List<object>();
            // The empty list made above is replaced outright by the repository result, so the
            // caller gets whatever list object the repository returns.
            list = _woAttributeDataRepository.GetAttributeDataListByWo(workOrder);
            return list;
        }

        /// <summary>
        /// 获取工单铭牌等级数据
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> getWoNamplateGradeData(string workOrder)
        {
            List<object> list = new List<object>();
            try
            {
                // Any exception from the repository is logged and swallowed. The caller then
                // receives the empty list from above and cannot tell a failure from a work order
                // with no grade data.
                list = _woAttributeDataRepository.GetNPGradeData(workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

        /// <summary>
        /// 获取物料单
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public List<RStockOutLogMain> getMaterialAuditList(ref string msg)
        {
            var returnList = new List<RStockOutLogMain>();

            // One client serves both profile queries. Rows for the primary profile come first,
            // followed by rows for the second profile when one is configured.
            var client = new ApiClient(Config.WmsApiUrl);

            var en_response1 = client.Post("WhOpen", "GetStockOutLogMain", new { Profile = Config.Profile });

            if (en_response1.Status == "ok")
            {
                // `Json.From` turns the untyped response `Data` back into JSON text so that
                // Newtonsoft can deserialize it into the typed `RStockOutLogMain` list.
                var data = JsonConvert.DeserializeObject<List<RStockOutLogMain>>((Json.From(en_response1.Data)));
                returnList.AddRange(data);
            }
            else
                throw new Exception(en_response1.Message);

            // The second query runs only when `SecondProfile` is not empty. Its failure also
            // throws, which discards the rows already collected from the first profile.
            if (Config.SecondProfile.NotEmpty())
            {

                var en_response2 = client.Post("WhOpen", "GetStockOutLogMain", new { Profile = Config.SecondProfile });

                if (en_response2.Status == "ok")
                {
                    var data = JsonConvert.DeserializeObject<List<RStockOutLogMain>>((Json.From(en_response2.Data)));
                    returnList.AddRange(data);
                }
                else
                    throw new Exception(en_response2.Message);

            }

            // `msg` is never assigned here. All failures surface as exceptions carrying the WMS
            // message.
            return returnList;
        }


        /// <summary>
        /// 工单领料 调出审核
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string auditMaterialAudit(string key)
        {
            var profile = Config.Profile;
            var url = Config.WmsApiUrl;
            string msg = string.Empty;
            // The lambda's bool is handed to `InTran`: false on a WMS failure, true on "ok". `msg`
            // is captured by the closure and stays empty on success, so an empty return means the
            // audit went through.
            _unitOfWork.InTran(() =>
            {
                var client = new ApiClient(url);
                // The profile and URL are read outside the lambda. A non-ok status with an empty
                // Message is replaced with a fixed text and returns false, so the caller never
                // gets an empty string on failure.
                var response = client.Post("WhOpen", "WoStockOutConfirm", new { Profile = profile, Key = key });
                if (response.Status != "ok")
                {
                    if (!string.IsNullOrEmpty(response?.Message))
                    {
                        msg = response.Message;
                        return false;
                    }
                    msg = "调用 WMS 审核失败，WMS 未返回具体的错误信息。";
                    return false;
                }
                else
                {
                    return true;
                }
            });
            return msg;
        }


        /// <summary>
        /// 工单领料 驳回审核
        /// </summary>
        /// <param name="key"></param>
        /// <param name="entrykey"></param>
        /// <returns></returns>
        public string auditMaterialAuditDetailReject(string key, string entrykey)
        {
            var profile = Config.Profile;
            var url = Config.WmsApiUrl;
            string msg = string.Empty;
            // Same pattern as `auditMaterialAudit`, but it rejects a single detail entry,
            // identified by `entrykey` within the stock-out `key`.
            _unitOfWork.InTran(() =>
            {
                var client = new ApiClient(url);
                var response = client.Post("WhOpen", "WoStockOutDetailReject", new { Profile = profile, Key = key, EntryKey = entrykey });
                if (response.Status != "ok")
                {
                    var text = response?.Message;
                    // `IsEmpty` covers both a null and an empty WMS message, so the fallback text
                    // replaces either.
                    if (text.IsEmpty())
                    {
                        text = "调用 WMS 驳回失败，WMS 未返回具体的错误信息。";
                    }
                    msg = text;
                    return false;
                }
                else
                {
                    return true;
                }
            });
            return msg;
        }

        /// <summary>
        /// Adds one attribute value to a work order and, for the nameplate-code attribute, copies
        /// the value into `wo_mfg`. Returns an empty string on success; otherwise returns a
        /// validation message, a duplicate message, a failure message or the generic exception
        /// message.
        /// </summary>
        public string AddWoAttributeData(AddWoAttributeDataModel model)
        {
            string msg = "";
            try
            {
                //验证模型
                var result = new AddWoAttributeDataModelValidator().Validate(model);
                if (!result.IsValid)
                {
                    // Only the first validation error is reported, even when several rules fail.
                    return result.Errors[0].ErrorMessage;
                }
                // A work order may hold at most one row per attribute id. This check runs before
                // the transaction opens, so a duplicate costs no rollback.
                var find = _woAttributeDataRepository.GetAttributeDataList(model.WorkOrder, model.AttributeId);
                if (find.Any())
                {
                    return Lang.KH2(131695, "数据已存在，无法新增");//"数据已存在，无法新增"
                }
                _unitOfWork.BeginTran();
                var attributeIdList = new List<int>();
                attributeIdList.Add(model.AttributeId);
                // The option list is looked up for this single attribute id. The first option
                // found supplies the stored attribute `Code` and `Description`, while `Value` and
                // `ValueDesc` come from the model's `Code` and `Description`.
                var optionList = _woAttributeOptionRepository.GetAttributeOptionList(attributeIdList);
                var option = optionList.FirstOrDefault();
                var attribute = new WoAttributeData()
                {
                    AttributeId = model.AttributeId,
                    Code = option.Code,
                    Description = option.Name,
                    WorkOrder = model.WorkOrder,
                    CreateUser = model.UserName,
                    CreateTime = DateTime.Now,
                    Value = model.Code,
                    ValueDesc = model.Description
                };

                int ret = _woAttributeDataRepository.AddAttributeData(attribute);
                // Zero affected rows counts as failure here, the same as a negative result.
                if (ret <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131696, "新增失败");//"新增失败";
                }
                //判断是否需要修改工单属性
                if (option != null)
                {
                    // When the option is named 铭牌代码, the new value is also written to
                    // `wo_mfg.Nameplate_Code`. Single quotes are doubled inside the SQL literal,
                    // so a code like `A'B` is stored as `A'B`.
                    if (option.Name == "铭牌代码")
                    {
                        var sql = "update [dbo].[wo_mfg]  set Nameplate_Code ='" + model.Code?.Replace("'", "''") + "' where workorder ='" + model.WorkOrder?.Replace("'", "''") + "'";
                        var updatedRows = _workOrderRepository.ExecuteSql(sql);
                        // If no `wo_mfg` row matches the work order, the inserted attribute row is
                        // rolled back too, so the two tables stay in step.
                        if (updatedRows <= 0)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131915, "修改工单铭牌代码失败");
                        }
                    }
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");//"执行异常";
            }

            return msg;
        }

        /// <summary>
        /// 新增工单铭牌等级数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWoNamplateGradeData(AddNPGradeDataModel model)
        {
            string msg = "";
            try
            {
                // The duplicate check is delegated to `GetNPGrade`, which receives the whole
                // model; which fields count toward a duplicate is decided there.
                var find = _woAttributeDataRepository.GetNPGrade(model);
                if (find.Any())
                {
                    return Lang.KH2(132559, "数据已存在，无法新增");//"数据已存在，无法新增"
                }

                _unitOfWork.BeginTran();

                NameplateGradeTypeConfig nameplateGradeTypeConfig = new NameplateGradeTypeConfig
                {
                    workorder = model.WorkOrder,
                    gradetype = model.GradeType,
                    gradevalue = model.GradeValue,
                    printmode = model.PrintMode
                };

                int ret = _woAttributeDataRepository.AddNPGradeData(nameplateGradeTypeConfig);
                // Unlike `AddWoAttributeData`, only a negative result counts as failure here, so a
                // return of 0 is committed and reported as success.
                if (ret < 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130605, "新增失败");//"新增失败";
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");//"执行异常";
            }
            return msg;
        }
        /// <summary>
        /// 删除工单铭牌等级数据
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string DeleteWoNamplateGradeData(string ID)
        {
            string msg = "";
            try
            {


                _unitOfWork.BeginTran();

                // The id is passed through as a string, with no empty check. A false result from
                // the repository rolls back and reports a delete failure.
                var ret = _woAttributeDataRepository.DelNPGradeData(ID);
                if (!ret)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130604, "删除失败");//"删除失败";
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");//"执行异常";
            }
            return msg;
        }

        /// <summary>
        /// Deletes the selected attribute rows of a work order. If any of them belongs to the
        /// nameplate-code attribute, the method also clears `wo_mfg.Nameplate_Code` in the same
        /// transaction.
        /// </summary>
        public string DeleteWoAttributeData(DeleteWoAttributeDataModel model)
        {
            string msg = "";
            try
            {
                if (string.IsNullOrEmpty(model.WorkOrder))
                {
                    return Lang.KH2(131916, "工单不能为空");
                }
                // A null `Ids` makes `ToList` throw. That exception is caught below and reported
                // as the generic execution error rather than as "nothing selected".
                var ids = model.Ids.ToList();
                if (!ids.Any())
                {
                    return Lang.KH2(131917, "未选择任何属性数据");
                }

                // The rows are read before deletion because their attribute ids are still needed
                // after the delete, to decide whether the nameplate code must be cleared.
                var find = _woAttributeDataRepository.GetAttributeDataListByIdList(ids);
                if (!find.Any())
                {
                    return Lang.KH2(131918, "没有数据，无法删除");
                }
                _unitOfWork.BeginTran();

                var ret = _woAttributeDataRepository.DelAttributeDataById(ids);
                if (!ret)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131747, "删除失败");//"删除失败";
                }
                var optionList = _woAttributeOptionRepository.GetAttributeOptionList(find.Select(s => s.AttributeId).ToList());
                // The attribute ids of the deleted data rows are passed to the option lookup. The
                // nameplate code is cleared only when one of the options found
                // is named 铭牌代码.
                var option = optionList?.Find(s => s.Name == "铭牌代码");
                if (option != null)
                {
                    var sql = "update [dbo].[wo_mfg]  set Nameplate_Code ='' where workorder ='" + model.WorkOrder.Replace("'", "''") + "'";
                    var updatedRows = _workOrderRepository.ExecuteSql(sql);
                    // As in the add path, a work order with no `wo_mfg` row makes this update
                    // affect 0 rows. That rolls back the attribute deletion as well.
                    if (updatedRows <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131915, "修改工单铭牌代码失败");
                    }
                }
                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");//"执行异常";
            }
            return msg;
        }

        /// <summary>
        /// Changes only the description of an existing attribute row, with no transaction. Returns
        /// an empty string on success.
        /// </summary>
        public string UpdateWoAttributeData(UpdateWoAttributeDataModel model)
        {
            string msg = "";
            try
            {
                //验证模型
                var result = new UpdateWoAttributeDataModelValidator().Validate(model);
                if (!result.IsValid)
                {
                    return result.Errors[0].ErrorMessage;
                }
                // Once any assembly-status row exists for the work order (codes generated), its
                // attributes are locked against edits.
                var findass = _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(model.WorkOrder).Any();
                if (findass)
                {
                    return Lang.KH2(131899, "工单已生码，无法操作");
                }
                var find = _woAttributeDataRepository.GetAttributeDataListById(model.Id);
                if (!find.Any())
                {
                    return Lang.KH2(131920, "数据不存在，无法修改");//"数据不存在，无法修改"
                }

                // Only `model.Description` is passed to the repository; the attribute value itself
                // is left unchanged.
                var ret = _woAttributeDataRepository.UpdateAttributeData(model.Id, model.Description);
                if (!ret)
                {
                    // This failure text is returned as a literal and is not looked up through
                    // `Lang`, unlike the other messages in this method.
                    return "修改失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");//"执行异常";
            }
            return msg;
        }

        #region L2 Import

        /// <summary>
        /// 工单物料准备界面 主表格 底部面板 调用 添加 按钮，添加一条物料到 MBOM 中。
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="part_nbr"></param>
        /// <param name="process_code"></param>
        /// <returns></returns>
        public config_bom_mfg AddMBomItem(string workorder, string part_nbr, string process_code)
        {
            // `IsEmpty` rejects both null and empty strings. Empty input is reported as
            // `ArgumentNullException` with the parameter name.
            if (workorder.IsEmpty())
            {
                throw new ArgumentNullException(nameof(workorder));
            }

            if (part_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(part_nbr));
            }

            // 检查 MBOM 中是否存在该物料。
            var item = _cfgBomMfgRepository.QuerySingle(x => x.workorder == workorder && x.bom_part_nbr == part_nbr);

            // Adding is idempotent per work order and part number: an existing MBOM row is
            // returned unchanged, and `process_code` is not updated on it.
            if (item != null)
            {
                return item;
            }

            // The work order's `product_code` is needed to find the matching EBOM line. A missing
            // work order raises `ArgumentException` with a localized message that embeds the work
            // order.
            var wo_mfg = _workOrderInfoRepository.QuerySingle(x => x.workorder == workorder);

            if (wo_mfg == null)
            {
                throw new ArgumentException(Lang.First2(30111, $"工单【{workorder}】不存在。", workorder));
            }

            // The part must already exist in the product's EBOM. The new MBOM row copies its
            // attributes from that EBOM line.
            var bom = _cfgBomRepository.QuerySingle(x => x.product_code == wo_mfg.product_code && x.bom_part_nbr == part_nbr);

            if (bom == null)
            {
                throw new ArgumentException(Lang.First2(30112, $"产品【{wo_mfg.product_code}】的 EBOM 中不存在物料【{part_nbr}】。", wo_mfg.product_code, part_nbr));
            }

            item = new config_bom_mfg
            {
                workorder = workorder,
                product_code = bom.product_code,
                bom_id = bom.bom_id,
                bom_part_nbr = bom.bom_part_nbr,
                is_primary = bom.is_primary,
                primary_part = bom.primary_part,
                process_code = process_code,
                serial_requirement = bom.serial_requirement,
                uom = bom.uom,
                part_type = bom.part_type,
                part_type_desc = bom.part_type_desc,
                lost_ratio = bom.lost_ratio,
                gluetype = bom.gluetype
            };

            // No unit-of-work transaction wraps this insert; the item is returned as built after
            // `AddSingle`.
            _cfgBomMfgRepository.AddSingle(item);
            return item;
        }

        /// <summary>
        /// 工单物料准备界面 主表格 底部面板 调用 删除 按钮，将一条物料从 MBOM 中删除。
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="part_nbr"></param>
        public void DeleteMBomItem(string workorder, string part_nbr)
        {
            if (workorder.IsEmpty())
            {
                throw new ArgumentNullException(nameof(workorder));
            }

            if (part_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(part_nbr));
            }

            // The repository decides what a successful delete is. A false result surfaces as an
            // exception rather than a message string.
            var success = _cfgBomMfgRepository.DeleteBomMfg(workorder, part_nbr);

            if (!success)
            {
                throw new SqlException("Delete failed.");
            }
        }

        public void SetMBomSupplier(string workorder, string part_nbr, string supplier_code)
        {
            if (workorder.IsEmpty())
            {
                throw new ArgumentNullException(nameof(workorder));
            }

            if (part_nbr.IsEmpty())
            {
                throw new ArgumentNullException(nameof(part_nbr));
            }

            // The existence check comes first so that a missing MBOM row gives a localized
            // `ArgumentException`. Only an update that touches no rows on an existing item reaches
            // the `SqlException` below.
            var mBomItem = _cfgBomMfgRepository.QuerySingle(x => x.workorder == workorder && x.bom_part_nbr == part_nbr);

            if (mBomItem is null)
            {
                throw new ArgumentException(Lang.First2(30110, $"工单【{workorder}】的 MBOM 中不存在物料【{part_nbr}】。", workorder, part_nbr));
            }

            // `supplier_code` is not checked, so an empty or null value is passed on as given.
            var rows = _cfgBomMfgRepository.SetSupplierCode(workorder, part_nbr, supplier_code);

            if (rows < 1)
            {
                throw new SqlException("Update failed.");
            }
        }

        #endregion
    }
}
