/*
 * Signs work orders and adds or deletes material (BOM) rows tied to a work order, each method
 * looping over the submitted items and collecting per-item problem messages that are joined with
 * commas into the returned string. SignWorkOrderMultiple and DeleteMBom open a unit-of-work
 * transaction for each item and commit or roll it back before moving to the next one. AddMBom
 * writes each row without a transaction. All three use the repositories and logger shared by the
 * partial class, and the joined string is empty when no item added a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using Microsoft.Extensions.Logging;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Model;
using System.Threading;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        ///     签核工单
        /// </summary>
        public string SignWorkOrderMultiple(SignWorkOrderMultipleModel model)
        {
            // Only the first validation error is returned, and no work order is touched when
            // validation fails.
            var valid = new SignWorkOrderMultipleModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            var wo = model.WorkOrder;

            if (!wo.Any()) return Lang.KH2(131883, @"未选择工单");

            var resultList = new List<string>();

            // Each work order gets its own transaction, and a thrown exception is logged before
            // the loop continues. A missing, coded, already signed or failed-insert order instead
            // returns that one message at once. For orders A, B, C where B is already signed, A
            // stays committed, B is rolled back and C is never processed.
            foreach (var item in wo)
                try
                {
                    _unitOfWork.BeginTran();
                    var workOrderInfoList = _workOrderInfoRepository.GetWorkOrderInfoByWo(item);

                    if (!workOrderInfoList.Any())
                    {
                        resultList.Add(Lang.KH2(131884, @"【工单：【{0}】】不存在，无法操作", item));
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131884, @"【工单：【{0}】】不存在，无法操作", item);
                    }

                    // When several info rows match, only the first supplies the values copied
                    // below.
                    var workOrderInfo = workOrderInfoList.FirstOrDefault();

                    var assemblyStatus = _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(item);

                    // Any assembly status row for the work order blocks signing.
                    if (assemblyStatus.Any())
                    {
                        resultList.Add(Lang.KH2(131885, @"【工单：【{0}】】已生码，无法操作", item));
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131885, @"【工单：【{0}】】已生码，无法操作", item);
                    }

                    var workOrder = _workOrderRepository.GetWoListByWorkOrder(item);

                    // An existing wo_mfg row counts as already signed, which keeps the same order
                    // from being inserted twice.
                    if (workOrder.Any())
                    {
                        resultList.Add(Lang.KH2(131886, @"【工单：【{0}】】已签核，无法签核", item));
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131886, @"【工单：【{0}】】已签核，无法签核", item);
                    }

                    // These stay empty strings when the matching extended property is absent.
                    var cellQty = "";
                    var modColor = "";
                    var crysType = "";
                    var woExtend = GetWorkOrderProperty(item);

                    foreach (var obj in woExtend)
                    {
                        // If a code appears more than once, the last matching entry wins.
                        if (obj.Code == "CELL_QTY")
                            cellQty = obj.Value;
                        else if (obj.Code == "MOD_COLOR")
                            modColor = obj.Value;
                        else if (obj.Code == "CRYS_TYPE") crysType = obj.Value;
                    }

                    // Base fields are copied from the work order info, and a missing plan_date
                    // falls back to the current time. The new row starts with status "O", zero
                    // counters, the signing user as creator and blank strings for the fields not
                    // taken from extended properties.
                    var newWorkOrder = new wo_mfg
                    {
                        workorder = item,
                        area_code = workOrderInfo.area_code,
                        product_code = workOrderInfo.product_code,
                        workorder_type = workOrderInfo.workorder_type,
                        sale_order = workOrderInfo.sale_order,
                        OEMcustomer = workOrderInfo.OEMcustomer,
                        plan_qty = workOrderInfo.plan_qty,
                        target_qty = workOrderInfo.target_qty,
                        warnning_qty = workOrderInfo.warnning_qty,
                        plan_date = workOrderInfo.plan_date ?? DateTime.Now,
                        create_date = DateTime.Now,
                        finish_time = workOrderInfo.finish_time,
                        Order_Type = workOrderInfo.Order_Type,
                        mod_color = modColor, //新版工单扩展属性字段
                        busbar_type = "", //新版工单扩展属性字段
                        cell_type = "", //新版工单扩展属性字段
                        cell_qty = cellQty, //新版工单扩展属性字段
                        crys_type = crysType, //新版工单扩展属性字段
                        mod_type = "", //新版工单扩展属性字段
                        customer = workOrderInfo.customer,
                        good_product_grade = workOrderInfo.GoodProductGrade,
                        power_grade_group_id = 0,
                        wo_status = "O",
                        create_user = model.UserName,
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
                        Remark = workOrderInfo.Remark,
                        seriallength = workOrderInfo.seriallength,
                        ERPWork = workOrderInfo.ERPWork
                    };

                    // A returned count of zero or less is treated as a failed insert.
                    if (_workOrderRepository.AddWorkOrder(newWorkOrder) <= 0)
                    {
                        resultList.Add(Lang.KH2(131887, @"【工单：【{0}】】插入失败", item));
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131887, @"【工单：【{0}】】插入失败", item);
                    }

                    // The commit is reached only after every check has passed and the insert has
                    // succeeded.
                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $@"{ex.Message}--{ex.StackTrace}");
                    resultList.Add(Lang.KH2(130474, @"【工单：【{0}】】执行异常", item));
                    // After an exception, the transaction is rolled back and the loop moves on to
                    // the next work order.
                    _unitOfWork.RollBackTran();
                }
                finally
                {
                    // This runs after every work order, including those that return early, so each
                    // one adds a half-second pause.
                    Thread.Sleep(500);
                }

            // Only exception messages reach this point, because every other failure has already
            // returned.
            return string.Join(",", resultList);
        }

        /// <summary>
        ///     新增工单材料
        /// </summary>
        public string AddMBom(MBomModel model)
        {
            // The list is materialised once so that the emptiness check and the loop enumerate the
            // same items.
            var mBoms = model.BomList.ToList();

            if (!mBoms.Any()) return Lang.KH2(131888, @"至少选则一个材料");

            var resultList = new List<string>();

            // There is no transaction here, so each material is written independently. Any
            // invalid, duplicate or unmatched item adds a message and the loop continues with the
            // next one.
            foreach (var item in mBoms)
                try
                {
                    var valid = new OperateMBomValidator().Validate(item);
                    if (!valid.IsValid)
                    {
                        resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】" + valid.Errors[0].ErrorMessage);
                        continue;
                    }

                    var param = new UniqueEBomLot
                    {
                        WorkOrder = item.WorkOrder,
                        ProductCode = item.ProductCode,
                        BomPartNbr = item.BomPartNbr
                    };

                    // A material already linked to the same work order, product and part number is
                    // rejected as a duplicate.
                    var cfgBomMfgList = _cfgBomMfgRepository.GetBomMfgList(param);

                    if (cfgBomMfgList.Any())
                    {
                        resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】材料已存在，无法新增");
                        continue;
                    }

                    // The EBom must contain the product and part pair, and its first matching row
                    // supplies the copied attributes.
                    var cfgBomList = _cfgBomRepository.GetUniqueList(item.ProductCode, item.BomPartNbr);

                    if (!cfgBomList.Any())
                    {
                        resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】EBom不存在，无法新增");
                        continue;
                    }

                    var cfgBom = cfgBomList.FirstOrDefault();

                    // orig_batch_nbr keeps the submitted part number, while the remaining part
                    // attributes come from the EBom row. The work order, process code and real
                    // number come from the request.
                    var bomMfg = new config_bom_mfg
                    {
                        workorder = item.WorkOrder,
                        process_code = item.ProcessCode,
                        real_nbr = item.RealNum,
                        orig_batch_nbr = item.BomPartNbr,
                        product_code = cfgBom.product_code,
                        bom_id = cfgBom.bom_id,
                        bom_part_nbr = cfgBom.bom_part_nbr,
                        is_primary = cfgBom.is_primary,
                        primary_part = cfgBom.primary_part,
                        serial_requirement = cfgBom.serial_requirement,
                        uom = cfgBom.uom,
                        part_type = cfgBom.part_type,
                        part_type_desc = cfgBom.part_type_desc,
                        lost_ratio = cfgBom.lost_ratio
                    };

                    // A count of zero or less adds a failure message, but the loop still
                    // continues.
                    if (_cfgBomMfgRepository.AddBomMfg(bomMfg) <= 0) resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】插入失败");
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $@"{ex.Message}--{ex.StackTrace}");
                    resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】执行异常");
                }

            return string.Join(",", resultList);
        }

        /// <summary>
        ///     删除工单材料
        /// </summary>
        public string DeleteMBom(DeleteMBomModel model)
        {
            var mBoms = model.MBomList.ToList();

            if (!mBoms.Any()) return Lang.KH2(131888, @"至少选则一个材料");

            var resultList = new List<string>();

            foreach (var item in mBoms)
                try
                {
                    // The transaction starts before validation, so every continue path below has
                    // to roll it back before moving to the next item.
                    _unitOfWork.BeginTran();
                    //参数校验
                    var valid = new DeleteMBomValidator().Validate(item);
                    if (!valid.IsValid)
                    {
                        resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】" + valid.Errors[0].ErrorMessage);
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    var param = new UniqueEBomLot
                    {
                        WorkOrder = item.WorkOrder,
                        ProductCode = item.ProductCode,
                        BomPartNbr = item.BomPartNbr
                    };
                    // The lookup uses work order, product and part number to confirm that the row
                    // exists before it is deleted.
                    var cfgBomMfgList = _cfgBomMfgRepository.GetBomMfgList(param);

                    if (!cfgBomMfgList.Any())
                    {
                        resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】材料不存在，无法删除");
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    // The delete call receives only the work order and part number, without the
                    // product code used in the lookup above.
                    if (!_cfgBomMfgRepository.DeleteBomMfg(item.WorkOrder, item.BomPartNbr))
                    {
                        resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】删除失败");
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    // The commit happens only after the row has been deleted successfully.
                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $@"{ex.Message}--{ex.StackTrace}");
                    resultList.Add(@"【材料编码：" + item.BomPartNbr + @"】执行异常");
                    // After an exception, this item is rolled back and the remaining materials are
                    // still processed.
                    _unitOfWork.RollBackTran();
                }

            // The result is empty when every material was deleted without a message.
            return string.Join(",", resultList);
        }
    }
}
