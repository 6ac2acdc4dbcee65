/*
 * Replaces a work order's pallet (packing) code rule inside one unit-of-work transaction. It
 * validates the model, confirms the work order exists, and then upserts the work order's rule
 * band. It deletes and rebuilds the work order's "BZ" rule-detail rows from the code sections of
 * the new rule, then stamps the rule on the work order and writes an operation log. Every failure
 * path rolls back and returns a message from Lang.KH2; only a full pass reaches CommitTran.
 */
using System;
using System.Linq;
using AutoMapper;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// Returns result unchanged from its initial value on success, or the message of the first
        /// failed step; user is only written to the operation log.
        /// </summary>
        public string UpdatePalletCodeRule(WoCodeRuleModel model, string user)
        {
            var result = "";
            //验证
            var validationResult = new WoCodeRuleModelValidator().Validate(model);
            //验证不通过
            if (!validationResult.IsValid)
            {
                // Only the first validation error is reported, and no transaction has been started
                // yet, so nothing needs rolling back.
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {
                //通过验证,写入数据
                _unitOfWork.BeginTran();

                var checkWO = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);
                // An empty lookup means the work order is unknown; each early return below rolls
                // back the transaction begun above before leaving.
                if (!checkWO.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131455, "工单不存在");
                }

                var woRuleBand = _woRuleBandRepository.GetDataListByWo(model.WorkOrder);
                // Upsert of the rule band: an existing band row for the work order gets its pack
                // rule replaced, otherwise a new row is inserted with an empty CodingRule_SM.
                if (woRuleBand.Any())
                {
                    // 更新
                    if (!_woRuleBandRepository.UpdateRuleBand(model.WorkOrder, "", model.CodeRule, "packRule"))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131905, "更新工单规则记录失败");
                    }
                }
                else
                {
                    // 新增
                    var insert = new rule_WoRuleBand
                    {
                        workorder = model.WorkOrder,
                        CodingRule_SM = "",
                        CodingRule_Pack = model.CodeRule,
                    };
                    if (_woRuleBandRepository.AddRuleBand(insert) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131906, "新增工单规则记录失败");
                    }
                }

                // 处理规则细节
                // 包装规则BZ
                var attribute = "BZ";
                // This list is read before the delete so the Container branch below can still see
                // the old rows.
                var woCodeRuleList = _ruleCreateNewWorkOrderRepository.GetDataListByWo(model.WorkOrder, attribute);
                if (woCodeRuleList.Any())
                {
                    // Old BZ detail rows are cleared so the loop below can rebuild them from the
                    // new rule without duplicates.
                    if (!_ruleCreateNewWorkOrderRepository.DeleteDataByWorkOrder(model.WorkOrder, attribute))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131907, "工单规则细节删除失败");
                    }
                }

                // Each code section of the new rule yields at most one detail row, unless its code
                // is listed in _codeSectionList.
                var codeSection = _codeSectionRepository.GetRuleList2(model.CodeRule);

                foreach (var data in codeSection)
                {
                    // Every branch below replaces this instance before the insert.
                    var ruleCreateNewWorkOrder = new rule_Create_NewWorkorder();

                    // Sections whose code is in _codeSectionList get no detail row.
                    if (_codeSectionList.Contains(data.CodeSection_Code))
                    {
                        continue;
                    }

                    // 资源     
                    var resources = _codeSectionRepository.GetRuleWorkerOrder(data.AttributeCode);
                    // Resource-backed sections take precedence over the WorkAreas, Container and
                    // default branches.
                    if (resources.Count > 0)
                    {
                        // Each pass overwrites ruleCreateNewWorkOrder, so the inserted row carries
                        // the values of the last resource item.
                        foreach (var item in resources)
                        {
                            // For a code such as "CustomText", Source_Code becomes "un" and
                            // Source_Desc takes the item's Name instead of its descriptions.
                            var isCustom = ((string)item.Code).Contains("Custom");

                            // 基本格式
                            ruleCreateNewWorkOrder = new rule_Create_NewWorkorder
                            {
                                workorder = model.WorkOrder,
                                SourceGroup_Code = item.Code,
                                SourceGroup_Desc = item.Name,
                                Source_Code = isCustom ? "un" : item.remark,
                                Source_Desc = isCustom ? item.Name : item.descriptions,
                                setkey = item.Id.ToString(),
                                SqlString = item.sqlstring,
                                Attribute = attribute
                            };
                        }
                    }
                    // 工作区域
                    else if (data.CodeSection_Code == "WorkAreas")
                    {
                        // Work-area values come from the request model rather than from the code
                        // section.
                        ruleCreateNewWorkOrder = new rule_Create_NewWorkorder
                        {
                            workorder = model.WorkOrder,
                            SourceGroup_Code = data.CodeSection_Code,
                            SourceGroup_Desc = data.CodeSection_Decs,
                            Source_Code = model.areaCode,
                            Source_Desc = model.areaDesc,
                            Attribute = attribute
                        };
                    }
                    // 入数
                    else if (data.CodeSection_Code == "Container")
                    {
                        // SingleOrDefault throws if the old list holds two Container rows; the
                        // catch block then rolls everything back.
                        var containerRule = woCodeRuleList.SingleOrDefault(x => x.SourceGroup_Code == "Container");

                        // A missing container_complete on the old row is normalised to 0 before it
                        // is copied.
                        if (!containerRule.IsNull() && containerRule.container_complete.IsNull())
                            containerRule.container_complete = 0;

                        // woCodeRuleList was read before the delete, so container_complete is
                        // carried over from the old Container row into the rebuilt one. When no
                        // old Container row exists, container_complete starts at 0.
                        ruleCreateNewWorkOrder = new rule_Create_NewWorkorder
                        {
                            workorder = model.WorkOrder,
                            SourceGroup_Code = data.CodeSection_Code,
                            SourceGroup_Desc = data.CodeSection_Decs,
                            Source_Code = data.source_value,
                            Source_Desc = data.source_desc,
                            container_complete = containerRule.IsNull() ? 0 : containerRule.container_complete,
                            Attribute = attribute
                        };
                    }
                    // 班序、班别、日历
                    else
                    {
                        // Shift order, shift type and calendar sections take their values straight
                        // from the code section.
                        ruleCreateNewWorkOrder = new rule_Create_NewWorkorder
                        {
                            workorder = model.WorkOrder,
                            SourceGroup_Code = data.CodeSection_Code,
                            SourceGroup_Desc = data.CodeSection_Decs,
                            Source_Code = data.source_value,
                            Source_Desc = data.source_desc,
                            Attribute = attribute
                        };
                    }

                    // A non-positive insert count is treated as failure, which undoes the band
                    // upsert and the delete above.
                    if ( _ruleCreateNewWorkOrderRepository.AddData(ruleCreateNewWorkOrder) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131908, "工单规则细节新增失败");
                    }

                }

                // The work order's own pallet code rule is updated last, after all detail rows are
                // in place.
                var updated = _workOrderInfoRepository.UpdatePalletCodeRule(model.WorkOrder, model.CodeRule);
                if (!updated)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131909, "更新失败");
                }

                // 写入操作日志
                var rollbackRecord = new RollbackRecord
                {
                    ProcessId = "包装规则修改",
                    OperateMethod = "api/createWorkOrder/updatePalletCodeRule",
                    OperateUser = user,
                    OperateTable = "rule_WoRuleBand",
                    OperateCount = 1,
                    OperateParam = JsonConvert.SerializeObject(model),
                    CreateTime = DateTime.Now
                };
                // The log row stores the whole model as JSON in the same transaction, and its
                // return value is not checked.
                _rollbackRecordRepository.AddSingleBool(rollbackRecord);
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception from validation onward inside the try is logged with its stack
                // trace, and the returned message replaces the initial result.
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
                result = Lang.KH2(130666, "执行异常");
                // The rollback runs after the message is set, which covers failures thrown partway
                // through the detail rebuild.
                _unitOfWork.RollBackTran();
            }

            return result;

        }

    }
}
