/*
 * Edits, resizes, deletes, withdraws and signs work orders. An order is held as an info record in
 * _workOrderInfoRepository, and it counts as signed while a matching record exists in
 * _workOrderRepository. Signing builds a new wo_mfg record from the info record, and withdrawing
 * deletes that signed record. UpdateWorkOrder, DeleteWorkOrder and SignOutWorkOrder run their
 * writes inside _unitOfWork transactions and roll back before every early return, while
 * UpdateWorkOrderAboutNum and SignWorkOrder open none. Each method returns an empty string on
 * success, and otherwise returns the error text to show.
 */
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// 修改工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWorkOrder(UpdateWorkOrderModel model)
        {
            // Stays empty unless the catch block sets it, so an empty return means the edit was
            // committed.
            string result = "";
            var modelValidator = new UpdateWorkOrderModelValidator();
            // Validation runs before any transaction is opened, so invalid input never starts one,
            // and only the first validation error is returned.
            ValidationResult validationResult = modelValidator.Validate(model);
            if (!validationResult.IsValid) //如果检查参数不通过则返回相关的错误信息
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            try
            {
                // Every early return below rolls this transaction back first, so no path leaves it
                // open.
                _unitOfWork.BeginTran();
                var list = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);//查看该工单是否存在
                if (!list.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130489L, "工单不存在，无法修改");
                }
                // Only the first matching info record is used, and its product code is compared
                // with the sales order's.
                var workorderinfo = list.FirstOrDefault();
                //检查数量，工单点击的数量不能大于订单总数量
                if (model.SaleOrder.NotEmpty())//判断是否需要检验订单的数量
                {
                    // Sales order checks run only when a sales order is given, and a missing order
                    // rolls back and rejects the edit.
                    var orders = _orderDataRepository.GetOrderDataForCheck(model.SaleOrder);
                    if (!orders.Any())
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131873L, "订单不存在，无法修改");
                    }
                    var orderdata = orders.FirstOrDefault();
                    // The sales order must be for the same product as the work order, otherwise
                    // the edit is refused.
                    if (orderdata.ProductCode != workorderinfo.product_code)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(21222L, "所选订单和工单不是一个产品");
                    }
                    // Only an upper bound is checked, and the comparison is strict: with TotalNum
                    // 100, a PlanQty of 120 is rejected and a PlanQty of 100 passes.
                    if (model.PlanQty > orderdata.TotalNum)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131874L, "数量超过订单总数【{0}】 ，无法修改,请先修改订单总数", orderdata.TotalNum.ToString());
                    }
                }

                // A non-empty result means the work order is already signed, so the signed record
                // has to change along with the info record.
                var signedWorkOrders = _workOrderRepository.GetWoListByWorkOrder(model.WorkOrder);
                if (signedWorkOrders.Any())//该工单已签核
                {
                    // For a signed order Updatemfg runs first and UpdateWorkOrderInfo second, both
                    // in this transaction, so if either fails both are rolled back.
                    if (!_workOrderInfoRepository.Updatemfg(model))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131875L, "修改信息失败");
                    }
                    if (!_workOrderInfoRepository.UpdateWorkOrderInfo(model))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131875L, "修改信息失败");
                    }
                }
                else
                {
                    // An unsigned order has no signed record, so only the info record is updated.
                    if (!_workOrderInfoRepository.UpdateWorkOrderInfo(model))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131875L, "修改信息失败");
                    }
                }
                // Reached only after every check and update above has succeeded.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace and rolls back the whole edit, and
                // the caller gets a generic error message.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                _unitOfWork.RollBackTran();
                result = Lang.KH2(130666L, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 新增修改工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWorkOrderAboutNum(UpdateWorkOrderAboutNumModel model)
        {
            // Empty on success, and set only by the catch block.
            string result = "";

            try
            {
                #region 检查工单项目及合法性

                //要操作workoder
                var wo = _workOrderRepository.QuerySingle(x => x.workorder == model.Workorder);
                // The lookup reads the signed records, so an unsigned order gets the same message
                // as a missing one, and these messages are plain literals not passed through
                // Lang.KH2.
                if (wo == null)
                {
                    return "工单不存在或未签核请检查";
                }
                // Each new total is the current signed value plus the requested increment, and
                // nothing here forbids a negative increment: plan_qty 100 with AddPlanTotal -30
                // gives 70.
                int sumPlan = wo.plan_qty + model.AddPlanTotal;
                int sumWarn = wo.warnning_qty + model.AddWarnNum;
                int sumTarget = wo.target_qty + model.AddWorkorderNum;
                // Each total must stay at or above the number of codes already generated: with
                // sn_qty 80, a sum of 70 is rejected and a sum of 80 passes.
                if (sumPlan < wo.sn_qty)
                {
                    return "计划数量不能小于已生码数量";
                }
                if (sumWarn < wo.sn_qty)
                {
                    return "预警数量不能小于已生码数量";
                }
                if (sumTarget < wo.sn_qty)
                {
                    return "工单数量不能小于已生码数量";
                }

                #endregion 检查工单项目及合法性
                //插入日志
                if (!_workOrderInfoRepository.InsertWorkOrderDosage(model))
                {
                    // The dosage log row is written before the info update, and this method opens
                    // no transaction of its own.
                    return "更新日志记录失败";
                }
                //修改
                if (!_workOrderInfoRepository.UpdateWorkOrderInfoAboutNum(model))
                {
                    return "修改信息失败";
                }
            }
            catch (Exception ex)
            {
                // Only logging happens here, with no rollback, because no transaction was begun in
                // this method.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 删除工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteWorkOrder(DeleteWorkOrderModel model)
        {
            // Materialised once so the emptiness check and the loop see the same items.
            var workOrderList = model.WorkOrder.ToList();
            if (!workOrderList.Any())
            {
                return Lang.KH2(131877L, "至少选则一个工单");
            }
            // Collects one entry per work order that fails, so a run where every order succeeds
            // returns an empty string.
            List<string> message = new List<string>();
            foreach (var workOrder in workOrderList)
            {
                try
                {
                    // Each work order gets its own transaction, so a failure rolls back only that
                    // order and the loop moves on to the next one.
                    _unitOfWork.BeginTran();

                    //检查工单是否存在
                    if (!(_workOrderInfoRepository.GetWorkOrderInfoByWo(workOrder).Any()))
                    {
                        // The checks run in a fixed order: existence, then signed, then already
                        // coded, and the first that fails records its message and skips the order.
                        message.Add(Lang.KH2(130306L, "【工单:\u00A0\u00A0 【{0}】】工单不存在，无法删除", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    //检查工单签核(签核后的工单要退签后才能删)
                    if (_workOrderRepository.GetWoListByWorkOrder(workOrder).Any())
                    {
                        message.Add(Lang.KH2(130308L, "【工单:\u00A0\u00A0 【{0}】】工单已签核，无法删除", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    //检查工单已产码
                    if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(workOrder).Any())
                    {
                        message.Add(Lang.KH2(130307L, "【工单:\u00A0\u00A0 【{0}】】工单已生码，无法删除", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    //删除正品设定
                    var normalGearList = _normalGearRepository.GetNormalGearByWo(workOrder);
                    // Normal gear settings are deleted one at a time by Id, and the first failure
                    // sets flag and stops the loop, so the rollback undoes deletions already made
                    // for this order.
                    if (normalGearList.Any())
                    {
                        var flag = false;
                        foreach (var normalGear in normalGearList)
                        {
                            if (!_normalGearRepository.DeleteNormalGear(normalGear.Id))
                            {
                                // The failing setting is serialised to JSON so the message shows
                                // which row could not be deleted.
                                message.Add(Lang.KH2(20817L, "【工单：【{0}】】删除设定【{1}】失败", workOrder, JsonConvert.SerializeObject(normalGear)));
                                flag = true;
                                break;
                            }
                        }
                        if (flag)
                        {
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                    }
                    //删除包装条件
                    var woPackConditionList = _woPackConditionRepository.GetWoPackCondition(workOrder);
                    // The delete runs only when pack conditions exist, so an order without any is
                    // not treated as a failure, and all its conditions are removed in one call.
                    if (woPackConditionList.Any())
                    {
                        if (!_woPackConditionRepository.DelWoPackCondition(workOrder))
                        {
                            message.Add(Lang.KH2(130304L, "【工单:\u00A0\u00A0 【{0}】】删除包装设定失败", workOrder));
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                    }
                    //删除工单
                    if (!_workOrderInfoRepository.DeleteWorkOrderInfo(workOrder))
                    {
                        // The info record is deleted only after its dependent settings are gone,
                        // and if this fails those deletions are rolled back too.
                        _unitOfWork.RollBackTran();
                        message.Add(Lang.KH2(130303L, "【工单：【{0}】】删除信息失败", workOrder));
                        continue;
                    }
                    //删除工单BOM配置表
                    _cfgBomMfgRepository.Delete(x => x.workorder == workOrder);

                    // The commit follows the BOM configuration delete directly, with no result
                    // check in between.
                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    // An exception affects only the current work order, which is logged, reported
                    // and rolled back while the loop continues.
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    message.Add(Lang.KH2(130309L, "【工单:\u00A0\u00A0 【{0}】】执行异常", workOrder));
                    _unitOfWork.RollBackTran();
                }
            }
            // Failure messages are joined with commas, and the result is empty when every order
            // was deleted.
            return string.Join(",", message);
        }

        /// <summary>
        /// 退签工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SignOutWorkOrder(DeleteWorkOrderModel model)
        {
            // Uses the same per-order transaction and message pattern as DeleteWorkOrder.
            var workOrderList = model.WorkOrder.ToList();
            if (!workOrderList.Any())
            {
                return Lang.KH2(131054L, "至少选则一个工单");
            }
            List<string> message = new List<string>();
            foreach (var workOrder in workOrderList)
            {
                try
                {
                    // Each order gets its own transaction, so one failed withdrawal leaves the
                    // others untouched.
                    _unitOfWork.BeginTran();

                    //检查工单是否存在
                    if (!_workOrderInfoRepository.GetWorkOrderInfoByWo(workOrder).Any())
                    {
                        message.Add(Lang.KH2(130468L, "【工单：【{0}】】工单不存在，无法操作", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    //检查工单已产码
                    if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(workOrder).Any())
                    {
                        // The coded check comes before the signed check, so an order with
                        // generated codes reports that reason even when it is also signed.
                        message.Add(Lang.KH2(130470L, "【工单：【{0}】】工单已生码，无法操作", workOrder));
                        _unitOfWork.RollBackTran();

                        continue;
                    }
                    //检查工单退签
                    if (!_workOrderRepository.GetWoListByWorkOrder(workOrder).Any())
                    {
                        // Without a signed record there is nothing to withdraw.
                        message.Add(Lang.KH2(130539L, "【工单：【{0}】】工单已退签，无法退签", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    //退签
                    if (!_workOrderRepository.DeleteWorkOrder(workOrder))
                    {
                        // Removes only the signed record and keeps the info record, so the order
                        // can afterwards pass DeleteWorkOrder's signed check or be signed again.
                        message.Add(Lang.KH2(130540L, "【工单：【{0}】】退签失败", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    message.Add(Lang.KH2(130474L, "【工单：【{0}】】执行异常", workOrder));
                    _unitOfWork.RollBackTran();
                }
            }
            // The result is empty when every selected order was withdrawn.
            return string.Join(",", message);
        }

        /// <summary>
        /// 签核工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SignWorkOrder(SignWorkOrderModel model)
        {
            // Empty on success, and set only by the catch block.
            string result = "";
            var modelValidator = new SignWorkOrderModelValidator();
            ValidationResult validationResult = modelValidator.Validate(model);
            // Only the first validation error is returned.
            if (!validationResult.IsValid) //如果检查参数不通过则返回相关的错误信息
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            try
            {
                // No transaction is opened here, so the checks and the insert are separate
                // repository calls.
                var list = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);

                //检查工单是否存在
                if (!list.Any())
                {
                    return Lang.KH2(131878L, "工单不存在，无法操作");
                }
                // The first info record is the source for the new signed record's fields.
                var workorderinfo = list.FirstOrDefault();
                //检查工单已产码
                if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(model.WorkOrder).Any())
                {
                    // The coded check comes before the signed check, mirroring SignOutWorkOrder.
                    return Lang.KH2(131879L, "工单已生码，无法操作");
                }
                //检查工单是否签核
                if (_workOrderRepository.GetWoListByWorkOrder(model.WorkOrder).Any())
                {
                    return Lang.KH2(131880L, "工单已签核，无法签核");
                }
                // Copies the order's identity, product, customer and quantity fields from the info
                // record and sets create_date to the current time. plan_date falls back to the
                // current time when the info record has none. Status starts as "O" with sn_qty and
                // pack_qty at 0, and the remaining descriptive fields are blank or zero.
                wo_mfg wo_Mfg = new wo_mfg
                {
                    workorder = model.WorkOrder,
                    area_code = workorderinfo.area_code,
                    product_code = workorderinfo.product_code,
                    workorder_type = workorderinfo.workorder_type,
                    sale_order = workorderinfo.sale_order,
                    OEMcustomer = workorderinfo.OEMcustomer,
                    plan_qty = workorderinfo.plan_qty,
                    target_qty = workorderinfo.target_qty,
                    warnning_qty = workorderinfo.warnning_qty,
                    create_date = DateTime.Now,
                    create_user = model.UserName,
                    plan_date = workorderinfo.plan_date ?? DateTime.Now,
                    finish_time = workorderinfo.finish_time,
                    Order_Type = workorderinfo.Order_Type,
                    mod_color = "",
                    busbar_type = "",
                    cell_type = "",
                    cell_qty = "",
                    mod_type = "",
                    customer = workorderinfo.customer,
                    good_product_grade = workorderinfo.GoodProductGrade,
                    power_grade_group_id = 0,
                    wo_status = "O",
                    sn_qty = 0,
                    pack_qty = 0,
                    workorder_ex = "",
                    cell_supplier_code = "",
                    cell_supplier_desc = "",
                    container_threshold = 0,
                    max_power_grade = 0,
                    Nameplate_Code = "",
                    Lot_Places = "",
                    JBoxCode = "",
                    NotacoriaCode = "",
                    Cell_Craft_Code = "",
                    RS_AL_Thicknes = "",
                    PackboxType = "",
                    CustomerCode = "",
                    worksheet = "",
                    JKWorkorder = "",
                    Remark = workorderinfo.Remark
                };

                // A result of zero or less from AddWorkOrder is treated as a failed insert.
                if (_workOrderRepository.AddWorkOrder(wo_Mfg) <= 0)
                {
                    return Lang.KH2(131882L, "插入工单失败");
                }
            }
            catch (Exception ex)
            {
                // Only logging happens here, with no rollback, because this method opened no
                // transaction.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }
    }
}
