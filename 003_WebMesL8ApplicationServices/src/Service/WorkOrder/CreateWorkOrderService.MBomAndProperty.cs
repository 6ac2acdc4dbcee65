/*
 * Keeps a work order's manufacturing BOM (config_bom_mfg rows) and its properties in line with
 * what a caller submits, and reverses a recorded material return. SaveMBom compares the submitted
 * list with a snapshot of the current rows. It inserts parts that are missing, built from the
 * matching EBom, and deletes parts that are no longer listed unless a station binding still holds
 * them. The property methods read master rows from WoAttributeData first and fall back to the work
 * order's own columns. Saving replaces those rows and the columns together. Most write methods
 * return an empty string on success and a message otherwise, while the read methods return empty
 * lists for blank input.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// Returns "" when every change succeeds, otherwise one message per failed material joined
        /// with commas. Each material is handled on its own, so one failure never stops the rest of
        /// the loop.
        /// </summary>
        public string SaveMBom(SaveMBomModel model)
        {
            if (string.IsNullOrEmpty(model.WorkOrder))
            {
                return Lang.KH2(20186, "请先选择工单");
            }
            // A snapshot of the work order's current rows, taken before any change; both the
            // additions and the removals below are computed from it.
            var mBomList = _cfgBomMfgRepository.GetBomMfgByWo(model.WorkOrder);
            // Materialised once because it is scanned repeatedly by Any; a null BomList throws
            // here.
            var bomList = model.BomList.ToList();

            // An empty submitted list means "remove everything": e.g. 3 existing rows with one
            // still bound to a station gives 2 deletions and one message.
            if (!bomList.Any())
            {
                var errList = new List<string>();
                //更新生产Bom
                foreach (var mBom in mBomList)
                {
                    try
                    {
                        // One transaction per material, so deletions already committed stay even
                        // if a later material fails; every path below either commits or rolls back
                        // before moving on.
                        _unitOfWork.BeginTran();
                        var condition = new UniqueEBomLot()
                        {
                            WorkOrder = mBom.workorder,
                            ProductCode = mBom.product_code,
                            BomPartNbr = mBom.bom_part_nbr,
                        };
                        // Re-checked against the database by work order, product code and part
                        // number, because the snapshot may be stale.
                        var isExist = _cfgBomMfgRepository.GetBomMfgList(condition).Any();
                        if (!isExist)
                        {
                            // A failed check rolls back this material's transaction and skips to
                            // the next material.
                            errList.Add(Lang.KH2(130484, "【材料编码：【{0}】】材料不存在，无法删除", mBom.bom_part_nbr));
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                        //已绑定过站的不可删除
                        if (_cfgBomMfgRepository.GetWks_Components(mBom.workorder, mBom.bom_part_nbr).Any())
                        {
                            errList.Add("材料:【" + mBom.bom_part_nbr + "】已绑定过站机台，请先解除绑定");
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                        // The delete is keyed on work order and part number only, not product
                        // code.
                        var deleteResult = _cfgBomMfgRepository.DeleteBomMfg(mBom.workorder, mBom.bom_part_nbr);
                        if (!deleteResult)
                        {
                            errList.Add(Lang.KH2(130327, "【材料编码：【{0}】】删除失败", mBom.bom_part_nbr));
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                        _unitOfWork.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        // Logged, reported for this material and rolled back; the loop then
                        // continues with the next material.
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errList.Add(Lang.KH2(130329, "【材料编码：【{0}】】执行异常", mBom.bom_part_nbr));
                        _unitOfWork.RollBackTran();
                    }
                }

                // An empty errList joins to "", which callers treat as success.
                return string.Join(",", errList);
            }
            else
            {
                var errList = new List<string>();
                //变更生产Bom
                var addBomList = bomList.Select(
                     x => new
                     {
                         AddModel = x,
                         IsNotExist = !mBomList.Any(y => y.bom_part_nbr == x.BomPartNbr),
                     }
                    ).Where(x => x.IsNotExist).Select(x => x.AddModel).ToList();

                //新增生产Bom
                foreach (var addMBomModel in addBomList)
                {
                    try
                    {
                        // Only the first validation error is reported for each rejected entry.
                        var result = new OperateMBomValidator().Validate(addMBomModel);
                        if (!result.IsValid)
                        {
                            errList.Add(Lang.KH2(130476, "【新增】【材料编码：【{0}】】【{1}】", addMBomModel.BomPartNbr, result.Errors[0].ErrorMessage));
                            continue;
                        }
                        var condition = new UniqueEBomLot()
                        {
                            WorkOrder = addMBomModel.WorkOrder,
                            ProductCode = addMBomModel.ProductCode,
                            BomPartNbr = addMBomModel.BomPartNbr,
                        };
                        // Guards against a row that exists in the database though not in the
                        // snapshot, for example one added concurrently.
                        var isExist = _cfgBomMfgRepository.GetBomMfgList(condition).Any();
                        if (isExist)
                        {
                            errList.Add(Lang.KH2(130480, "【新增】【材料编码：【{0}】】材料已存在，无法新增", addMBomModel.BomPartNbr));
                            continue;
                        }
                        // The product's EBom supplies most column values; when several rows match,
                        // the first one is used.
                        var bomList1 = _cfgBomRepository.GetUniqueList(addMBomModel.ProductCode, addMBomModel.BomPartNbr);
                        if (!bomList1.Any())
                        {
                            errList.Add(Lang.KH2(130477, "【新增】【材料编码：【{0}】】Ebom不存在，无法新增", addMBomModel.BomPartNbr));
                            continue;
                        }
                        var ebom = bomList1.FirstOrDefault();

                        // Work order, process code and real quantity come from the submitted
                        // entry; orig_batch_nbr is filled with the submitted part number; every
                        // other column is copied from the EBom row.
                        var mbomModel = new config_bom_mfg
                        {
                            workorder = addMBomModel.WorkOrder,
                            process_code = addMBomModel.ProcessCode,
                            real_nbr = (decimal)addMBomModel.RealNum,
                            orig_batch_nbr = addMBomModel.BomPartNbr,
                            product_code = ebom.product_code,
                            bom_id = ebom.bom_id,
                            bom_part_nbr = ebom.bom_part_nbr,
                            is_primary = ebom.is_primary,
                            primary_part = ebom.primary_part,
                            serial_requirement = ebom.serial_requirement,
                            uom = ebom.uom,
                            part_type = ebom.part_type,
                            part_type_desc = ebom.part_type_desc,
                            lost_ratio = ebom.lost_ratio,
                            gluetype = ebom.gluetype

                        };
                        // A count of zero or less counts as a failed insert. No BeginTran is
                        // issued around additions, unlike the removals.
                        var insertResult = _cfgBomMfgRepository.AddBomMfg(mbomModel);
                        if (insertResult <= 0)
                        {
                            errList.Add(Lang.KH2(130479, "【新增】【材料编码：【{0}】】插入失败", addMBomModel.BomPartNbr));
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errList.Add(Lang.KH2(130478, "【新增】【材料编码：【{0}】】执行异常", addMBomModel.BomPartNbr));
                    }
                }

                //移除生产Bom
                var removeMBomList = mBomList.Select(
                    x => new
                    {
                        MBom = x,
                        IsNotExist = !bomList.Any(y => x.bom_part_nbr == y.BomPartNbr)
                    }
                    ).Where(x => x.IsNotExist).Select(x => x.MBom).ToList();

                foreach (var mBom in removeMBomList)
                {
                    try
                    {
                        // Same per-material transaction, existence check, binding check and delete
                        // as the empty-list branch, with messages tagged for deletion.
                        _unitOfWork.BeginTran();
                        var condition = new UniqueEBomLot()
                        {
                            WorkOrder = mBom.workorder,
                            ProductCode = mBom.product_code,
                            BomPartNbr = mBom.bom_part_nbr,
                        };
                        var isExist = _cfgBomMfgRepository.GetBomMfgList(condition).Any();
                        if (!isExist)
                        {
                            errList.Add(Lang.KH2(130462, "【删除】【材料编码：【{0}】】材料不存在，无法删除", mBom.bom_part_nbr));
                            _unitOfWork.RollBackTran();
                            continue;
                        }

                        //已绑定过站的不可删除
                        var isCanDelete = _cfgBomMfgRepository.GetWks_Components(mBom.workorder, mBom.bom_part_nbr).Any();
                        if (isCanDelete)
                        {
                            errList.Add("材料:【" + mBom.bom_part_nbr + "】已绑定过站机台，请先解除绑定");
                            _unitOfWork.RollBackTran();
                            continue;
                        }

                        var deleteResult = _cfgBomMfgRepository.DeleteBomMfg(mBom.workorder, mBom.bom_part_nbr);
                        if (!deleteResult)
                        {
                            errList.Add(Lang.KH2(130460, "【删除】【材料编码：【{0}】】删除失败", mBom.bom_part_nbr));
                            _unitOfWork.RollBackTran();
                            continue;
                        }
                        _unitOfWork.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                        errList.Add(Lang.KH2(130461, "【删除】【材料编码：【{0}】】执行异常", mBom.bom_part_nbr));
                        _unitOfWork.RollBackTran();
                    }
                }
                return string.Join(",", errList);
            }
        }

        /// <summary>
        /// Reverses a material return identified by backNum. Each batch row gets back_qty reduced,
        /// surplus_qty raised and used_qty reduced by BackQty: with BackQty 5 and values 12, 3 and
        /// 20, they become 7, 8 and 15. Each pack lot gets back_qty reduced and lot_qty_remaining
        /// raised by the same amount. ISNULL treats missing values as 0.
        /// </summary>
        public void MaterialBackRollBack(List<BackOrigMaterialList> batchBackList, List<BackLotMaterialList> zpBackList, string backNum, string workorder)
        {
            StringBuilder BatchBackSqls = new StringBuilder();
            StringBuilder ZPBackSqls = new StringBuilder();


            foreach (var item in batchBackList)
            {
                // If a conversion throws, it does so while statements are being built, before the
                // transaction block runs.
                var BatchBackqty = Convert.ToDouble(item.BackQty);
                var origId = Convert.ToInt64(item.OrigId);


                // Quantities and Id go into the text unquoted as numbers; the lot and work order
                // values go in as quoted literals with single quotes doubled.
                string BatchBacksql = string.Format(
@"  UPDATE mes_main.dbo.batches_OriginBatches SET back_qty = ISNULL(back_qty, 0) - {0},surplus_qty = ISNULL(surplus_qty, 0) + {1} ,used_qty =ISNULL(used_qty, 0) - {2} where orig_batch_nbr = '{3}' " +
                        "and Id = {4} and workorder = '{5}';", BatchBackqty, BatchBackqty, BatchBackqty, item.OrigLot?.Replace("'", "''"), origId, workorder?.Replace("'", "''"));
                // All batch updates are concatenated into one batch of statements separated by
                // semicolons.
                BatchBackSqls.Append(BatchBacksql);
            }
            foreach (var item in zpBackList)
            {
                var Back = Convert.ToDouble(item.BackQty);


                // Pack lots are matched by lot number and work order only.
                string packBacksql = string.Format(@"  UPDATE [mes_main].[dbo].[pack_material_lot] SET back_qty = ISNULL(back_qty, 0) - {0},lot_qty_remaining = ISNULL(lot_qty_remaining, 0) + {1} " +
                        "where lot_nbr = '{2}' and workorder = '{3}' ;", Back, Back, item.LotNbr?.Replace("'", "''"), workorder?.Replace("'", "''"));
                ZPBackSqls.Append(packBacksql);
            }
            // The return records are deleted first, then the quantity updates run, all inside one
            // InTran call.
            _unitOfWork.InTran(() =>
            {
                // The same backNum keys three tables: MaterialBack, BatchMaterialBack and
                // ZPMaterialBack.
                var deleteBackSql = "delete MaterialBack where backNum = '" + backNum?.Replace("'", "''") + "'";
                _cfgBomMfgRepository.ExecuteSql(deleteBackSql);

                var deleteBatchBackSql = "delete BatchMaterialBack where backNum = '" + backNum?.Replace("'", "''") + "'";
                _cfgBomMfgRepository.ExecuteSql(deleteBatchBackSql);

                var deleteLotBackSql = "delete ZPMaterialBack where backNum = '" + backNum?.Replace("'", "''") + "'";
                _cfgBomMfgRepository.ExecuteSql(deleteLotBackSql);

                // An empty builder means the list was empty, so no update statement is sent.
                if (!string.IsNullOrEmpty(BatchBackSqls.ToString()))
                {
                    var result = _cfgBomMfgRepository.ExecuteSql(BatchBackSqls.ToString());
                }
                if (!string.IsNullOrEmpty(ZPBackSqls.ToString()))
                {
                    var result = _cfgBomMfgRepository.ExecuteSql(ZPBackSqls.ToString());
                }
            });

        }


        /// <summary>
        /// Passes straight through to the repository without catching exceptions.
        /// </summary>
        public List<object> GetSaveApply()
        {
            return _cfgBomMfgRepository.GetApply();
        }



        public List<object> GetMaterialCheck()
        {

            return _cfgBomMfgRepository.GetMaterialCheck();
        }




        /// <summary>
        /// Exceptions are logged and swallowed, so the caller gets an empty list and cannot tell a
        /// failure from no data.
        /// </summary>
        public List<object> GetSaveBatchMaterial(string backNum)
        {
            var result = new List<object>();
            try
            {
                result = _cfgBomMfgRepository.GetBatchMaterial(backNum);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Same logging and empty-list behaviour as GetSaveBatchMaterial.
        /// </summary>
        public List<object> GetSaveBatchMaterialcheck(string backNum)
        {
            var result = new List<object>();
            try
            {
                result = _cfgBomMfgRepository.GetBatchMaterialcheck(backNum);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Same logging and empty-list behaviour; origid is passed through unchanged to the
        /// repository.
        /// </summary>
        public List<object> GetSaveLotMaterial(string backNum, string origid)
        {
            var result = new List<object>();
            try
            {
                result = _cfgBomMfgRepository.GetLotMaterial(backNum, origid);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// A null or empty work order returns an empty list without querying; repository errors are
        /// logged and also give an empty list.
        /// </summary>
        public List<config_bom_mfg> GetMBom(string workOrder)
        {
            var result = new List<config_bom_mfg>();

            try
            {
                if (string.IsNullOrEmpty(workOrder))
                    return result;
                result = _cfgBomMfgRepository.GetBomMfgByWo(workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Unlike GetMBom, repository exceptions propagate to the caller.
        /// </summary>
        public List<object> GetMBomMfg(string workOrder)
        {
            var result = new List<object>();
            if (string.IsNullOrEmpty(workOrder))
                return result;
            result = _cfgBomMfgRepository.GetMBomByWo(workOrder);
            return result;
        }
        /// <summary>
        /// Returns Name/Code/Value/Desc objects. The WoAttributeData master rows take precedence;
        /// if there are none, exactly three entries are built from the work order's columns.
        /// </summary>
        public List<object> GetWorkOrderProperty(string workOrder)
        {
            var result = new List<object>();
            if (string.IsNullOrEmpty(workOrder))
            {
                return result;
            }

            // Loaded before it is known whether the fallback path needs it.
            var sourceList = _dfSourceRepository.GetSourceOption();

            //从工单属性表中取属性
            var woDataList = _woAttributeDataRepository.Query<WoAttributeData>("select * from WoAttributeData " +
                "where WorkOrder ='" + workOrder.Replace("'", "''") + "' " +
                "and IsMaster=1").ToArray();
            // When any master rows exist, they are returned as stored and the work order columns
            // are not consulted.
            if (woDataList.Count() > 0)
            {
                foreach (var item in woDataList)
                {
                    result.Add(new
                    {
                        Name = item.Description,
                        Code = item.Code,
                        Value = item.Value,
                        Desc = item.ValueDesc
                    });
                }
                return result;
            }

            // An unknown work order returns an empty list.
            var workOrderList = _workOrderRepository.GetWoListByWorkOrder(workOrder);
            if (!workOrderList.Any())
            {
                return result;
            }
            var workOrderData = workOrderList.FirstOrDefault();

            // A column value is shown only when it matches an option in the named group. With no
            // match, both Value and Desc are null even if the column itself holds a value.
            var modColor = sourceList.Find(x => x.source_value == workOrderData.mod_color && x.source_group_name == "MOD_COLOR");
            var modColorDetail = new
            {
                Name = "组件颜色",
                Code = "MOD_COLOR",
                Value = modColor?.source_value,
                Desc = modColor?.source_desc
            };
            result.Add(modColorDetail);

            var crysType = sourceList.Find(x => x.source_value == workOrderData.crys_type && x.source_group_name == "CRYS_TYPE");
            var crysTypeDetail = new
            {
                Name = "晶体类型",
                Code = "CRYS_TYPE",
                Value = crysType?.source_value,
                Desc = crysType?.source_desc
            };
            result.Add(crysTypeDetail);

            var celQty = sourceList.Find(x => x.source_value == workOrderData.cell_qty && x.source_group_name == "CELL_QTY");
            var celQtyDetail = new
            {
                Name = "电池片数量",
                Code = "CELL_QTY",
                Value = celQty?.source_value,
                Desc = celQty?.source_desc
            };
            result.Add(celQtyDetail);
            return result;
        }

        /// <summary>
        /// 得到源批次
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> GetBatchesByMaterial(string workOrder, string material, string lineid)
        {
            var result = new List<object>();
            if (string.IsNullOrEmpty(workOrder) || string.IsNullOrEmpty(material))
            {
                return result;
            }

            result = _originBatchesRepository.GetOriginByMaterialDynamic(workOrder, material);
            // Items are dynamic, so remaining_qty and is_used are set at runtime on whatever
            // objects the repository returns.
            if (Config.AutoTraceMode && result.Count > 0)
            {
                foreach (dynamic item in result)
                {
                    List<pack_material_lot> lots = _packMaterialLotRepository.GetLotNumberList(workOrder, item.orig_batch_nbr);
                    // Sum of lot_qty_remaining across the batch's pack lots: lots holding 40 and
                    // 60 give 100, and no lots gives 0.
                    item.remaining_qty = lots.Sum(x => x.lot_qty_remaining);
                    //掃描整捲后获取识别码列表
                    var barLots = _workOrderInfoRepository.GetBindListByLots(workOrder, lots.Select(x => x.lot_nbr).ToArray(), lineid);
                    // is_used becomes 1 when any bind record exists for these lots on the given
                    // line, and 0 otherwise.
                    if (barLots.Count > 0)
                    {
                        item.is_used = 1;
                    }
                    else
                    {
                        item.is_used = 0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The work order is taken from the first entry, so the whole list is treated as one work
        /// order; a null list throws at Count.
        /// </summary>
        public string SaveWorkOrderProperty(List<WoProperty> list)
        {
            if (list.Count==0)
            {
                return Lang.KH2(131901, $"请维护工单属性");
            }
            if(!_workOrderRepository.GetWoListByWorkOrder(list.First()?.WorkOrder).Any())
            {
                return Lang.KH2(131898, $"工单不存在，无法执行操作");
            }
            // Properties are locked once assembly status rows exist for the work order.
            if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(list.First()?.WorkOrder).Any())
            {
                return Lang.KH2(131899, $"工单已生码，无法操作");
            }
            var model = new WoPropertyModel();

            // The three known codes are copied onto the work order columns; a code missing from
            // the list sets its column to null.
            model.CellQty = list.Find(s => s.Code == "CELL_QTY")?.Value;
            model.CryType= list.Find(s => s.Code == "CRYS_TYPE")?.Value;
            model.WorkOrder= list.First()?.WorkOrder;
            model.ModColor = list.Find(s => s.Code == "MOD_COLOR")?.Value;

            var alist = new List<WoAttributeData>();

            // Every entry, including the three mapped codes, is stored as a master attribute row.
            foreach (var s in list)
            {
                alist.Add(new WoAttributeData()
                {
                    AttributeId = 0,
                    Code = s.Code,
                    Description = s.Name,
                    Value = s.Value,
                    ValueDesc = s.ValueDesc,
                    WorkOrder=model.WorkOrder,
                    CreateUser=string.Empty,
                    CreateTime=DateTime.Now,
                IsMaster = 1});
            }
            var errmsg = string.Empty;
            // Deletes the old master rows, updates the work order columns, then inserts the new
            // rows. On a failure the lambda returns false with errmsg set; on success errmsg stays
            // "".
            _unitOfWork.InTran(() => {
                var sql = $"DELETE from WoAttributeData where WorkOrder='{model.WorkOrder?.Replace("'", "''")}' and IsMaster = 1";
                _woAttributeDataRepository.ExecuteSql(sql);
                if (!_workOrderRepository.UpdateProperty(model))
                {
                    errmsg = Lang.KH2(20812, $"修改工单数据失败");
                    return false;
                }
           
                if (!_woAttributeDataRepository.AddList(alist))
                {
                    errmsg = Lang.KH2(20813, $"属性列表录入失败");
                    return false;
                }
                return true;
            });
            return errmsg;
        }

        /// <summary>
        /// Updates only the work order columns and leaves WoAttributeData untouched. If master rows
        /// exist, GetWorkOrderProperty keeps returning them instead of the new values.
        /// </summary>
        public string SaveWorkOrderProperty(WoPropertyModel model)
        {
            string result = "";

            var validateResult = new WoPropertyModelValidator().Validate(model);
            if (!validateResult.IsValid)
            {
                // Only the first validation error is returned.
                return validateResult.Errors[0].ErrorMessage;
            }
            try
            {
                var isExistWorkOrder = _workOrderRepository.GetWoListByWorkOrder(model.WorkOrder).Any();
                if (!isExistWorkOrder)
                {
                    return Lang.KH2(131898, "工单不存在，无法执行操作");
                }
                var isProduced = _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(model.WorkOrder).Any();
                if (isProduced)
                {
                    return Lang.KH2(131899, "工单已生码，无法操作");
                }

                var updateResult = _workOrderRepository.UpdateProperty(model);
                if (!updateResult)
                {
                    return Lang.KH2(131900, "操作失败");
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Any exception is logged and turned into a generic message.
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// Existence is checked in the work order info table rather than through
        /// _workOrderRepository, and there is no produced-status check here. Returns "" on success.
        /// </summary>
        public string UpdateWorkOrderCodeRule(WoCodeRuleModel model)
        {
            string result = "";

            var validateResult = new WoCodeRuleModelValidator().Validate(model);
            if (!validateResult.IsValid)
            {
                return validateResult.Errors[0].ErrorMessage;
            }
            try
            {
                var isExistWorkOrder = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder).Any();
                if (!isExistWorkOrder)
                {
                    return Lang.KH2(132341, "工单不存在");
                }

                var updateResult = _workOrderInfoRepository.UpdateWoRuleCode(model.WorkOrder, model.CodeRule);
                if (!updateResult)
                {
                    return Lang.KH2(131909, "更新失败");
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }
    }
}
