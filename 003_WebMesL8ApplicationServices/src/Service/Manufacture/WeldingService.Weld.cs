/*
 * Handles welding-station work on serial numbers. It starts a weld for one serial or a range,
 * lists serials by prefix, suffix and water-code range, and looks up a workstation's scanner and
 * PLC addresses. It also deletes a material lot bound to a workstation and moves a serial range
 * back one process step. Data is read and written through repository fields. Multi-table changes
 * run inside a transaction on the shared unit of work, which is rolled back when any step returns
 * false or throws. MaterialDelete and WeldRollback return an empty string on success and a message
 * at the first failure.
 */
namespace WebMes_L8.Application.Services.Service.Manufacture
{
    using FluentValidation.Results;
    using global::WebMes_L8.Application.Services.IService.IManufacture;
    using global::WebMes_L8.Domain.Validator;
    using global::WebMes_L8.Domain.ViewModel;
    using global::WebMes_L8.Infrastructure.Entity.L8;
    using global::WebMes_L8.Infrastructure.Interfaces;
    using global::WebMes_L8.Infrastructure.Interfaces.IManufacture;
    using global::WebMes_L8.Infrastructure.Interfaces.IMaterial;
    using global::WebMes_L8.Infrastructure.Interfaces.IPreparation;
    using global::WebMes_L8.Infrastructure.Interfaces.IProduce;
    using global::WebMes_L8.Infrastructure.Interfaces.IRecord;
    using global::WebMes_L8.Infrastructure.Interfaces.ISystem;
    using global::WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
    using global::WebMes_L8.Infrastructure.unitOfWork;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;

    public partial class WeldingService : IWeldingService
    {
        #region
        public List<object> GetList(string FixedValue, string Suffix, string firstWaterCode, string lastWaterCode)
        {
            // Each value has single quotes doubled before being placed inside N'...' literals.
            // Null prefix or suffix columns compare as empty strings through isnull. waterCode
            // bounds compare as strings, so firstWaterCode and lastWaterCode must share one width and format for the
            // range to hold.
            string sql = string.Format("SELECT serial_nbr  FROM [dbo].[assembly_status] WHERE isnull([prefix],'') = N'{0}' " +
                           "AND isnull([suffix],'') = N'{1}' AND [waterCode] >= N'{2}' AND [waterCode] <= N'{3}'",
                           FixedValue?.Replace("'", "''"), Suffix?.Replace("'", "''"), firstWaterCode?.Replace("'", "''"), lastWaterCode?.Replace("'", "''"));

            // Each row holds only the serial_nbr column, returned as an untyped object.
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        public string Weld(WeldModel model, string user, out WeldReturnModel data)
        {
            // Only the first validation error is reported, even when several rules fail.
            var validateModel = new WeldModelValidator().Validate(model);
            data = new WeldReturnModel();
            if (!validateModel.IsValid)
            {
                return validateModel.Errors[0].ErrorMessage;
            }

            // The process code must match a row whose active_flag is 1. An inactive or unknown
            // code is rejected before any serial is touched.
            if (!_dfProcessRepository.QueryList(it => it.process_code == model.ProcessCode && it.active_flag == 1).Any())
            {
                return "站点不存在";
            }

            // A missing last serial turns the request into a one-serial range. For example,
            // FirstSerial "A001" with an empty LastSerial becomes "A001".."A001" and takes the
            // single path below.
            if (string.IsNullOrEmpty(model.LastSerial))
            {
                model.LastSerial = model.FirstSerial;
            }

            if (model.FirstSerial == model.LastSerial)
            {
                // Equal endpoints go to WeldSingle. Any other pair goes to WeldBatch. Both fill
                // data through their own out parameter.
                return WeldSingle(model, user, out data);
            }

            return WeldBatch(model, user, out data);
        }

        public string MaterialDelete(DeleteModel model)
        {
            // Stays empty on success. It is only replaced in the exception handler, so the early
            // returns carry their own messages.
            string msg = "";
            var vResult = new DeleteModelValidator().Validate(model);
            if (!vResult.IsValid)
            {
                return vResult.Errors[0].ErrorMessage;
            }

            // The lot number is trimmed and upper-cased before every lookup and delete. " lot1 "
            // and "LOT1" therefore address the same rows.
            string tLotNbr = model.LotNbr.Trim().ToUpper();
            // The lot must exist under the requested work order. Because of this filter,
            // lotData.workorder below always equals model.WorkOrder.
            var lotData = _packMaterialLotRepository.QuerySingle(it => it.lot_nbr == tLotNbr && it.workorder == model.WorkOrder);
            if (lotData == null)
            {
                return Lang.KH2(132237, "物料批次号【{0}】不存在", tLotNbr);
            }
            try
            {
                _unitOfWork.BeginTran();
                // The workstation component row is removed first and the binding row second. If
                // either delete reports false, both are undone by the rollback, so a lot is never
                // left half removed.
                if (!_wksComponentRepository.Delete(it => it.lot_nbr == tLotNbr && it.wks_id == model.WksId && it.workorder == lotData.workorder))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131335, "【{0}】材料删除失败", tLotNbr);
                }
                // The binding delete is also narrowed by ProcessCode. Bindings of the same lot at
                // other processes stay in place.
                if (!_materialBindingRepository.Delete(it => it.LotNbr == tLotNbr && it.WorkOrder == lotData.workorder && it.ProcessCode == model.ProcessCode))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131336, "材料删除失败");
                }
                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");
            }
            return msg;
        }
        #endregion
        /// <summary>
        /// Left joins the scanner configuration to the workstation PLC table. A workstation with a
        /// scanner but no PLC row still yields a result, with a null plc_ip.
        /// </summary>
        public PlcIpModel GetPlcIp(string wksId)
        {
            var sql = $"SELECT a.address AS scanner_ip, b.plc_ip AS plc_ip FROM mes_main.dbo.config_netscanner a \r\n" +
                      $"LEFT JOIN mes_main.dbo.config_workstation_plc b ON a.wks_id = b.wks_id WHERE a.wks_id = '{wksId?.Replace("'", "''")}'";

            // Returns null when the workstation has no scanner row. When several rows match, only
            // the first is kept.
            return _assemblyStatusRepository.Query<PlcIpModel>(sql).ToList().FirstOrDefault();
        }

        public string WeldRollback(string firstSerial, string lastSerial, string processCode, string user, out List<object> data)
        {
            string msg = "";
            // Created empty so callers get a list even on early returns. It can hold some entries
            // if the station check below fails partway through the range.
            data = new List<object>();
            if (string.IsNullOrEmpty(firstSerial))
            {
                return Lang.KH2(131337, "起始序列号不能为空");
            }

            if (string.IsNullOrEmpty(processCode))
            {
                return Lang.KH2(131338, "站点不能为空");
            }

            if (string.IsNullOrEmpty(lastSerial))
            {
                lastSerial = firstSerial;
            }

            var asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == firstSerial);
            if (asData == null)
            {
                return Lang.KH2(131339, "序列号【{0}】不存在", firstSerial);
            }

            // The range endpoints are checked only when they differ. Both must exist and belong to
            // one work order, and that work order is used for every later lookup.
            if (lastSerial != firstSerial)
            {
                var endData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == lastSerial);
                if (endData == null)
                {
                    return Lang.KH2(131340, "序列号【{0}】不存在", lastSerial);
                }

                if (asData.workorder != endData.workorder)
                {
                    return Lang.KH2(131341, "工单不一致");
                }
            }

            // The repository supplies the assembly_status rows between the two serials. An empty
            // result stops the rollback before any write.
            List<assembly_status> aList = _assemblyStatusRepository.GetWeldRollback(firstSerial, lastSerial);
            if (!aList.Any())
            {
                return Lang.KH2(131342, "获取序列号数量失败");
            }

            New_WorkOrder_info woInfo = _workOrderInfoRepository.QuerySingle(it => it.workorder == asData.workorder);
            if (woInfo == null)
            {
                return Lang.KH2(131343, "工单信息获取异常");
            }

            // The process steps come from the work order's process group. ProcessGroupId is parsed
            // as an integer to filter config_process.
            List<config_process> processLit = _cfgProcessRepository.QueryList(it => it.process_group_id == int.Parse(woInfo.ProcessGroupId));
            if (!processLit.Any())
            {
                return Lang.KH2(131344, "流程获取异常");
            }

            // Null when the target process code is not a step in this group. In that case no
            // serial can match in the loop below, so the method returns at the first serial.
            var processIdx = processLit.Find(x => x.process_code == processCode)?.process_idx;
            var dfpData = _dfProcessRepository.QuerySingle(it => it.process_code == processCode);
            if (dfpData == null)
            {
                return Lang.KH2(131345, "流程名获取异常");
            }

            // Every serial must sit at the target step. The first one elsewhere ends the call with
            // its serial number in the message, and nothing has been written yet.
            foreach (var item in aList)
            {
                // 判断是否在目标站
                if (item.process_idx != processIdx)
                {
                    return Lang.KH2(131346, "序列号【{0}】当前不在目标站点", item.serial_nbr);
                }
                data.Add(new { serial_nbr = item.serial_nbr, workorder = item.workorder, create_date = item.create_date, process_code = processCode, desc_texts = dfpData.descriptions, serial_status = item.serial_status });
            }

            // Single quotes are doubled in each serial, then the serials are joined with "','".
            // For serials A1 and A2 this gives A1','A2, ready to be wrapped in outer quotes as an
            // SQL IN list.
            var snStr = string.Join("','", aList.Select(x => x.serial_nbr?.Replace("'", "''")));
            List<trace_componnet_lot> tcList = _assemblyStatusRepository.GetMaterialMessage(snStr);
            // The rollback only proceeds when the range has consumed material to return.
            if (tcList.Count == 0)
            {
                return "条码段无待回退物料信息";
            }

            try
            {
                // Snapshots are written before any change, so each RollbackRecord holds the row as
                // it was before the rollback.
                _unitOfWork.BeginTran();
                //记录改动的数据
                foreach (var item in tcList)
                {
                    // Each consumed lot is looked up under the first serial's work order. A lot
                    // missing there aborts the whole transaction.
                    var materialData = _packMaterialLotRepository.QuerySingle(x => x.lot_nbr == item.lot_nbr && x.workorder == asData.workorder);
                    if (materialData == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131348, "获取子批【{0}】数据失败");
                    }

                    var objMdata = new RollbackRecord
                    {
                        ProcessId = processCode,
                        OperateMethod = "WeldRollback--片源退库",
                        OperateUser = user,
                        OperateTable = "pack_material_lot",
                        OperateCount = aList.Count,
                        OperateParam = JsonConvert.SerializeObject(materialData),
                        CreateTime = DateTime.Now
                    };
                    if (!_rollbackRecordRepository.AddSingleBool(objMdata))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131349, "子批【{0}】操作记录失败", item.lot_nbr);
                    }
                }

                // For each serial, the trace component, workstation visit and assembly status rows
                // are snapshotted in turn. Each must exist, so one serial with a missing row
                // aborts the rollback for the entire range.
                foreach (var item in aList)
                {
                    //记录改动的数据
                    //耗材
                    var tcObj = _traceComponnetLotRepository.QuerySingle(it => it.serial_nbr == item.serial_nbr);
                    if (tcObj == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131350, "获取序列号【{0}】的耗材失败", item.serial_nbr);
                    }
                    var tcObjParam = new RollbackRecord
                    {
                        ProcessId = processCode,
                        OperateMethod = "WeldRollback--片源退库",
                        OperateUser = user,
                        OperateTable = "trace_componnet_lot",
                        OperateCount = 1,
                        OperateParam = JsonConvert.SerializeObject(tcObj),
                        CreateTime = DateTime.Now
                    };
                    if (!_rollbackRecordRepository.AddSingleBool(tcObjParam))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131351, "序列号【{0}】的耗材操作记录失败", item.serial_nbr);
                    }

                    //过站记录
                    var tvObj = _traceWorkstationVisitRepository.QuerySingle(it => it.serial_nbr == item.serial_nbr);
                    if (tvObj == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131352, "获取序列号【{0}】的过站记录失败", item.serial_nbr);
                    }
                    var tvObjParam = new RollbackRecord
                    {
                        ProcessId = processCode,
                        OperateMethod = "WeldRollback--片源退库",
                        OperateUser = user,
                        OperateTable = "trace_workstation_visit",
                        OperateCount = 1,
                        OperateParam = JsonConvert.SerializeObject(tvObj),
                        CreateTime = DateTime.Now
                    };
                    if (!_rollbackRecordRepository.AddSingleBool(tvObjParam))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131353, "序列号【{0}】的过站操作记录失败", item.serial_nbr);
                    }

                    var asStatusObj = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == item.serial_nbr);
                    if (asStatusObj == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131354, "获取序列号【{0}】的生码记录失败", item.serial_nbr);
                    }
                    var asStatusObjParam = new RollbackRecord
                    {
                        ProcessId = processCode,
                        OperateMethod = "WeldRollback--片源退库",
                        OperateUser = user,
                        OperateTable = "assembly_status",
                        OperateCount = 1,
                        OperateParam = JsonConvert.SerializeObject(asStatusObj),
                        CreateTime = DateTime.Now
                    };
                    if (!_rollbackRecordRepository.AddSingleBool(asStatusObjParam))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131355, "序列号【{0}】的生码操作记录失败", item.serial_nbr);
                    }
                }

                //修改物料批次
                List<string> lotNbrList = tcList.Select(x => x.lot_nbr).ToList();
                // Hands the lot numbers and the serial count to the repository, so the lot
                // quantities are restored for the whole range at once.
                if (!_packMaterialLotRepository.RollbackMaterial(lotNbrList, aList.Count, asData.workorder))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131356, "材料退还失败");
                }

                //删除耗材信息
                if (!_traceComponnetLotRepository.DeleteForWeldRollback(firstSerial, lastSerial))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131357, "删除耗材失败");
                }

                //删除过站信息
                if (!_traceWorkstationVisitRepository.DeleteForWeldRollback(firstSerial, lastSerial))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131358, "删除过站记录失败");
                }

                // The loop above ensures processIdx is not null here, since aList is non-empty and
                // every item matched it. The previous step is one index lower: at step 3 the
                // serials go back to step 2, while step 1 gives 0 and is refused.
                var pInx = (int)(processIdx) - 1;
                if (pInx <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131359, "流程退回失败");
                }

                // The code of the previous step is looked up in the same process group. It is
                // written with its index onto every serial in the range.
                string pCode = processLit.Find(x => x.process_idx == pInx).process_code;

                if (!_assemblyStatusRepository.UpdateForRollback(pCode, pInx, firstSerial, lastSerial))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131360, "更新生码数据失败");
                }

                // Committed only after material return, both deletions and the status update all
                // succeed.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                msg = Lang.KH2(130666, "执行异常");
            }

            // Empty on success, otherwise the exception message set in the catch block.
            return msg;
        }
    }
}
