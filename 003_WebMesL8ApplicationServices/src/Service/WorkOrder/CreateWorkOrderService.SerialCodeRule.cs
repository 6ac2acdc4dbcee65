/*
 * Updates a work order's serial-code rule within one unit-of-work transaction. It validates the
 * model, confirms the work order exists, and inserts or updates its rule band record. It then
 * replaces the work order's "SN" rule detail rows, rebuilding them from the code sections listed
 * for the rule, and sets the new rule on the work order itself. An operation log is written and
 * the transaction committed. Each failure rolls back and returns a localized message, and success
 * returns an empty string.
 */
using AutoMapper;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// Callers detect success by an empty result; any other value is the first validation error
        /// or a localized failure text.
        /// </summary>
        public string UpdateSerialCodeRule(WoCodeRuleModel model, string user)
        {
            string res = "";
            //begin字段逻辑检验
            var validationResult = new WoCodeRuleModelValidator().Validate(model);
            //返回错误信息
            if (!validationResult.IsValid)
            {
                // Validation runs before the transaction opens, so no rollback is needed here, and
                // only the first error is reported.
                return validationResult.Errors[0].ErrorMessage;
            }
            try
            {
                // Each early return after this point calls RollBackTran first, so the transaction
                // is never left open on a handled failure.
                _unitOfWork.BeginTran();
                //工单检验
                if (!_workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder).Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131455, "工单不存在");
                }

                // If a band row exists, its SM rule is updated through UpdateRuleBand with the
                // literal arguments "" and "smRule". Otherwise a new row is added with
                // CodingRule_Pack set to an empty string.
                if (_woRuleBandRepository.GetDataListByWo(model.WorkOrder).Any())
                {   //工单规则记录已存在，执行更新
                    if (!_woRuleBandRepository.UpdateRuleBand(model.WorkOrder, model.CodeRule,"","smRule"))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131905, "更新工单规则记录失败");
                    }
                }
                else
                {   //执行新增
                    rule_WoRuleBand ruleEntity = new rule_WoRuleBand();
                    ruleEntity.workorder = model.WorkOrder;
                    ruleEntity.CodingRule_SM = model.CodeRule;
                    ruleEntity.CodingRule_Pack = "";

                    // A result of zero or less from AddRuleBand counts as a failed insert.
                    if (_woRuleBandRepository.AddRuleBand(ruleEntity) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131906, "新增工单规则记录失败");
                    }
                }

                //执行更新工单规则细节
                //1.删除原有工单规则数据
                string serialTitle = "SN";
                // Only detail rows whose attribute is "SN" are targeted. The existence check skips
                // the delete when there is nothing to remove, and a false delete result is treated
                // as failure.
                if (_ruleCreateNewWorkOrderRepository.GetDataListByWo(model.WorkOrder, serialTitle).Any())
                {
                    if (!_ruleCreateNewWorkOrderRepository.DeleteDataByWorkOrder(model.WorkOrder, serialTitle))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131907, "工单规则细节删除失败");
                    }
                }
                //2.新增工单规则细节数据
                List<dynamic> codeRuleList = _codeSectionRepository.GetRuleList2(model.CodeRule);
                // Each code section adds at most one detail row. Sections whose CodeSection_Code
                // is in _codeSectionList are skipped entirely.
                foreach (var codeEntity in codeRuleList)
                {
                    rule_Create_NewWorkorder ruleNewOrder = new rule_Create_NewWorkorder();
                    if (!_codeSectionList.Contains(codeEntity.CodeSection_Code))
                    {
                        // There are three cases: the section's attribute has rule rows, the
                        // section is "WorkAreas", or the section's own source value and
                        // description are copied.
                        var rule = _codeSectionRepository.GetRuleWorkerOrder(codeEntity.AttributeCode);
                        if (rule.Count > 0)
                        {
                            // ruleNewOrder is rebuilt on every pass, so when several rule rows
                            // come back, only the last one's values are inserted.
                            foreach (var oclItem in rule)
                            {
                                // For a Custom code, Source_Code becomes "un" and Source_Desc
                                // takes Name instead of descriptions.
                                bool isCustom = ((string)oclItem.Code).Contains("Custom");
                                // Empty remark and descriptions fields on the rule item fall back
                                // to the section's source_value and source_desc before they are
                                // copied.
                                if (string.IsNullOrEmpty(oclItem.remark))
                                {
                                    oclItem.remark = codeEntity.source_value;
                                }
                                if (string.IsNullOrEmpty(oclItem.descriptions))
                                {
                                    oclItem.descriptions = codeEntity.source_desc;
                                }
                                ruleNewOrder = new rule_Create_NewWorkorder();
                                ruleNewOrder.workorder = model.WorkOrder;
                                ruleNewOrder.SourceGroup_Code = (oclItem.Code == null) ? codeEntity.source_value : oclItem.Code;
                                ruleNewOrder.SourceGroup_Desc = (oclItem.Name == null) ? codeEntity.source_desc : oclItem.Name;
                                ruleNewOrder.Source_Code = (!isCustom ? oclItem.remark : "un");
                                ruleNewOrder.Source_Desc = (!isCustom ? oclItem.descriptions : oclItem.Name);
                                ruleNewOrder.SqlString = oclItem.sqlstring;
                                // setkey holds the code section id as text and is set only in this
                                // branch.
                                ruleNewOrder.setkey = codeEntity.id.ToString();
                                ruleNewOrder.Attribute = serialTitle;
                                ruleNewOrder.Message = oclItem.Message;
                            }
                        }
                        else if (codeEntity.CodeSection_Code == "WorkAreas")
                        {
                            ruleNewOrder = new rule_Create_NewWorkorder();
                            ruleNewOrder.workorder = model.WorkOrder;
                            ruleNewOrder.SourceGroup_Code = codeEntity.CodeSection_Code;
                            ruleNewOrder.SourceGroup_Desc = codeEntity.CodeSection_Decs;
                            ruleNewOrder.Source_Code = model.areaCode;
                            ruleNewOrder.Source_Desc = model.areaDesc;
                            ruleNewOrder.Attribute = serialTitle;
                        }
                        else
                        {
                            ruleNewOrder = new rule_Create_NewWorkorder();
                            ruleNewOrder.workorder = model.WorkOrder;
                            ruleNewOrder.SourceGroup_Code = codeEntity.CodeSection_Code;
                            ruleNewOrder.SourceGroup_Desc = codeEntity.CodeSection_Decs;
                            ruleNewOrder.Source_Code = codeEntity.source_value;
                            ruleNewOrder.Source_Desc = codeEntity.source_desc;
                            ruleNewOrder.Attribute = serialTitle;
                        }
                        // The single insert for the section happens after whichever branch filled
                        // ruleNewOrder.
                        if (_ruleCreateNewWorkOrderRepository.AddData(ruleNewOrder) <= 0)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131908, "工单规则细节新增失败");
                        }
                    }
                }

                //执行生码规则更新
                if (!_workOrderInfoRepository.UpdateSerialCodeRule(model.WorkOrder, model.CodeRule))
                {
                    // This final write stores the new rule on the work order record, after its
                    // detail rows have been rebuilt.
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131909, "更新失败");
                }

                //执行记录
                RollbackRecord logEntity = new RollbackRecord
                {
                    ProcessId = "生码规则修改",
                    OperateMethod = "api/createWorkOrder/updateSerialCodeRule",
                    OperateUser = user,
                    OperateTable = "rule_WoRuleBand",
                    OperateCount = 1,
                    OperateParam = JsonConvert.SerializeObject(model),
                    CreateTime = DateTime.Now
                };
                // The boolean result is not checked, so the commit goes ahead whether or not the
                // log row was added.
                _rollbackRecordRepository.AddSingleBool(logEntity);
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception, including one from a dynamic member access, is logged with its
                // stack trace before the rollback.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                res = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }
            // res is still empty here only when the commit path completed.
            return res;
        }
    }
}
