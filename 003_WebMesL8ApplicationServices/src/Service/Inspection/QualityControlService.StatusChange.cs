/*
 * Records quality-control actions against one assembly identified by serial number: a
 * rework-return record with optional defects, moving a held unit to pending rework, marking a
 * pending unit reworked, scrapping, and restoring from scrap. Each operation trims and upper-cases
 * the serial number, loads the assembly status row, and refuses when the row is missing or already
 * has a pallet number. It then writes a qc_visit row, plus defect rows or a new serial_status
 * where the operation needs them, inside a unit-of-work transaction. Pending requires status "H"
 * and sets "P", reworked requires "P" and sets "G", scrap sets "S", and restore sets "G". Results
 * come back as strings, where an empty string means success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        /// <summary>
        /// 装返记录
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoZF(AddZFModel model, string user)
        {
            // Stays empty unless the catch block runs, so the early returns carry their own
            // messages and a committed record returns "".
            string errMsg = "";

            // paramss supplies the serial number, the remark for the visit and the supplier code
            // copied into every defect row, while each entry of defects becomes one defect row.
            AddZFParamsModel paramss = model.paramss;
            List<AddZFDefectModel> defects = model.defects;

            if (string.IsNullOrEmpty(paramss.serialNber))
            {
                return "请输入序列号";
            }
            // Normalising first means " ab12 " is looked up and stored as "AB12", so every row
            // written below uses the upper-case form.
            string serialCode = paramss.serialNber.Trim().ToUpper();
            var assData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assData == null)
            {
                return "组件（" + serialCode + "）不存在";
            }

            // Only packed units are rejected here; unlike DoPending there is no serial_status
            // check, so a return record can be made in any status.
            if (!string.IsNullOrEmpty(assData.pallet_nbr))
            {
                return "组件（" + serialCode + "）已包装，无法记录装返";
            }

            List<defects> defList = new List<defects>();
            // Built before the transaction starts. Its fresh GUID is copied into each defect row
            // so the defects can be tied to this visit, and serial_status only records the current
            // status without changing it.
            qc_visit qcData = new qc_visit()
            {
                serial_nbr = serialCode,
                schedule_nbr = assData.workorder,
                serial_status = assData.serial_status,
                create_date = DateTime.Now,
                visit_type = "Record",
                Operator = user,
                wks_id = "ZF",
                UniqueId = Guid.NewGuid().ToString(),
                Mark = paramss.remark
            };
            if (defects.Count() > 0)
            {
                foreach (var item in defects)
                {
                    // Convert.ToInt32 runs outside the try block, so a defect type id that cannot
                    // be converted throws to the caller instead of becoming an error message.
                    defects def = new defects()
                    {
                        serial_nbr = serialCode,
                        wks_id = "ZF",
                        create_date = DateTime.Now,
                        defect_type_id = Convert.ToInt32(item.defectTypeId),
                        remark = "",
                        defect_position = "",
                        according_std = "",
                        Operator = user,
                        process_code = "",
                        process_code_desc = "",
                        defect_cell_qty = 0,
                        UniqueId = qcData.UniqueId,
                        jbox_position = item.jboxposition,
                        jbox_supplier = paramss.supplierCode,
                        process_model = item.processmodel
                    };
                    defList.Add(def);
                }
            }

            try
            {
                _unitOfWork.BeginTran();
                // A false result from the insert rolls back and returns a message directly,
                // without logging.
                if (!_qcVisitRepository.AddSingleBool(qcData))
                {
                    _unitOfWork.RollBackTran();
                    return "装返新增异常，请联系管理员";
                }

                // The defect insert is attempted only when defects were supplied. A failure throws
                // so the catch block also rolls back the visit insert, and the localized text
                // reaches only the log because errMsg is replaced with a generic message.
                if (defList.Count() > 0 && !_defectRepository.AddList(defList))
                {
                    throw new Exception(Lang.KH2(130063L, "序列号：【{0}】不良记录写入失败", serialCode));
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // Any exception from the inserts or the commit rolls back the whole transaction
                // and logs the message and stack trace.
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                errMsg = "装返记录失败";
            }
            return errMsg;
        }


        /// <summary>
        /// 改变序列号状态为待返
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoPending(string serialNbr, string user)
        {
            string errMsg = "";

            if (string.IsNullOrEmpty(serialNbr))
            {
                return "请输入序列号";
            }

            string serialCode = serialNbr.Trim().ToUpper();
            var assData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assData == null)
            {
                return "组件（" + serialCode + "）不存在";
            }
            // Only a held unit ("H") can become pending. The status is checked before the pallet,
            // so a packed unit that is not held gets the status message.
            if (assData.serial_status != "H")
            {
                return "组件（" + serialCode + "）状态不是扣留，无法改变状态为待返";
            }

            if (!string.IsNullOrEmpty(assData.pallet_nbr))
            {
                return "组件（" + serialCode + "）已包装，无法改变状态为待返";
            }

            try
            {
                _unitOfWork.BeginTran();
                // Gets a new GUID, so this visit starts a new UniqueId chain rather than joining
                // an earlier record.
                qc_visit qcData = new qc_visit()
                {
                    serial_nbr = serialCode,
                    schedule_nbr = assData.workorder,
                    serial_status = assData.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "PENDING",
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = global::System.Guid.NewGuid().ToString(),
                    Mark = "品质管控待返：QualityControl 249"
                };
                if (!_qcVisitRepository.AddSingleBool(qcData))
                {
                    _unitOfWork.RollBackTran();
                    return "qc新增异常，请联系管理员";
                }
                // Runs after the visit insert inside the same transaction, so if the status update
                // fails, the rollback also discards the visit row.
                if (!_assemblyStatusRepository.UpdateSerialStatus("P", serialCode))
                {
                    _unitOfWork.RollBackTran();
                    return "组件状态更新异常，请联系管理员";
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                errMsg = "改变状态为待返失败";
            }
            return errMsg;
        }

        /// <summary>
        /// 改变序列号状态为已返
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoReworked(string serialNbr, string user)
        {
            // Captured by the lambda passed to InTran; whatever it holds after InTran returns is
            // the result.
            string msg = "";
            if (string.IsNullOrEmpty(serialNbr))
            {
                return Lang.KH2(130749L, "请输入序列号");
            }
            string serialCode = serialNbr.Trim().ToUpper();
            var asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (asData == null)
            {
                return Lang.KH2(130087L, "组件【{0}】不存在", serialCode);
            }
            // Accepts only "P", the status that DoPending writes, so a unit must pass through
            // pending before it can be marked reworked.
            if (asData.serial_status != "P")
            {
                return Lang.KH2(130096L, "组件【{0}】状态不是待返，无法改变状态为已返", serialCode);
            }

            if (!string.IsNullOrEmpty(asData.pallet_nbr))
            {
                return Lang.KH2(130090L, "组件【{0}】已包装，无法改变状态为已返", serialCode);
            }

            // Looked up before any transaction. Its uni value becomes this visit's UniqueId, which
            // links the reworked entry to the earlier hold record, and no visit is written when
            // none is found.
            var qcDatas = _qcVisitRepository.GetUni(serialCode);
            if (qcDatas == null)
            {
                return Lang.KH2(130901L, "已返组件时未找到对应不良扣留记录");
            }

            _unitOfWork.InTran(() => {
                var qcData = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = asData.workorder,
                    serial_status = asData.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "RW", // 已返
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = qcDatas.uni,
                    Mark = "品质管控已返：QualityControl 420"
                };
                if (!_qcVisitRepository.AddSingleBool(qcData))
                {
                    msg = Lang.KH2(130896L, "qc新增异常，请联系管理员");
                    // This return leaves only the lambda, which skips the status update while msg
                    // carries the error out.
                    return;
                }
                // On failure msg is set and the lambda ends normally; nothing is thrown here.
                if (!_assemblyStatusRepository.UpdateSerialStatus("G", serialCode))
                {
                    msg = Lang.KH2(130845L, "组件状态更新异常，请联系管理员");
                }
            });

            return msg;
        }


        /// <summary>
        /// 改变序列号状态为报废
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public string DoScrap(string serialNbr, string user)
        {
            string errMsg = "";
            if (string.IsNullOrEmpty(serialNbr))
            {
                return "请输入序列号";
            }
            string serialCode = serialNbr.Trim().ToUpper();
            var assData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assData == null)
            {
                return "组件（" + serialCode + "）不存在";
            }

            // There is no serial_status check, so any unpacked unit can be scrapped whatever its
            // current status.
            if (!string.IsNullOrEmpty(assData.pallet_nbr))
            {
                return "组件（" + serialCode + "）已包装，无法报废";
            }
            try
            {
                _unitOfWork.BeginTran();
                // Here the lookup runs inside the transaction, so a missing record rolls back
                // before returning even though nothing has been written yet.
                var qcDatas = _qcVisitRepository.GetUni(serialCode);
                if (qcDatas == null)
                {
                    _unitOfWork.RollBackTran();
                    return "报废组件时未找到对应不良扣留记录";
                }
                // Reuses the found uni as UniqueId, links the scrap visit to the earlier record,
                // and unlike the pending and reworked visits sets no Mark.
                var qcData = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = assData.workorder,
                    serial_status = assData.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "S", // 报废
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = qcDatas.uni
                };
                if (!_qcVisitRepository.AddSingleBool(qcData))
                {
                    _unitOfWork.RollBackTran();
                    return "qc新增异常，请联系管理员";
                }
                // "S" is the scrapped status, and DoRestore later moves a unit from scrapped back
                // to "G".
                if (!_assemblyStatusRepository.UpdateSerialStatus("S", serialCode))
                {
                    _unitOfWork.RollBackTran();
                    return "组件状态更新异常，请联系管理员";
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // Same handling as the other operations: roll back, log the message with its stack
                // trace, and return a fixed failure message.
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                errMsg = "报废失败";
            }

            return errMsg;
        }

        /// <summary>
        /// Reverses a scrap by finding the scrap record, writing an "RL" visit under the same
        /// UniqueId and setting the status to "G". Like DoScrap, it checks only that the unit
        /// exists and is unpacked, not its current status.
        /// </summary>
        public string DoRestore(string serialNbr, string user)
        {
            string errMsg = "";
            if (string.IsNullOrEmpty(serialNbr))
            {
                return "请输入序列号";
            }
            string serialCode = serialNbr.Trim().ToUpper();
            var assData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialCode);
            if (assData == null)
            {
                return "组件（" + serialCode + "）不存在";
            }

            if (!string.IsNullOrEmpty(assData.pallet_nbr))
            {
                return "组件（" + serialCode + "）已包装，无法恢复";
            }
            try
            {
                _unitOfWork.BeginTran();
                // GetUniBF is used instead of GetUni and is expected to return the scrap record,
                // whose uni ties this restore to it.
                var qcDatas = _qcVisitRepository.GetUniBF(serialCode);
                if (qcDatas == null)
                {
                    _unitOfWork.RollBackTran();
                    return "恢复组件时未找到对应的报废记录";
                }
                var qcData = new qc_visit
                {
                    serial_nbr = serialCode,
                    schedule_nbr = assData.workorder,
                    serial_status = assData.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "RL", // 报废恢复
                    Operator = user,
                    wks_id = "QC",
                    UniqueId = qcDatas.uni
                };
                if (!_qcVisitRepository.AddSingleBool(qcData))
                {
                    _unitOfWork.RollBackTran();
                    return "qc新增异常，请联系管理员";
                }
                // Restoring writes "G", the same status DoReworked sets, so after either path the
                // unit ends up in that status.
                if (!_assemblyStatusRepository.UpdateSerialStatus("G", serialCode))
                {
                    _unitOfWork.RollBackTran();
                    return "组件状态更新异常，请联系管理员";
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e.Message + "--" + e.StackTrace);
                errMsg = "报废恢复失败";
            }

            return errMsg;
        }
    }
}
