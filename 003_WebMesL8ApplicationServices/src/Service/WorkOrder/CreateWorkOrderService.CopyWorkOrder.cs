/*
 * Copies an existing work order (model.OldWorkOrder) into a new work order number
 * (model.WorkOrder) inside one unit-of-work transaction. It validates the request, rejects a
 * duplicate number and any sale-order quantity overrun, then inserts the work order row and a log
 * row. It then clones the old order's gear settings, pack conditions, manufacturing BOM lines and
 * nameplate grade rows under the new number. Every failed check or insert rolls back and returns a
 * localized message, and an exception is logged, rolled back and mapped to a generic message. A
 * commit returns an empty string, so callers read "" as success.
 */
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// Returns "" on success and otherwise a user-facing error text. The new work order's
        /// fields come from the request, while only the child settings are read from the old work
        /// order.
        /// </summary>
        public string CopyWorkOrder(CopyWorkOrderModelNew model)
        {
            string result = "";
            // Validation runs before the transaction opens, so a validation failure needs no
            // rollback. Only the first error message is returned, even when several rules fail.
            CopyWorkOrderModelValidator validator = new CopyWorkOrderModelValidator();
            ValidationResult results = validator.Validate(model);
            if (!results.IsValid)
            {
                return results.Errors[0].ErrorMessage;
            }
            try
            {
                // From here on, every early return calls RollBackTran first, so no path leaves the
                // transaction open.
                _unitOfWork.BeginTran();
                // Any existing row with the target number aborts the copy, so a work order number
                // is never inserted twice by this method.
                var existing = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);
                if (existing.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130310L, "工单已存在，无法新增", Array.Empty<string>());
                }
                // Only an exact empty string skips the sale-order check. Any other value must
                // match an existing order.
                if (model.SaleOrder != "")
                {
                    List<OrderData> details = _orderDataRepository.GetOrderDataForCheck(model.SaleOrder);
                    if (!details.Any())
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130302L, "订单不存在，无法新增", Array.Empty<string>());
                    }
                    OrderData orderData = details.FirstOrDefault();
                    // The sale order's existing count plus the new PlanQty may not exceed TotalNum
                    // of the first matching order row. For example, with TotalNum 1000 and an
                    // existing 800, PlanQty 300 gives 1100 and is rejected, while PlanQty 200
                    // gives exactly 1000 and passes, because the test is strictly greater.
                    if (_workOrderInfoRepository.GetTotalCountBySaleOrder(model.SaleOrder) + model.PlanQty > orderData.TotalNum)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130829L, "数量超过订单总数，无法新增", Array.Empty<string>());
                    }
                }
                // The copy starts with Authorized_state false. create_date is stored as a
                // formatted string, while FinalOperatingTime keeps the DateTime value.
                New_WorkOrder_info entity = new New_WorkOrder_info
                {
                    workorder = model.WorkOrder,
                    area_code = model.AreaCode,
                    product_code = model.ProductCode,
                    workorder_type = model.WorkOrderType,
                    sale_order = model.SaleOrder,
                    OEMcustomer = model.OEMCustomer,
                    plan_qty = model.PlanQty,
                    target_qty = model.TargetQty,
                    warnning_qty = model.WarningQty,
                    create_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    create_user = model.UserName,
                    FinalOperatingTime = DateTime.Now,
                    Authorized_state = false,
                    finish_time = model.FinishDate,
                    Order_Type = model.OrderType,
                    plan_date = model.PlanDate,
                    ProcessGroupId = model.ProcessGroupId.ToString(),
                    customer = model.Customer,
                    GoodProductGrade = model.GoodProductGrade,
                    IsFootGuard = model.IsFootGuard,
                    Remark = model.Remark,
                    seriallength = model.SerialLength
                };
                // A non-positive return from the repository counts as failure. The same convention
                // is used for the log, gear, pack-condition and BOM inserts below.
                if (_workOrderInfoRepository.AddWorkOrderInfo(entity) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131866L, "工单复制失败", Array.Empty<string>());
                }
                // The log row repeats most of the work order fields, but its OEMcustomer is filled
                // from model.Customer rather than model.OEMCustomer. It carries no authorization,
                // grade, remark or serial-length fields.
                New_WorkOrder_Log logData = new New_WorkOrder_Log
                {
                    workorder = model.WorkOrder,
                    area_code = model.AreaCode,
                    product_code = model.ProductCode,
                    workorder_type = model.WorkOrderType,
                    sale_order = model.SaleOrder,
                    OEMcustomer = model.Customer,
                    plan_qty = model.PlanQty,
                    target_qty = model.TargetQty,
                    warnning_qty = model.WarningQty,
                    create_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    create_user = model.UserName,
                    FinalOperatingTime = DateTime.Now,
                    finish_time = model.FinishDate,
                    Order_Type = model.OrderType,
                    plan_date = model.PlanDate,
                    ProcessGroupId = model.ProcessGroupId.ToString(),
                };
                if (_workOrderLogRepository.AddWorkOrderLog(logData) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131865L, "新增日志失败", Array.Empty<string>());
                }
                // Gear settings are looked up by the old work order. Each one is re-keyed to the
                // new number, with its creation time and user reset to now and the requesting
                // user.
                List<NormalGear> normalGears = _normalGearRepository.GetNormalGearByWo(model.OldWorkOrder);
                if (normalGears.Any())
                {
                    foreach (NormalGear gear in normalGears)
                    {
                        NormalGear newNormalGear = new NormalGear
                        {
                            WorkOrder = model.WorkOrder,
                            Gear = gear.Gear,
                            Max = gear.Max,
                            Min = gear.Min,
                            OptionId = gear.OptionId,
                            Type = gear.Type,
                            CreateTime = DateTime.Now,
                            CreateUser = model.UserName,
                            ManagerId = gear.ManagerId,
                            ManagerData = gear.ManagerData
                        };
                        if (_normalGearRepository.AddNormalGear(newNormalGear) <= 0)
                        {
                            _unitOfWork.RollBackTran();
                            // The error message embeds the failing source gear serialized as JSON,
                            // so the user can see which setting could not be copied.
                            return Lang.KH2(131867L, "设定【{0}】复制失败", new string[1] { JsonConvert.SerializeObject(gear) });
                        }
                    }
                }
                // Pack conditions are copied check flag by check flag, and their last-update stamp
                // is set to now and the requesting user.
                List<WoPackCondition> packConditions = _woPackConditionRepository.GetWoPackCondition(model.OldWorkOrder);
                if (packConditions.Any())
                {
                    foreach (WoPackCondition packCondition in packConditions)
                    {
                        WoPackCondition newPackCondition = new WoPackCondition
                        {
                            WorkOrder = model.WorkOrder,
                            CheckProduct = packCondition.CheckProduct,
                            CheckColor = packCondition.CheckColor,
                            CheckJboxWireLength = packCondition.CheckJboxWireLength,
                            CheckGlassThickness = packCondition.CheckGlassThickness,
                            CheckPower = packCondition.CheckPower,
                            CheckCurrent = packCondition.CheckCurrent,
                            CheckGrade = packCondition.CheckGrade,
                            CheckSo = packCondition.CheckSo,
                            CheckCellColor = packCondition.CheckCellColor,
                            LastUpdateTime = DateTime.Now,
                            LastUpdateUser = model.UserName
                        };
                        if (_woPackConditionRepository.AddWoPackCondition(newPackCondition) <= 0)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131868L, "包装设定复制失败", Array.Empty<string>());
                        }
                    }
                }
                // BOM lines are copied field by field under the new work order number. An empty
                // list simply skips the loop.
                List<config_bom_mfg> bomMfgs = _cfgBomMfgRepository.GetBomMfgByWo(model.OldWorkOrder);
                foreach (config_bom_mfg bomMfg in bomMfgs)
                {
                    config_bom_mfg newBomMfg = new config_bom_mfg
                    {
                        workorder = model.WorkOrder,
                        process_code = bomMfg.process_code,
                        real_nbr = bomMfg.real_nbr,
                        orig_batch_nbr = bomMfg.orig_batch_nbr,
                        product_code = bomMfg.product_code,
                        bom_id = bomMfg.bom_id,
                        bom_part_nbr = bomMfg.bom_part_nbr,
                        is_primary = bomMfg.is_primary,
                        primary_part = bomMfg.primary_part,
                        serial_requirement = bomMfg.serial_requirement,
                        uom = bomMfg.uom,
                        part_type = bomMfg.part_type,
                        part_type_desc = bomMfg.part_type_desc,
                        lost_ratio = bomMfg.lost_ratio
                    };
                    if (_cfgBomMfgRepository.AddBomMfg(newBomMfg) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131869L, "MBom复制失败", Array.Empty<string>());
                    }
                }
                // Nameplate rows come back as plain objects and are read through dynamic, so
                // property names resolve only at runtime. A missing member throws, and the catch
                // block below handles it.
                List<object> namePlates = _cfgBomMfgRepository.GetNameplateByWo(model.OldWorkOrder);
                foreach (dynamic namePlate in namePlates)
                {
                    // A row for the new work order with the same power grade, current grade,
                    // family code and product code aborts the whole copy. This keeps that key
                    // combination unique per work order.
                    if (_cfgBomMfgRepository.GetNameplateByWoGrade(model.WorkOrder, namePlate.power_grade, namePlate.current_grade, namePlate.family_code, namePlate.product_code).Count != 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131870L, "铭牌参数复制失败,存在重复数据", Array.Empty<string>());
                    }
                    // Electrical values and reserved fields are carried over from the source row.
                    // NotacoriaCode is blanked, and both timestamps are reset to now.
                    NameplatePowerGradeConfig newNameplate = new NameplatePowerGradeConfig
                    {
                        workorder = model.WorkOrder,
                        power_grade = namePlate.power_grade,
                        product_code = namePlate.product_code,
                        family_code = namePlate.family_code,
                        current_grade = namePlate.current_grade,
                        vmp = namePlate.vmp,
                        voc = namePlate.voc,
                        isc = namePlate.isc,
                        imp = namePlate.imp,
                        reserved1 = namePlate.reserved1,
                        reserved2 = namePlate.reserved2,
                        reserved3 = namePlate.reserved3,
                        reserved4 = namePlate.reserved4,
                        CreatTime = DateTime.Now,
                        LastUpdateTime = DateTime.Now,
                        NotacoriaCode = "",
                        final_grade = namePlate.final_grade
                    };
                    // AddNamePlate reports success as a bool, unlike the count-returning inserts
                    // above.
                    if (!_cfgBomMfgRepository.AddNamePlate(newNameplate))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131871L, "铭牌参数复制失败", Array.Empty<string>());
                    }
                }
                // The commit is reached only after every copy step has succeeded, and result is
                // still "" at this point.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // The full exception and stack trace go to the log, and the caller receives only
                // the generic localized message.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                _unitOfWork.RollBackTran();
                result = Lang.KH2(130666L, "执行异常", Array.Empty<string>());
            }
            // The value is "" after a commit, or the exception message set in the catch block.
            return result;
        }
    }
}
