/*
 * Maintains work orders across two stores: the work order info rows behind
 * _workOrderInfoRepository and the signed-off records behind _workOrderRepository. In this code a
 * work order counts as signed when GetWoListByWorkOrder returns any row. UpdateWorkOrder and the
 * batch methods DeleteWorkOrder and SignOutWorkOrder check the work order, write inside a
 * _unitOfWork transaction, and roll back on every early exit. SignWorkOrder and
 * UpdateWorkOrderAboutNum write without opening a transaction of their own. Each method returns an
 * empty string on success and a message otherwise, and the batch methods join per-order messages
 * with commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// 修改工单信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWorkOrder(UpdateWorkOrderModel model)
        {
            // Only the catch block assigns this, so on the normal path the method returns an empty
            // string to signal success.
            string result = string.Empty;
            // Validation runs before any transaction starts, and only the first error's message is
            // returned to the caller.
            var validResult = new UpdateWorkOrderModelValidator().Validate(model);
            if (!validResult.IsValid)
            {
                return validResult.Errors[0].ErrorMessage;
            }

            try
            {
                // The transaction starts before the reads, so the one or two updates below commit
                // or roll back together. Every early return below calls RollBackTran first so the
                // transaction is not left open.
                _unitOfWork.BeginTran();
                //获取原工单基本信息
                var list = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);
                if (!list.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130489L, "工单不存在，无法修改");
                }

                // The Any check above guarantees a row, so info is never null here. Only the first
                // row is used when several match.
                var info = list.FirstOrDefault();

                //存在订单则对比数量
                if (model.SaleOrder.NotEmpty())
                {
                    //查询订单
                    var order = _orderDataRepository.GetOrderDataForCheck(model.SaleOrder);
                    if (!order.Any())
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131873L, "订单不存在，无法修改");
                    }

                    // This is non-null because the empty case already returned. Only the first
                    // matching order is compared.
                    OrderData ord = order.FirstOrDefault();
                    // The sale order must be for the same product as the existing work order,
                    // judged by the stored product_code and not by the model.
                    if (ord.ProductCode != info.product_code)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(21222L, "所选订单和工单不是一个产品");
                    }


                    //数量超过订单则不能修改
                    if (model.PlanQty > ord.TotalNum)
                    {
                        // Reached only when PlanQty is strictly greater than the order total. For
                        // example, with TotalNum 500 a PlanQty of 500 passes and 501 is rejected.
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131874L, "数量超过订单总数【{0}】 ，无法修改,请先修改订单总数",ord.TotalNum.ToString());
                    }
                }

                //是否已经签核
                //需要修改2个表
                //1.工单基本信息表
                //2.工单签核信息表
                if (_workOrderRepository.GetWoListByWorkOrder(model.WorkOrder).Any())
                {
                    // For a signed work order, the signed record is updated first and then the
                    // info row. If the second update fails, the rollback also undoes the first.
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
                    // An unsigned work order has no signed record, so only the info row is
                    // changed.
                    if (!_workOrderInfoRepository.UpdateWorkOrderInfo(model))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131875L, "修改信息失败");
                    }
                }

                // Commit is reached only after the order checks and every update call have
                // succeeded.
                _unitOfWork.CommitTran();
            }
            catch (Exception exception)
            {
                // The exception is logged, rolled back and turned into a message instead of being
                // rethrown, so callers only see the returned string.
                _logger.LogError(exception, exception.Message + "--" + exception.StackTrace);
                _unitOfWork.RollBackTran();
                result = Lang.KH2(130666L, "执行异常");
            }

            return result;
        }

        
        
        /// <summary>
        /// 修改多个数量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWorkOrderAboutNum(UpdateWorkOrderAboutNumModel model)
        {
            // This is empty unless the catch runs. An early return gives a message instead, so an
            // empty result means both writes reported success.
            string result = string.Empty;
            
            try
            {
                // The quantities come from the signed record, so a work order that exists only as
                // an info row is rejected here. This method opens no transaction of its own,
                // unlike UpdateWorkOrder.
                var workorder=_workOrderRepository.QuerySingle(x => x.workorder == model.Workorder);
                if (workorder==null)
                {
                    return "工单不存在或未签核请检查";
                }

                // Each increment is added to the current value and may be negative. For example,
                // plan_qty 1000 with AddPlanTotal -300 gives 700, which the check below rejects
                // when sn_qty is 800.
                int plan_qty=workorder.plan_qty+model.AddPlanTotal;
                int warnning_qty=workorder.warnning_qty+model.AddWarnNum;
                int target_qty=workorder.target_qty+model.AddWorkorderNum;

                // All three new totals are compared with sn_qty, and equality is allowed. These
                // computed values are only used for the checks; the repository calls below receive
                // the model with its increments.
                if (plan_qty<workorder.sn_qty)
                {
                    return "计划数量不能小于已生码数量";
                }

                if (warnning_qty<workorder.sn_qty)
                {
                    return "预警数量不能小于已生码数量";
                }
                
                if (target_qty<workorder.sn_qty)
                {
                    return "工单数量不能小于已生码数量";
                }

                // The log record is inserted before the quantity update. If the update then fails,
                // the log row written here is not removed by this method.
                if (!_workOrderInfoRepository.InsertWorkOrderDosage(model))
                {
                    return "更新日志记录失败";
                }
                
                if (!_workOrderInfoRepository.UpdateWorkOrderInfoAboutNum(model))
                {
                    return "修改信息失败";
                }

            }
            catch (Exception exception)
            {
                _logger.LogError(exception, exception.Message + "--" + exception.StackTrace);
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
            // An empty selection returns a message at once, before any transaction is opened.
            var workOrders = model.WorkOrder.ToList();
            if (!workOrders.Any())
            {
                return Lang.KH2(131877L, "至少选则一个工单");
            }

            // Only failures add entries, so when every work order is deleted the joined result is
            // an empty string.
            List<string> reason = new List<string>();
            foreach (string workOrder in workOrders)
            {
                try
                {
                    // Each work order gets its own transaction, so a failure rolls back only that
                    // order and the loop moves on to the next one.
                    _unitOfWork.BeginTran();

                    //不存在则无法删除
                    if (!_workOrderInfoRepository.GetWorkOrderInfoByWo(workOrder).Any())
                    {
                        reason.Add(Lang.KH2(130306L, "【工单:\u00A0\u00A0 【{0}】】工单不存在，无法删除", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    //已签核则无法删除
                    if (_workOrderRepository.GetWoListByWorkOrder(workOrder).Any())
                    {
                        reason.Add(Lang.KH2(130308L, "【工单:\u00A0\u00A0 【{0}】】工单已签核，无法删除", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    //已生码则无法删除
                    if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(workOrder).Any())
                    {
                        reason.Add(Lang.KH2(130307L, "【工单:\u00A0\u00A0 【{0}】】工单已生码，无法删除", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    //获取所有设定
                    List<NormalGear> ng = _normalGearRepository.GetNormalGearByWo(workOrder);
                    //存在则需要删除
                    if (ng.Any())
                    {
                        bool Fail = false;
                        // Settings are deleted one at a time. The first failure stops the loop,
                        // and the rollback below also restores the settings already deleted for
                        // this work order.
                        foreach (NormalGear n in ng)
                        {
                            //删除设定失败
                            if (!_normalGearRepository.DeleteNormalGear(n.Id))
                            {
                                reason.Add(Lang.KH2(20817L, "【工单：【{0}】】删除设定【{1}】失败", workOrder,JsonConvert.SerializeObject(n)));
                                Fail = true;
                                break;
                            }
                        }

                        if (Fail)
                        {
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                    }

                    //是否存在包装设定
                    if (_woPackConditionRepository.GetWoPackCondition(workOrder).Any())
                    {
                        //删除包装设定
                        if (!_woPackConditionRepository.DelWoPackCondition(workOrder))
                        {
                            reason.Add(Lang.KH2(130304L, "【工单:\u00A0\u00A0 【{0}】】删除包装设定失败", workOrder));
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                    }

                    // The info row is removed after its dependent settings and pack settings have
                    // been cleared.
                    if(!_workOrderInfoRepository.DeleteWorkOrderInfo(workOrder))
                    {
                        _unitOfWork.RollBackTran();
                        reason.Add(Lang.KH2(130303L, "【工单：【{0}】】删除信息失败", workOrder));
                        continue;
                    }
                    
                    //删除工单时，物料bom表的数据也一并删除掉
                    _cfgBomMfgRepository.Delete(x=>x.workorder==workOrder);

                    _unitOfWork.CommitTran();
                }
                catch (Exception exception)
                {
                    // An exception is recorded against this work order only. The rollback discards
                    // its partial deletes and the loop continues with the next one.
                    _logger.LogError(exception, exception.Message + "--" + exception.StackTrace);
                    reason.Add(Lang.KH2(130309L, "【工单:\u00A0\u00A0 【{0}】】执行异常", workOrder));
                    _unitOfWork.RollBackTran();
                }
            }

            // For example, two failing orders produce their two messages separated by a comma, and
            // no failures produce an empty string.
            return string.Join(",", reason);
        }

        /// <summary>
        /// 退签工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SignOutWorkOrder(DeleteWorkOrderModel model)
        {
            var workOrders = model.WorkOrder.ToList();
            if (!workOrders.Any())
            {
                return Lang.KH2(131054L, "至少选则一个工单");
            }
            
            // As in DeleteWorkOrder, only failures are collected, one transaction covers each work
            // order, and an empty result means every work order was signed out.
            List<string> reason = new List<string>();
            foreach (string workOrder in workOrders)
            {
                try
                {
                    _unitOfWork.BeginTran();

                    //不存在则无法退签
                    if (!_workOrderInfoRepository.GetWorkOrderInfoByWo(workOrder).Any())
                    {
                        reason.Add(Lang.KH2(130468L, "【工单：【{0}】】工单不存在，无法操作", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    //已生码则无法退签
                    if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(workOrder).Any())
                    {
                        reason.Add(Lang.KH2(130470L, "【工单：【{0}】】工单已生码，无法操作", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    //未签核则无法退签
                    if (!_workOrderRepository.GetWoListByWorkOrder(workOrder).Any())
                    {
                        reason.Add(Lang.KH2(130539L, "【工单：【{0}】】工单已退签，无法退签", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    // Only the signed record is removed through _workOrderRepository. The info row
                    // stays, so afterwards the work order reads as unsigned.
                    if (!_workOrderRepository.DeleteWorkOrder(workOrder))
                    {
                        reason.Add(Lang.KH2(130540L, "【工单：【{0}】】退签失败", workOrder));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    
                    

                    _unitOfWork.CommitTran();
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, exception.Message + "--" + exception.StackTrace);
                    reason.Add(Lang.KH2(130474L, "【工单：【{0}】】执行异常", workOrder));
                    _unitOfWork.RollBackTran();
                }
            }

            return string.Join(",", reason);
        }

        /// <summary>
        /// 工单签核
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SignWorkOrder(SignWorkOrderModel model)
        {
            // Stays empty on success. Signing performs a single insert and opens no transaction.
            string result = string.Empty;
            var validResult = new SignWorkOrderModelValidator().Validate(model);
            if (!validResult.IsValid)
            {
                return validResult.Errors[0].ErrorMessage;
            }

            try
            {
                //工单基本信息
                var list = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);
                if (!list.Any())
                {
                    return Lang.KH2(131878L, "工单不存在，无法操作");
                }

                // Non-null because the empty case returned above. The first info row supplies
                // every copied field.
                var info = list.FirstOrDefault();

                //已生码则无法签核
                if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(model.WorkOrder).Any())
                {
                    return Lang.KH2(131879L, "工单已生码，无法操作");
                }

                //已签核则无法签核
                if (_workOrderRepository.GetWoListByWorkOrder(model.WorkOrder).Any())
                {
                    return Lang.KH2(131880L, "工单已签核，无法签核");
                }

                //签核主表信息组装
                var wo_mfg = new wo_mfg()
                {
                    workorder = model.WorkOrder,
                    area_code = info.area_code,
                    product_code = info.product_code,
                    workorder_type = info.workorder_type,
                    sale_order = info.sale_order,
                    OEMcustomer = info.OEMcustomer,
                    plan_qty = info.plan_qty,
                    target_qty = info.target_qty,
                    warnning_qty = info.warnning_qty,
                    create_date = DateTime.Now,
                    create_user = model.UserName,
                    plan_date = info.plan_date ?? DateTime.Now,
                    finish_time = info.finish_time,
                    Order_Type = info.Order_Type,
                    mod_color = "",
                    busbar_type = "",
                    cell_type = "",
                    cell_qty = "",
                    mod_type = "",
                    customer = info.customer,
                    good_product_grade = info.GoodProductGrade,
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
                    Remark=info.Remark
                };
                
                // The signed record copies identity, quantity and customer fields from the info
                // row. plan_date falls back to the current time when null, wo_status starts as
                // "O", sn_qty and pack_qty start at zero, and the remaining text fields are blank.
                // A result of zero or less counts as a failed insert.
                if (_workOrderRepository.AddWorkOrder(wo_mfg) <= 0)
                {
                    return Lang.KH2(131882L, "插入工单失败");
                }
            }
            catch (Exception exception)
            {
                // Logged and turned into the generic message. Nothing is rolled back here because
                // this method opened no transaction.
                _logger.LogError(exception, exception.Message + "--" + exception.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }

            return result;
        }
    }
}
