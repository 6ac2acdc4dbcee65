/*
 * Reconciles the manufacturing BOM rows stored for one work order with a submitted list. It
 * returns the problems it found as one comma-joined string, which is empty when every step
 * succeeded. Rows are keyed by work order, product code and part number. Submitted keys missing
 * from storage are validated and inserted, with most fields copied from the matching engineering
 * BOM entry. Stored keys missing from the submission are deleted unless a station still has the
 * part bound, and each row is handled on its own so one failure does not stop the rest.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Core.CoreUtils;
using WebMes_L8.Domain.Validator.Common;
using WebMes_L8.Core.ExcelUtils;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// Returns a localized prompt when no work order is given. Otherwise per-row errors are
        /// collected rather than thrown, so a partial save can happen and the caller receives the
        /// list of rows that did not go through.
        /// </summary>
        public string SaveMBom(SaveMBomModel model)
        {
            if (string.IsNullOrEmpty(model.WorkOrder)) return Lang.KH("请先选择工单");
            // Loaded once, before any change. Both branches compare against this snapshot, not
            // against rows inserted or deleted during the loops.
            var mBomList = _cfgBomMfgRepository.GetBomMfgByWo(model.WorkOrder); //原始Bom
            var bomList = model.BomList.ToList();    //新的Bom

            // An empty submitted list clears every stored row for the work order. Like the
            // deletion loop below, this branch keeps parts still bound to a station.
            if (!bomList.Any())  //新Bom数据为空 原先数据全部删除
            {
                List<string> errorList = new List<string>();
                foreach (var mBom in mBomList)
                {
                    try
                    {
                        // Each stored row gets its own transaction, so a failure undoes only that
                        // row. Every exit path below either commits or rolls back before the next
                        // iteration opens a new transaction.
                        _unitOfWork.BeginTran();

                        UniqueEBomLot bomLot = new UniqueEBomLot { WorkOrder = mBom.workorder, ProductCode = mBom.product_code, BomPartNbr = mBom.bom_part_nbr };

                        // The row came from the snapshot but is looked up again inside the
                        // transaction, so a row that is no longer found is reported instead of
                        // deleted.
                        var bomExist = _cfgBomMfgRepository.GetBomMfgList(bomLot).Any();

                        if (!bomExist)  //如果不存在，返回错误
                        {
                            errorList.Add(Lang.KH("【材料编码：【{0}】】材料不存在，无法删除", mBom.bom_part_nbr));
                            _unitOfWork.RollBackTran();
                            continue;
                        }

                        // Any station binding for this work order and part blocks the delete, and
                        // the message asks the operator to unbind first.
                        if (_cfgBomMfgRepository.GetWks_Components(mBom.workorder, mBom.bom_part_nbr).Any())
                        {
                            errorList.Add("材料:【" + mBom.bom_part_nbr + "】已绑定过站机台，请先解除绑定");
                            _unitOfWork.RollBackTran();
                            continue;
                        }

                        //执行删除
                        if (!_cfgBomMfgRepository.DeleteBomMfg(mBom.workorder, mBom.bom_part_nbr))
                        {
                            errorList.Add(Lang.KH("【材料编码：【{0}】】删除失败", mBom.bom_part_nbr));
                            _unitOfWork.RollBackTran();
                            continue;
                        }

                        _unitOfWork.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errorList.Add(Lang.KH("【材料编码：【{0}】】执行异常", mBom.bom_part_nbr));
                        _unitOfWork.RollBackTran();
                    }
                }
                // An empty string here means every stored row was removed.
                return string.Join(",", errorList);
            }
            else
            {
                List<string> errorList = new List<string>();
                // Picks submitted rows whose three-part key has no stored match, using
                // case-sensitive string equality. Example: stored A and B, submitted B and C. C
                // goes through this loop, A through the delete loop, and B is left as stored, so a
                // changed quantity or process on an existing key is not written by this method.
                foreach (var bom in bomList.Where(x => (mBomList.Where(m => m.workorder == x.WorkOrder && m.product_code == x.ProductCode && m.bom_part_nbr == x.BomPartNbr).Count() == 0)).ToList())
                {
                    try
                    {
                        //数据非空验证
                        var result = new OperateMBomValidator().Validate(bom);
                        if (!result.IsValid)
                        {
                            // Only the first validation error is reported for each row.
                            errorList.Add(Lang.KH("【新增】【材料编码：【{0}】】【{1}】", bom.BomPartNbr, result.Errors[0].ErrorMessage));
                            continue;
                        }

                        //判断是否存在   
                        UniqueEBomLot bomLot = new UniqueEBomLot
                        {
                            WorkOrder = bom.WorkOrder,
                            ProductCode = bom.ProductCode,
                            BomPartNbr = bom.BomPartNbr
                        };

                        var bomExist = _cfgBomMfgRepository.GetBomMfgList(bomLot).Any();

                        if (bomExist)  //如果存在
                        {
                            errorList.Add(Lang.KH("【新增】【材料编码：【{0}】】材料已存在，无法新增", bom.BomPartNbr));
                            continue;
                        }

                        //如果不存在 新增数据  通过bom 赋值
                        //先取bom表数据  bom不存在返回失败

                        var bomList1 = _cfgBomRepository.GetUniqueList(bom.ProductCode, bom.BomPartNbr);
                        // The part must exist in the engineering BOM for this product, because the
                        // new row's attributes are copied from there.
                        if (bomList1.Count <= 0)
                        {
                            errorList.Add(Lang.KH("【新增】【材料编码：【{0}】】Ebom不存在，无法新增", bom.BomPartNbr));
                            continue;
                        }

                        // If several engineering BOM entries match, the first one supplies the
                        // copied fields.
                        var b = bomList1.FirstOrDefault();
                        // Work order, process and quantity come from the submission, and the rest
                        // come from the engineering BOM entry. The original batch number starts
                        // out as the submitted part number.
                        config_bom_mfg cfgBomMfg = new config_bom_mfg
                        {
                            workorder = bom.WorkOrder,
                            product_code = b.product_code,
                            process_code = bom.ProcessCode,
                            bom_id = b.bom_id,
                            bom_part_nbr = b.bom_part_nbr,
                            real_nbr = Convert.ToDecimal(bom.RealNum),
                            is_primary = b.is_primary,
                            primary_part = b.primary_part,
                            serial_requirement = b.serial_requirement,
                            uom = b.uom,
                            part_type = b.part_type,
                            part_type_desc = b.part_type_desc,
                            lost_ratio = b.lost_ratio,
                            orig_batch_nbr = bom.BomPartNbr,
                            gluetype = b.gluetype


                        };
                        var result1 = _cfgBomMfgRepository.AddBomMfg(cfgBomMfg);
                        // An insert count of zero or less is treated as a failure for this row.
                        if (result1 <= 0)
                        {
                            errorList.Add(Lang.KH("【新增】【材料编码：【{0}】】插入失败", bom.BomPartNbr));
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed quantity conversion or a repository error lands here. It is
                        // reported for this row only, and the loop continues with the next
                        // submitted row.
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errorList.Add(Lang.KH("【新增】【材料编码：【{0}】】执行异常", bom.BomPartNbr));
                    }
                }
                // Stored rows whose key is absent from the submission are removed with the same
                // recheck, binding check and per-row transaction as the empty-list branch.
                foreach (var bomMfg in mBomList.Where(m => (bomList.Where(x => x.WorkOrder == m.workorder && x.ProductCode == m.product_code && x.BomPartNbr == m.bom_part_nbr).Count() == 0)).ToList())
                {
                    try
                    {
                        _unitOfWork.BeginTran();
                        UniqueEBomLot bomLot = new UniqueEBomLot
                        {
                            WorkOrder = bomMfg.workorder,
                            ProductCode = bomMfg.product_code,
                            BomPartNbr = bomMfg.bom_part_nbr
                        };
                        var bomExist = _cfgBomMfgRepository.GetBomMfgList(bomLot).Any();

                        if (!bomExist)  //如果不存在，返回错误
                        {
                            errorList.Add(Lang.KH("【删除】【材料编码：【{0}】】材料不存在，无法删除", bomMfg.bom_part_nbr));
                            _unitOfWork.RollBackTran();
                            continue;
                        }

                        if (_cfgBomMfgRepository.GetWks_Components(bomMfg.workorder, bomMfg.bom_part_nbr).Any())
                        {
                            errorList.Add("材料:【" + bomMfg.bom_part_nbr + "】已绑定过站机台，请先解除绑定");
                            _unitOfWork.RollBackTran();
                            continue;
                        }

                        //执行删除
                        if (!_cfgBomMfgRepository.DeleteBomMfg(bomMfg.workorder, bomMfg.bom_part_nbr))
                        {

                            errorList.Add(Lang.KH("【删除】【材料编码：【{0}】】删除失败", bomMfg.bom_part_nbr));
                            _unitOfWork.RollBackTran();
                            continue;
                        }

                        _unitOfWork.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errorList.Add(Lang.KH("【删除】【材料编码：【{0}】】执行异常", bomMfg.bom_part_nbr));
                        _unitOfWork.RollBackTran();
                    }

                }
                // Messages from additions and deletions carry their action tag and are joined into
                // one string, additions first.
                return string.Join(",", errorList);
            }
        }
    }
}
