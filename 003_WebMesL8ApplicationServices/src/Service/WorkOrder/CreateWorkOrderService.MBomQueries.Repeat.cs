/*
 * Reads bill-of-materials and source-batch data for a work order, and reads or updates the order's
 * property values. Most read methods start with an empty list, return it unchanged on empty input,
 * and otherwise fill it from a repository query. When Config.AutoTraceMode is on, GetMBomMfg and
 * GetBatchesByMaterial add loaded, remaining and usage figures to each dynamic row in place, using
 * the origin-batch, material-lot and binding repositories. Property reads prefer stored master
 * attribute rows and fall back to lookup options matched against the work order's own fields.
 * Saving properties is refused once assembly status rows exist for the order.
 */
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        /// <summary>
        /// 得到工单用料中有批次信息的物料
        /// </summary>
        /// <param name="backNum"></param>
        /// <returns></returns>
        public List<object> GetSaveBatchMaterialcheck(string backNum)
        {
            // Starts as an empty list, so a failing repository call gives an empty result instead
            // of an exception; the error is only logged.
            List<object> result = new List<object>();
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
        /// 得到工单用料清单
        /// </summary>
        /// <param name="backNum">工单</param>
        /// <param name="origid"></param>
        /// <returns></returns>
        public List<object> GetSaveLotMaterial(string backNum, string origid)
        {
            // On any exception the caller gets this empty list and the error is written to the
            // log.
            List<object> result = new List<object>();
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
        /// 得到工单M-Bom
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<config_bom_mfg> GetMBom(string workOrder)
        {
            var result = new List<config_bom_mfg>();
            try
            {
                // A null or empty work order returns the empty list without querying the
                // repository.
                if (string.IsNullOrEmpty(workOrder))
                {
                    return result;
                }

                result = _cfgBomMfgRepository.GetBomMfgByWo(workOrder);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return result;
        }
        /// <summary>
        /// Unlike GetMBom, this method catches no exceptions, so repository errors reach the
        /// caller.
        /// </summary>
        public List<object> GetMBomMfg(string workOrder)
        {

            var result = new List<object>();
            if (string.IsNullOrEmpty(workOrder))
            {
                return result;
            }
            result = _cfgBomMfgRepository.GetMBomByWo(workOrder);
            // Enrichment runs only in auto-trace mode and only when rows exist; each row is
            // dynamic, so the fields set below are bound at runtime.
            if (Config.AutoTraceMode && result.Count > 0)
            {
                foreach (dynamic item in result)
                {
                    // All origin batches recorded for this material on the work order; the three
                    // computed fields below are derived from them.
                    List<batches_OriginBatches> lis = _originBatchesRepository.GetOriginByMaterial(workOrder, item.bom_part_nbr);
                    var lastLoadTime = lis.Max(x => x.CreateDate);
                    // The null-conditional call leaves final_load_time null when no latest load
                    // date is found, for example when the batch list is empty.
                    item.final_load_time = lastLoadTime?.ToString("yyyy-MM-dd HH:mm:ss");
                    // Total issued quantity across the batches, e.g. two batches issuing 100 and
                    // 50 give load_qty 150.
                    item.load_qty = lis.Sum(x => x.originIssue_qty);
                    //计算已上料余量
                    var packIds = _packMaterialLotRepository.GetLotNumberListByBatches(workOrder,
                        lis.Select(x => x.orig_batch_nbr).ToArray());
                    // Sums the remaining quantity of every material lot tied to those batch
                    // numbers, giving how much loaded material is still left.
                    item.remaining_qty = packIds.Sum(x => x.lot_qty_remaining);
                }
            }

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

            // Rows come back as dynamic objects, so remaining_qty and is_used can be attached
            // below.
            result = _originBatchesRepository.GetOriginByMaterialDynamic(workOrder, material);
            if (Config.AutoTraceMode && result.Count > 0)
            {
                foreach (dynamic item in result)
                {
                    // Lots of this origin batch on the work order; their remaining quantities are
                    // summed into remaining_qty.
                    List<pack_material_lot> lots = _packMaterialLotRepository.GetLotNumberList(workOrder, item.orig_batch_nbr);
                    item.remaining_qty = lots.Sum(x => x.lot_qty_remaining);
                    //掃描整捲后获取识别码列表
                    var barLots = _workOrderInfoRepository.GetBindListByLots(workOrder, lots.Select(x => x.lot_nbr).ToArray(), lineid);
                    // is_used is 1 when at least one binding exists for any of the batch's lots on
                    // the given line, otherwise 0; a batch whose lots have no bindings gets 0.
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
        /// 得到工单属性
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> GetWorkOrderProperty(string workOrder)
        {
            var result = new List<object>();
            if (string.IsNullOrEmpty(workOrder))
            {
                return result;
            }

            // Lookup options are loaded once and then searched in memory for each of the three
            // attribute groups below.
            var sources = _dfSourceRepository.GetSourceOption();
            _dfSourceGroupRepository.GetSourceGroupForOption(1);
            // Master attribute rows for the order take priority; single quotes in the order number
            // are doubled so the value stays inside the quoted literal.
            var data = _woAttributeDataRepository.Query<WoAttributeData>("select * from WoAttributeData where WorkOrder ='" + workOrder.Replace("'", "''") + "' and IsMaster=1");
            // When stored rows exist they are returned directly as name/key/value/label items, and
            // the lookup-based path is skipped.
            if (data.Count()>0)
            {
                foreach (WoAttributeData item in data)
                {
                    result.Add(new
                    {
                        name = item.Description,
                        key = item.Code,
                        value = item.Value,
                        label = item.ValueDesc
                    });
                }

                return result;
            }

            var workOrderDataList = _workOrderRepository.GetWoListByWorkOrder(workOrder);

            if (!workOrderDataList.Any())
            {
                return result;
            }

            // Only the first matching work order record supplies the attribute values.
            var workOrderData = workOrderDataList.FirstOrDefault();

            //模组类型
            var modColor = sources.Find(x => x.source_group_name == "MOD_COLOR");
            // A group is added only when the group itself exists among the options; if the order's
            // value matches no option, the item is still added, with null value and label.
            if (modColor.NotNull())
            {
                var source = sources.Find(x => x.source_value == workOrderData.mod_color && x.source_group_name == "MOD_COLOR");
                var resultItem = new
                {
                    name = modColor.source_group_desc,
                    key = "MOD_COLOR",
                    value = source?.source_value,
                    label = source?.source_desc
                };
                result.Add(resultItem);
            }

            //晶片类型
            var crysType = sources.Find(x => x.source_group_name == "CRYS_TYPE");
            if (crysType.NotNull())
            {
                var source = sources.Find(x => x.source_value == workOrderData.crys_type && x.source_group_name == "CRYS_TYPE");
                var resultItem = new
                {
                    name = crysType.source_group_desc,
                    key = "CRYS_TYPE",
                    value = source?.source_value,
                    label = source?.source_desc
                };
                result.Add(resultItem);
            }

            //晶片数量
            var cellQty = sources.Find(x => x.source_group_name == "CELL_QTY");
            // Items are appended in a fixed order: MOD_COLOR, CRYS_TYPE, CELL_QTY, each matched on
            // exact equality of source_value with the order's field.
            if (cellQty.NotNull())
            {
                var source = sources.Find(x => x.source_value == workOrderData.cell_qty && x.source_group_name == "CELL_QTY");
                var resultItem = new
                {
                    name = cellQty.source_group_desc,
                    key = "CELL_QTY",
                    value = source?.source_value,
                    label = source?.source_desc
                };
                result.Add(resultItem);
            }

            return result;
        }

        /// <summary>
        /// 保存工单属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SaveWorkOrderProperty(WoPropertyModel model)
        {
            // An empty string means success; every other return is a message explaining why
            // nothing was saved.
            var result = "";
            // 验证模型
            var validatior = new WoPropertyModelValidator();
            var validatRes = validatior.Validate(model);
            if (!validatRes.IsValid)
            {
                // Only the first validation error is reported, even when several rules fail.
                return validatRes.Errors[0].ErrorMessage;
            }

            try
            {
                var workOrderDataList = _workOrderRepository.GetWoListByWorkOrder(model.WorkOrder);
                if (!workOrderDataList.Any())
                {
                    return Lang.KH2(131898L, "工单不存在，无法执行操作");
                }

                //验证工单是否有码
                var assemblyStatuses = _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(model.WorkOrder);
                // Properties cannot change once assembly status rows exist for the order, so this
                // check must come before UpdateProperty.
                if (assemblyStatuses.Any())
                {
                    return Lang.KH2(131899L, "工单已生码，无法操作");
                }
                // A false return from the repository becomes a failure message; true leaves result
                // empty.
                var success = _workOrderRepository.UpdateProperty(model);
                if (!success)
                {
                    return Lang.KH2(131900L, "操作失败");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message+"--"+e.StackTrace);
                // Exceptions are logged and turned into a message instead of being rethrown.
                result = Lang.KH2(130666L, "执行异常");
            }

            return result;
        }
    }
}
