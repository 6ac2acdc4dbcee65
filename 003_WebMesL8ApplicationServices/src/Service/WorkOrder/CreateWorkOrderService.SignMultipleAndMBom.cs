/*
 * Signs selected work orders by copying each one's info record into a new wo_mfg row, and adds or
 * removes per-work-order material rows (config_bom_mfg) built from the product's EBOM. Each public
 * method loops over the submitted items and gathers failure messages into a list, then joins them
 * with commas, so an empty string means every item succeeded. SignWorkOrderMultiple and DeleteMBom
 * open, commit or roll back a separate transaction per item on the shared _unitOfWork, while
 * AddMBom inserts without one. During signing, a missing, already-coded, already-signed or
 * failed-insert order stops the whole loop, but an exception only skips that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// 签核工单
        /// </summary>
        public string SignWorkOrderMultiple(SignWorkOrderMultipleModel model)
        {
            // The whole model is validated before any database work, and only the first error
            // message is returned.
            var validator = new SignWorkOrderMultipleModelValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                //返回第一个失败的数据，保证每次只有一条数据
                return result.Errors[0].ErrorMessage;
            }

            var workOrderList = model.WorkOrder;
            // An empty selection returns the message for key 131883 before any transaction is
            // opened.
            if (!workOrderList.Any()) { return Lang.KH2(131883, "未选择工单"); }
            var resultMsg = new List<string>();
            // Each work order is committed on its own, so orders signed earlier stay committed
            // even when a later order makes the method return early.
            foreach (var item in workOrderList)
            {
                // The finally block below pauses 500 ms after every work order, including the ones
                // that return early, so signing ten orders takes at least five seconds.
                try
                {
                    // A transaction is opened before the lookups, so every exit path below must
                    // either roll back or commit.
                    _unitOfWork.BeginTran();
                    var newWos =_workOrderInfoRepository.GetWorkOrderInfoByWo(item);
                    // An unknown work order ends the whole call: only this order's message is
                    // returned, and the list built so far is not included.
                    if (!newWos.Any())
                    {
                        resultMsg.Add(Lang.KH2(131884, "【工单：【{0}】】不存在，无法操作", item));
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131884, "【工单：【{0}】】不存在，无法操作", item);
                    }

                    // Only the first info record is used when several rows match the work order.
                    var newWo = newWos.FirstOrDefault();
                    // A work order that already has assembly status rows is refused.
                    if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(item).Any())
                    {
                        resultMsg.Add(Lang.KH2(131885, "【工单：【{0}】】已生码，无法操作", item));
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131885, "【工单：【{0}】】已生码，无法操作", item);
                    }

                    // An existing wo_mfg row for this work order means it was already signed, so
                    // this check keeps a second row from being inserted.
                    if (_workOrderRepository.GetWoListByWorkOrder(item).Any())
                    {
                        resultMsg.Add(Lang.KH2(131886, "【工单：【{0}】】已签核，无法签核", item));
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131886, "【工单：【{0}】】已签核，无法签核", item);
                    }
                    // Each of these fields stays an empty string when the matching property code
                    // is absent.
                    string cellQty = "", modifyColor = "", crysType = "";
                    var workOrderProperty = GetWorkOrderProperty(item);
                    // Codes are compared as exact strings. If a code appears more than once, the
                    // later entry overwrites the earlier one.
                    foreach (dynamic wp in workOrderProperty)
                    {
                        if (wp.Code == "CELL_QTY")
                        {
                            cellQty = wp.Value;
                            continue;
                        }
                        if (wp.Code == "MOD_COLOR")
                        {
                            modifyColor = wp.Value;
                            continue;
                        }
                        if (wp.Code == "CRYS_TYPE")
                        {
                            crysType = wp.Value;
                        }
                    }
                    //新建工单
                    var wo = new wo_mfg()
                    {
                        workorder = item,
                        area_code = newWo.area_code,
                        product_code = newWo.product_code,
                        workorder_type = newWo.workorder_type,
                        sale_order = newWo.sale_order,
                        OEMcustomer = newWo.OEMcustomer,
                        plan_qty = newWo.plan_qty,
                        target_qty = newWo.target_qty,
                        warnning_qty = newWo.warnning_qty,
                        create_date = DateTime.Now,
                        create_user = model.UserName,
                        plan_date = newWo.plan_date ?? DateTime.Now,
                        finish_time = newWo.finish_time,
                        Order_Type = newWo.Order_Type,
                        mod_color = modifyColor,
                        busbar_type = "",
                        cell_type = "",
                        cell_qty = cellQty,
                        crys_type = crysType,
                        mod_type = "",
                        customer = newWo.customer,
                        good_product_grade = newWo.GoodProductGrade,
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
                        Remark = newWo.Remark,
                        seriallength = newWo.seriallength,
                        ERPWork = newWo.ERPWork
                    };
                     // The new row copies the order data from the info record, uses the current
                     // time when plan_date is null, and sets status "O". Counts and thresholds
                     // start at zero and the remaining text fields are empty. A return value of
                     // zero or less is treated as a failed insert and ends the call.
                     if (_workOrderRepository.AddWorkOrder(wo) <= 0)
                    {
                        resultMsg.Add(Lang.KH2(131887, "【工单：【{0}】】插入失败", item));
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131887, "【工单：【{0}】】插入失败", item);
                    }
                     // The commit runs only after the insert has succeeded.
                     _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    // Unlike the checks above, an exception is logged and rolled back, and the
                    // loop moves on to the next work order.
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    resultMsg.Add(Lang.KH2(130474, "【工单：【{0}】】执行异常", item));
                    _unitOfWork.RollBackTran();
                }
                finally
                {
                    //多线程的时候睡眠0.5秒
                    Thread.Sleep(500);
                }
            }
            // Only exception messages reach this point, so the result is empty when every work
            // order was signed.
            return string.Join(",", resultMsg);
        }

        /// <summary>
        /// 添加物料
        /// </summary>
        public string AddMBom(MBomModel model)
        {
            // The list is copied once so that the emptiness check and the loop below both work on
            // the same items.
            var mBomList = model.BomList.ToList();
            if (!mBomList.Any())
            {
                return Lang.KH2(131888, "至少选则一个材料");
            }

            var resultMsg = new List<string>();
            // No transaction is used here. Each insert stands on its own, and a failed item only
            // adds a message and moves on to the next.
            foreach (var mBom in mBomList)
            {
                try
                {
                    // A failed validation adds the part number followed by the first error
                    // message.
                    var validator = new OperateMBomValidator();
                    var result = validator.Validate(mBom);
                    if (!result.IsValid)
                    {
                        resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】" + result.Errors[0].ErrorMessage);
                        continue;
                    }

                    var uEBomLot = new UniqueEBomLot()
                    {
                        WorkOrder = mBom.WorkOrder,
                        ProductCode = mBom.ProductCode,
                        BomPartNbr = mBom.BomPartNbr
                    };
                    // An existing row for the same work order, product and part number blocks a
                    // duplicate insert.
                    if (_cfgBomMfgRepository.GetBomMfgList(uEBomLot).Any())
                    {
                        resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】材料已存在，无法新增");
                        continue;
                    }
                    // The EBOM is looked up by product code and part number, and the first match
                    // supplies the copied fields.
                    var boms = _cfgBomRepository.GetUniqueList(mBom.ProductCode, mBom.BomPartNbr);
                    if (!boms.Any())
                    {
                        resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】EBom不存在，无法新增");
                        continue;
                    }
                    var bom = boms.FirstOrDefault();
                    // The work order, process code and real quantity come from the request. All
                    // other fields come from the EBOM row, and orig_batch_nbr is set to the
                    // requested part number.
                    var mfg = new config_bom_mfg()
                    {
                        workorder = mBom.WorkOrder,
                        process_code = mBom.ProcessCode,
                        real_nbr = (decimal)mBom.RealNum,
                        orig_batch_nbr = mBom.BomPartNbr,
                        product_code = bom.product_code,
                        bom_id = bom.bom_id,
                        bom_part_nbr = bom.bom_part_nbr,
                        is_primary = bom.is_primary,
                        primary_part = bom.primary_part,
                        serial_requirement = bom.serial_requirement,
                        uom = bom.uom,
                        part_type = bom.part_type,
                        part_type_desc = bom.part_type_desc,
                        lost_ratio = bom.lost_ratio
                    };

                    // A result of zero or less is recorded as an insert failure. Nothing is rolled
                    // back because no transaction is open.
                    if (_cfgBomMfgRepository.AddBomMfg(mfg) <= 0)
                    {
                        resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】插入失败");
                    }
                  
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】执行异常");
                }
            }
            // The result is empty when every material was added.
            return string.Join(",", resultMsg);//返回执行失败的物料信息
        }

        /// <summary>
        /// 删除物料
        /// </summary>
        public string DeleteMBom(DeleteMBomModel model)
        {
            var mBomList = model.MBomList.ToList();
            if (!mBomList.Any())
            {
                return Lang.KH2(131888, "至少选则一个材料");
            }

            var resultMsg = new List<string>();
            foreach (var mBom in mBomList)
            {
                try
                {
                    // The transaction begins before validation, so each continue path below rolls
                    // back before it moves to the next item.
                    _unitOfWork.BeginTran();
                    var validator = new DeleteMBomValidator();
                    var result = validator.Validate(mBom);
                    if (!result.IsValid)
                    {
                        resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】" + result.Errors[0].ErrorMessage);
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    var uEBomLot = new UniqueEBomLot()
                    {
                        WorkOrder = mBom.WorkOrder,
                        ProductCode = mBom.ProductCode,
                        BomPartNbr = mBom.BomPartNbr
                    };
                    // The existence check uses work order, product code and part number.
                    if (!_cfgBomMfgRepository.GetBomMfgList(uEBomLot).Any())
                    {
                        resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】材料不存在，无法删除");
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    // The delete call is passed only the work order and part number, not the
                    // product code used in the check above.
                    if (!_cfgBomMfgRepository.DeleteBomMfg(mBom.WorkOrder, mBom.BomPartNbr))
                    {
                        resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】删除失败");
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // The commit runs only after the delete reports success.
                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    resultMsg.Add($"【材料编码：{mBom.BomPartNbr}】执行异常");
                    // The rollback comes after the exception is logged, and the loop then moves on
                    // to the next material.
                    _unitOfWork.RollBackTran();
                }
            }
            // The result is empty when every material was deleted.
            return string.Join(",", resultMsg);//返回执行失败的物料信息
        }
    }
}
