/*
 * Replaces the packing code rule bound to a work order inside one unit-of-work transaction.
 * UpdatePalletCodeRule validates the request and checks that the work order exists. It then
 * updates or inserts the work order's rule band, deletes the old "BZ" detail rows and rebuilds
 * them from the code sections of the new rule. Finally it sets the work order's pallet rule and
 * writes an audit record before committing. Each failure after the transaction opens rolls back
 * and returns a localized message.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using WebMes_L8.Application.Conts;
using WebMes_L8.Application.ISerivce.Keying;
using WebMes_L8.Application.Services.Service.Keying;
using WebMes_L8.Application.Services.Service.WorkOrder;
using WebMes_L8.Application.Services.Service.WoService;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacturing;
using WebMes_L8.Infrastructure.IRepository.IKeying;
using WebMes_L8.Infrastructure.IRepository.ISystem;
using WebMes_L8.Infrastructure.IRepository.IWorkOrder;
using static WebMes_L8.Application.Conts.ResultCodes;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// Returns an empty string on success and a message otherwise, so callers must treat any
        /// non-empty result as failure. Validation runs before the transaction opens, so a
        /// validation failure needs no rollback.
        /// </summary>
        public string UpdatePalletCodeRule(WoCodeRuleModel model, string user)
        {
            // Only the catch block assigns this, so a run that reaches the end without an
            // exception returns "".
            var result = "";
            //验证数据
            var validator = new WoCodeRuleModelValidator();
            //开启验证 
            var validatorResult = validator.Validate(model);
            //若验证通过则继续
            if (!validatorResult.IsValid)
            {
                // Only the first validation error is reported, even when several rules fail.
                return validatorResult.Errors[0].ErrorMessage;
            }
            // Tags the packing detail rows, so the delete and the inserts below touch only this
            // work order's "BZ" rows.
            string AttributeBZ = "BZ";
            try
            {
                // From here on, every return path either rolls back or commits.
                _unitOfWork.BeginTran();
                if (_workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder).Any())
                {
                    // If a rule band already exists for the work order, it is updated; otherwise a
                    // new band is inserted.
                    if (_woRuleBandRepository.GetDataListByWo(model.WorkOrder).Any())
                    {
                        // A false result counts as failure and undoes everything done so far in
                        // the transaction.
                        if (!_woRuleBandRepository.UpdateRuleBand(model.WorkOrder, "", model.CodeRule, "packRule"))
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131905L, "更新工单规则记录失败");
                        }
                    }
                    else
                    {
                        // The new band carries only the pack rule and leaves the SM rule empty.
                        var rule = new rule_WoRuleBand()
                        {
                            workorder = model.WorkOrder,
                            CodingRule_SM = "",
                            CodingRule_Pack = model.CodeRule
                        };
                        if (_woRuleBandRepository.AddRuleBand(rule) <= 0)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131906L, "新增工单规则记录失败");
                        }
                    }


                    // The old rows are read before the delete because the Container branch below
                    // reads this list to carry container_complete forward.
                    var packDetails = _ruleCreateNewWorkOrderRepository.GetDataListByWo(model.WorkOrder, AttributeBZ);
                    if (packDetails.Any())
                    {
                        
                        // The delete runs only when old rows exist, so a work order with no BZ
                        // details skips it.
                        if (!_ruleCreateNewWorkOrderRepository.DeleteDataByWorkOrder(model.WorkOrder, AttributeBZ))
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131907L, "工单规则细节删除失败");
                        }

                    }

                    // Each returned code section yields at most one inserted detail row.
                    var result2 = _codeSectionRepository.GetRuleList2(model.CodeRule);
                    foreach (var item in result2)
                    {
                        rule_Create_NewWorkorder newItem = new rule_Create_NewWorkorder();
                        // Sections whose code appears in _codeSectionList get no row at all.
                        if (!_codeSectionList.Contains(item.CodeSection_Code))
                        {
                            var attr = _codeSectionRepository.GetRuleWorkerOrder(item.AttributeCode);
                            if (attr.Count > 0)
                            {
                                var detail = attr;
                                // newItem is reassigned on each pass, so the row inserted below is
                                // built from the last attribute entry.
                                foreach (var attrItem in detail)
                                {
                                    // For example, a Code such as "CustomText" gives Source_Code
                                    // "un" and the attribute name as the description. Other codes
                                    // take remark and descriptions instead.
                                    bool m_remark = attrItem.Code.Contains("Custom") ? true : false;
                                    rule_Create_NewWorkorder x = new rule_Create_NewWorkorder();
                                    x.workorder = model.WorkOrder;
                                    x.SourceGroup_Code = attrItem.Code;
                                    x.SourceGroup_Desc = attrItem.Name;

                                    x.Source_Code = !m_remark ? attrItem.remark : "un";
                                    x.Source_Desc = !m_remark ? attrItem.descriptions : attrItem.Name;
                                    x.setkey = attrItem.Id.ToString();
                                    x.SqlString = attrItem.sqlstring;
                                    x.Attribute = AttributeBZ;
                                    newItem = x;
                                }
                            }
                            else
                            {
                                // For this section, the area comes from the request model rather
                                // than from the section itself.
                                if (item.CodeSection_Code == "WorkAreas")
                                {
                                    rule_Create_NewWorkorder x = new rule_Create_NewWorkorder();
                                    x.workorder = model.WorkOrder;
                                    x.SourceGroup_Code = item.CodeSection_Code;
                                    x.SourceGroup_Desc = item.CodeSection_Decs;
                                    x.Source_Code = model.areaCode;
                                    x.Source_Desc = model.areaDesc;
                                    x.Attribute = AttributeBZ;
                                    newItem = x;
                                }
                                else if (item.CodeSection_Code == "Container")
                                {
                                    // SingleOrDefault throws if more than one old Container row
                                    // exists. The catch block then rolls the transaction back.
                                    var details = packDetails.SingleOrDefault(x => x.SourceGroup_Code == "Container");
                                    if (details.IsNotNull())
                                    {
                                        if (details.container_complete.IsNull())
                                        {
                                            // A null value on the old row is normalized to 0
                                            // before it is copied.
                                            details.container_complete = 0;
                                        }
                                    }
                                    rule_Create_NewWorkorder x = new rule_Create_NewWorkorder();
                                    x.workorder = model.WorkOrder;
                                    x.SourceGroup_Code = item.CodeSection_Code;
                                    x.SourceGroup_Desc = item.CodeSection_Decs;
                                    x.Source_Code = item.source_value;
                                    x.Source_Desc = item.source_desc;
                                    // Keeps the old completion value across the rebuild. For
                                    // example, an old row holding 5 gives a new row with 5, and no
                                    // old row gives 0.
                                    x.container_complete = details.IsNotNull() ? details.container_complete : 0;
                                    x.Attribute = AttributeBZ;
                                    newItem = x;
                                }
                                else
                                {
                                    rule_Create_NewWorkorder x = new rule_Create_NewWorkorder();
                                    x.workorder = model.WorkOrder;
                                    x.SourceGroup_Code = item.CodeSection_Code;
                                    x.SourceGroup_Desc = item.CodeSection_Decs;
                                    x.Source_Code = item.source_value;
                                    x.Source_Desc = item.source_desc;
                                    x.Attribute = AttributeBZ;
                                    newItem = x;
                                }
                            }
                            // An insert count of zero or less is treated as failure.
                            if (_ruleCreateNewWorkOrderRepository.AddData(newItem) <= 0)
                            {
                                _unitOfWork.RollBackTran();
                                return Lang.KH2(131908L, "工单规则细节新增失败");
                            }
                        }
                    }

                    //批箱编码管控 
                    if (!_workOrderInfoRepository.UpdatePalletCodeRule(model.WorkOrder, model.CodeRule))
                    {
                        // Reached when the work order's pallet rule column could not be updated.
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131909L, "更新失败");
                    }

                    // The serialized request is stored so the change can be traced to its user and
                    // parameters.
                    var record = new RollbackRecord
                    {
                        ProcessId = "包装规则修改",
                        OperateMethod = "api/createWorkOrder/updatePalletCodeRule",
                        OperateUser = user,
                        OperateTable = "rule_WoRuleBand",
                        OperateCount = 1,
                        OperateParam = JsonConvert.SerializeObject(model),
                        CreateTime = DateTime.Now
                    };
                    // The result of this insert is not checked, so the commit below runs either
                    // way.
                    _rollbackRecordRepository.AddSingleBool(record);

                    // The commit comes only after every rule write above has succeeded.
                    _unitOfWork.CommitTran();
                }
                else
                {
                    _unitOfWork.RollBackTran();
                    // Nothing has been written yet on this path, but the rollback still closes the
                    // transaction opened above.
                    return Lang.KH2(131455L, "工单不存在");
                }
            }
            catch (System.Exception ex)
            {
                // The full exception is logged here, while the caller receives only a generic
                // localized message.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

                result = Lang.KH2(130666L, "执行异常");
                _unitOfWork.RollBackTran();
            }
            // Holds "" after a successful commit, or the exception message set in the catch block.
            return result;
        }
    }
}
