/*
 * Copies an existing work order into a new one inside a single database transaction. After
 * validating the request, it rejects a work-order number that already exists. When a sale order is
 * given, it also rejects a planned quantity that would push that sale order past its total. It
 * then inserts the new work-order row and a log row, and copies the old order's gear settings,
 * packing conditions, manufacturing BOM rows and nameplate grade parameters, each re-keyed to the
 * new work-order number. Any failed insert or duplicate rolls everything back and returns a
 * message, while the empty string means success.
 */
using System;
using System.Linq;
using Apewer.Source;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Core.Enum;
using WebMes_L8.Core.Tool.Xss;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IInventory;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IOrderManage;
using WebMes_L8.Infrastructure.Interfaces.ISetup;
using WebMes_L8.Infrastructure.Repositories.L8;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// Returns an empty string on success; every failure path instead returns a non-empty
        /// message, either the first validation error or a text from Lang.KH2, so callers must test
        /// for emptiness rather than expect an exception.
        /// </summary>
        public string CopyWorkOrder(CopyWorkOrderModelNew model)
        {
            // Stays empty unless the catch block sets it, which makes the final return report
            // success exactly when no exception occurred.
            string backType = "";
            // Validation runs before the transaction and outside the try, so an invalid model
            // never opens a transaction, and an exception thrown here reaches the caller unlogged.
            ValidationResult validatorResult = new CopyWorkOrderModelValidator().Validate(model);

            if (!validatorResult.IsValid)
            {
                // Only the first error is reported even when several rules fail.
                return validatorResult.Errors[0].ErrorMessage;
            }

            try
            {
                // Every early return below calls RollBackTran before leaving, so rows inserted
                // earlier in this call are not kept when a later step fails.
                _unitOfWork.BeginTran();
                // The new number is checked against existing work orders; any match aborts the
                // copy.
                var workOrder = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder);
                if (workOrder.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130310, "工单已存在，无法新增");
                }

                // Only an exact empty string skips the sale-order checks; any other value, null
                // included, goes through the lookup.
                if (model.SaleOrder != "")
                {
                    var orderInfos = _orderDataRepository.GetOrderDataForCheck(model.SaleOrder);
                    if (!orderInfos.Any())
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130302, "订单不存在，无法新增");
                    }

                    var orderInfo = orderInfos.FirstOrDefault();
                    // The sum of plan quantities already booked against the sale order is added to
                    // this order's PlanQty. With 800 booked and TotalNum 1000, a PlanQty of 200
                    // gives 1000 and passes, because the test is strictly greater, while 300 gives
                    // 1100 and is rejected.
                    var totalQty = _workOrderInfoRepository.GetTotalCountBySaleOrder(model.SaleOrder);
                    if (totalQty + model.PlanQty > orderInfo!.TotalNum)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(130829, "数量超过订单总数，无法新增");
                    }
                }
               
                // Authorized_state starts false for the copy, and create_date is stored as
                // formatted text while FinalOperatingTime keeps the DateTime value.
                var workOrderInfo = new New_WorkOrder_info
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
                    customer=model.Customer,
                    GoodProductGrade=model.GoodProductGrade,
                    IsFootGuard = model.IsFootGuard,
                    Remark=model.Remark,
                    seriallength=model.SerialLength
                    
                };
                // The insert result is treated as an affected-row count, so zero or a negative
                // value counts as failure.
                var updateWorkOrderInfoNum = _workOrderInfoRepository.AddWorkOrderInfo(workOrderInfo);
                if (updateWorkOrderInfoNum <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131866, "工单复制失败");
                }
                
                // The log row records the same header values as the new work order, without the
                // grade, remark, serial-length and foot-guard fields.
                var workOrderLog = new New_WorkOrder_Log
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
                    ProcessGroupId = model.ProcessGroupId.ToString()
                };
                var updateLogNum = _workOrderLogRepository.AddWorkOrderLog(workOrderLog);
                if (updateLogNum <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131865, "新增日志失败");
                }

                // Copied child rows are read from OldWorkOrder but written under model.WorkOrder,
                // so the old order's data is left untouched.
                var normalGears = _normalGearRepository.GetNormalGearByWo(model.OldWorkOrder);
                if (normalGears.Any())
                {
                    foreach (var normalGear in normalGears)
                    {
                        // Gear, limits, option and manager data come from the source row, while
                        // creation time and user are reset to this call.
                        var insertNormalGear = new NormalGear
                        {
                            WorkOrder = model.WorkOrder,
                            Gear = normalGear.Gear,
                            Max = normalGear.Max,
                            Min = normalGear.Min,
                            OptionId = normalGear.OptionId,
                            Type = normalGear.Type,
                            CreateTime = DateTime.Now,
                            CreateUser = model.UserName,
                            ManagerId = normalGear.ManagerId,
                            ManagerData = normalGear.ManagerData
                        };
                        var pdNormalGearNum = _normalGearRepository.AddNormalGear(insertNormalGear);
                        if (pdNormalGearNum <= 0)
                        {
                            _unitOfWork.RollBackTran();
                            // The failing source row is serialized to JSON and passed with the
                            // message so the caller can see which setting could not be copied.
                            return Lang.KH2(131867, "设定【{0}】复制失败", JsonConvert.SerializeObject(normalGear));
                        }
                    }
                }

                // Packing check flags are copied one to one, with only the update timestamp and
                // user replaced.
                var woPackConditionList = _woPackConditionRepository.GetWoPackCondition(model.OldWorkOrder);
                if (woPackConditionList.Any())
                {
                    foreach (var woPackConditionInfo in woPackConditionList)
                    {
                        var insertWoPackCondition = new WoPackCondition
                        {
                            WorkOrder = model.WorkOrder,
                            CheckProduct = woPackConditionInfo.CheckProduct,
                            CheckColor = woPackConditionInfo.CheckColor,
                            CheckJboxWireLength = woPackConditionInfo.CheckJboxWireLength,
                            CheckGlassThickness = woPackConditionInfo.CheckGlassThickness,
                            CheckPower = woPackConditionInfo.CheckPower,
                            CheckCurrent = woPackConditionInfo.CheckCurrent,
                            CheckGrade = woPackConditionInfo.CheckGrade,
                            CheckSo = woPackConditionInfo.CheckSo,
                            CheckCellColor = woPackConditionInfo.CheckCellColor,
                            LastUpdateTime = DateTime.Now,
                            LastUpdateUser = model.UserName
                        };
                        var woPackConditionNum = _woPackConditionRepository.AddWoPackCondition(insertWoPackCondition);
                        if (woPackConditionNum <= 0)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(131868, "包装设定复制失败");
                        }
                    }
                }
              
                //取出MBom
                var cfgBomMfgList = _cfgBomMfgRepository.GetBomMfgByWo(model.OldWorkOrder);
                // Each source BOM row is projected lazily into a new config_bom_mfg for the new
                // work order and inserted immediately. An empty list simply inserts nothing, which
                // is why no Any() guard is needed here.
                foreach (var insertCfgBomMfg in cfgBomMfgList.Select(cfgBomMfg => new config_bom_mfg
                {
                    workorder = model.WorkOrder,
                    process_code = cfgBomMfg.process_code,
                    real_nbr = cfgBomMfg.real_nbr,
                    orig_batch_nbr = cfgBomMfg.orig_batch_nbr,
                    product_code = cfgBomMfg.product_code,
                    bom_id = cfgBomMfg.bom_id,
                    bom_part_nbr = cfgBomMfg.bom_part_nbr,
                    is_primary = cfgBomMfg.is_primary,
                    primary_part = cfgBomMfg.primary_part,
                    serial_requirement = cfgBomMfg.serial_requirement,
                    uom = cfgBomMfg.uom,
                    part_type = cfgBomMfg.part_type,
                    part_type_desc = cfgBomMfg.part_type_desc,
                    lost_ratio = cfgBomMfg.lost_ratio
                }))
                {
                    var insertCfgBomMfgNum = _cfgBomMfgRepository.AddBomMfg(insertCfgBomMfg);
                    if (insertCfgBomMfgNum <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131869, "MBom复制失败");
                    }
                }
                // Nameplate parameters are copied last, so a duplicate found here still undoes
                // everything inserted above.
                var nameplates = _cfgBomMfgRepository.GetNameplateByWo(model.OldWorkOrder);
                foreach (var nameplate in nameplates)
                {
                    // Looks for an existing nameplate row on the new work order with the same
                    // power grade, current grade, family code and product code. Any hit aborts the
                    // copy instead of creating a second row for that combination.
                    var productGradeConfig = _cfgBomMfgRepository.GetNameplateByWoGrade(
                        model.WorkOrder,
                        nameplate.power_grade,
                        nameplate.current_grade,
                        nameplate.family_code,
                        nameplate.product_code);
                    if (productGradeConfig.Count>0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131870, "铭牌参数复制失败,存在重复数据");
                    }

                    // Electrical values and reserved fields are taken from the source row,
                    // NotacoriaCode is set to an empty string, and both timestamps use the time of
                    // the copy.
                    NameplatePowerGradeConfig insertNameplatePowerGradeConfig = new()
                    {
                        workorder = model.WorkOrder,
                        power_grade = nameplate.power_grade,
                        product_code = nameplate.product_code,
                        family_code = nameplate.family_code,
                        current_grade = nameplate.current_grade,
                        vmp = nameplate.vmp,
                        voc = nameplate.voc,
                        isc = nameplate.isc,
                        imp = nameplate.imp,
                        reserved1 = nameplate.reserved1,
                        reserved2 = nameplate.reserved2,
                        reserved3 = nameplate.reserved3,
                        reserved4 = nameplate.reserved4,
                        CreatTime = DateTime.Now,
                        LastUpdateTime = DateTime.Now,
                        NotacoriaCode = "",
                        final_grade =nameplate.final_grade
                    };
                    // Unlike the other inserts, AddNamePlate reports success as a bool rather than
                    // a row count.
                    var nameplatePowerGradeConfigNum = _cfgBomMfgRepository.AddNamePlate(insertNameplatePowerGradeConfig);
                    if (!nameplatePowerGradeConfigNum)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131871, "铭牌参数复制失败");
                    }
                }
                // Commit is reached only after every insert above has succeeded.
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // The exception and its stack trace are logged before rolling back, so the caller
                // receives only a generic message while the details stay in the log.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                _unitOfWork.RollBackTran();
                backType = Lang.KH2(130666, "执行异常");
            }
            // Holds either the empty success value or the exception message set in the catch
            // block.
            return backType;
        }
    }
}
