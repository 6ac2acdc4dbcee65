/*
 * Moves packed pallets, single serial numbers or whole sets of serials from one work order to
 * another, and supplies the lookups a transfer screen needs: the open work orders of a workshop
 * and the contents of a pallet. Each transfer first checks its input and the current pallet and
 * serial states, and returns a message string (or throws, in the work-order-to-work-order methods)
 * when a check fails. Writes run between BeginTran and CommitTran on the unit of work, every moved
 * serial gets a log row, and any failed step rolls the transaction back.
 */
using Apewer.Source;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// Each public method reports its outcome through the returned string, where an empty or null
    /// string means success. Result data goes back through out parameters or a list the caller
    /// supplies.
    /// </summary>
    public class PalletTransToWoService : IPalletTransToWoService
    {
        private readonly ILogger<PalletTransToWoService> _logger;
        /// <summary>
        /// Brackets the multi-step writes: BeginTran before the first update, CommitTran after the
        /// last log insert, and RollBackTran on any failed step.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        public object ParamHelper { get; private set; }
        public object HttpContext { get; private set; }

        public PalletTransToWoService(
            ILogger<PalletTransToWoService> logger, 
            IUnitOfWork unitOfWork,
            IWorkOrderInfoRepository workOrderInfoRepository,
            IPackPalletsRepository packPalletsRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IWorkOrderRepository workOrderRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _workOrderInfoRepository = workOrderInfoRepository;
            _packPalletsRepository = packPalletsRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _workOrderRepository = workOrderRepository;
        }

        /// <summary>
        /// Returns a prompt and an empty list when no workshop code is given. Otherwise it passes
        /// the repository result through and returns an empty string.
        /// </summary>
        public string GetSelectedWo(string areaCode, out List<Object> data)
        {
            data = new List<object>();
            if (string.IsNullOrEmpty(areaCode))
            {
                return "请选择车间";
            }
            data = _workOrderInfoRepository.GetSelectedWo(areaCode);
            return "";
        }

        /// <summary>
        /// Accepts either a pallet number or a serial number in PalletOrSerial. A pallet lookup is
        /// tried first; if nothing matches, the pallet the serial is packed on is used instead. On
        /// success data holds a one-element pallet list and one entry per serial on that pallet.
        /// </summary>
        public string GetPalletDetail(PalletTransToWoModel model, out PalletDetailModel data)
        {
            var serialList = new List<object>();

            // data is never null, even when an error message is returned.
            data = new PalletDetailModel();


            ValidationResult result = new PalletTransToWoModelValidator().Validate(model);
            if (!result.IsValid)
            {
                // Only the first validation error is reported.
                return result.Errors[0].ErrorMessage;
            }

            pack_pallets palletData = _packPalletsRepository.QuerySingle(it => it.pallet_nbr == model.PalletOrSerial);

            if (palletData == null)
            {
                // Fallback: treat the input as a serial number and find the pallet it sits on.
                var asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.PalletOrSerial);
                if (asData == null)
                {
                    return Lang.KH2(131253L, "没有托盘/序列号【{0}】的数据", model.PalletOrSerial);
                }

                palletData = _packPalletsRepository.QuerySingle(it => it.pallet_nbr == asData.pallet_nbr);
                
                if (palletData == null)
                {
                    return Lang.KH2(132174L, "序列号【{0}】的托盘【{1}】信息获取失败", model.PalletOrSerial, asData.pallet_nbr);
                }
            }

            // Statuses 0, 3 and 4 are rejected with their own messages (not full, already
            // warehoused, already consolidated). Any other status, such as 1, falls through and
            // the details are returned.
            switch (palletData.pallet_status)
            {
                case (byte)PalletStatusEnum.正在包装:
                    return "托盘（" + palletData.pallet_nbr + "）未满托，请检查";
                case (byte)PalletStatusEnum.已入库:
                    return "托盘（" + palletData.pallet_nbr + "）已入库，请检查";
                case (byte)PalletStatusEnum.已拼柜:
                    return "托盘（" + palletData.pallet_nbr + "）已拼柜，请检查";
            }

            // Serials are looked up by the resolved pallet number, so entering one serial returns
            // every serial on its pallet.
            var serialDataList = _assemblyStatusRepository.QueryList(it => it.pallet_nbr == palletData.pallet_nbr);
            serialDataList.ForEach(item =>
                {
                    serialList.Add(new { serialNbr = item.serial_nbr, workOrder = item.workorder, powerGrade = item.power_grade, currentGrade = item.current_grade, finalGrade = item.final_grade });
                }
            );

            // packMethod is a fixed label and is not read from the pallet record. These property
            // names are what the caller receives.
            var palletInfo = new
            {
                palletNbr = palletData.pallet_nbr,
                workOrder = palletData.workorder,
                powerGrade = palletData.power_grade,
                currentGrade = palletData.current_grade,
                finalGrade = palletData.final_grade,
                productCode = palletData.product_code,
                packQty = palletData.pallet_qty,
                packMethod = "正常"
            };

            var palletDetailList = new List<object>();
            palletDetailList.Add(palletInfo);

            data.PalletDetailList = palletDetailList;
            data.SerialList = serialList;


            return "";
        }


        /// <summary>
        /// Moves whole pallets to the target work order: their serials are unpacked and reassigned,
        /// the pallet rows are deleted, and both the transfer and the deletion are logged. Returns
        /// an empty string on success, or a message after rolling back.
        /// </summary>
        public string ConfirmTrans(ConfirmTransToModel model, string username)
        {
            string text = "";


            if (string.IsNullOrEmpty(model.WorkOrder))
            {
                return Lang.KH2(131258L, "工单不能为空，请先选择工单");
            }

            //获取转入工单的信息
            var sql = "select * from mes_main.dbo.wo_mfg " +
                "where workorder = '" + SqlText(model.WorkOrder) + "'";
            // Only the first matching wo_mfg row is used, and its product_code is later copied
            // onto every moved serial.
            var wo_mfgInfo = _workOrderRepository.GetDataBySQL(sql).ToList().FirstOrDefault();
            if(wo_mfgInfo.IsNull())
            {
                return "转入工单" + model.WorkOrder + "不存在，请检查";
            }

            //查询、确认托盘数据合法
            var palletList = model.Pallets.ToList();
            if (!palletList.Any())
            {
                return Lang.KH2(131259L, "托盘不能为空，请先输入托盘");
            }

            var sql1 = "select * from mes_main.dbo.pack_pallets " +
                "where pallet_nbr in ('" + palletList.Select(SqlText).Join("','") + "')";
            var dt = _packPalletsRepository.GetDataBySQL(sql1).ToList();
            // Every requested pallet must exist. A duplicate in the input also fails this check:
            // P1 entered twice gives 1 row against a count of 2.
            if (dt.Count != palletList.Count())
            {
                return Lang.KH2(21026L, "存在无效托盘号");
            }

            // Only status 1 pallets may be transferred, and all offending pallet numbers are
            // listed in one message.
            var newlist = dt.Where(x => x.pallet_status != (byte)PalletStatusEnum.已封箱);
            if (newlist.Count() > 0)
            {
                return Lang.KH2(21246L, "存在托盘号不是包装完成状态{0}", newlist.Select(x => x.pallet_nbr).Join(","));
            }

            var sql2 = "select * from mes_main.dbo.assembly_status " +
                "where pallet_nbr in ('" + palletList.Select(SqlText).Join("','") + "')";
            // Serial rows are read before the update because the update clears pallet_nbr and
            // overwrites workorder and ex_workorder. The logs below are built from these
            // pre-update values.
            var dt1 = _assemblyStatusRepository.GetDataBySQL(sql2).ToList();

            if (dt1.Count == 0)
            {
                return Lang.KH2(21024L, "托盘号无待转条码");
            }

            List<pallet_transwo_log> historyList = new List<pallet_transwo_log>();
            List<pallets_del_his> deletelist = new List<pallets_del_his>();

            _unitOfWork.BeginTran();
            try
            {
                // One timestamp is shared by the serial update and every transfer log row, so the
                // two can be matched. The deletion history uses its own DateTime.Now.
                var nowTime = DateTime.Now.Lucid(true, true, true);
                // Unpacks the serials by setting pallet_nbr and pack_date to null. It points
                // workorder, ex_workorder and pack_workorder at the target and takes product_code
                // from the target work order. Zero affected rows counts as failure.
                var sql3 = " update assembly_status set pallet_nbr=null, pack_date=null, " +
                    "workorder='" + SqlText(model.WorkOrder) + "', ex_workorder='" + SqlText(model.WorkOrder) + "',pack_workorder='" + SqlText(model.WorkOrder) + "',pallettranDate='" + nowTime + "',username = '" + SqlText(username) + "',product_code='" + SqlText(wo_mfgInfo.product_code) + "'" +
                    "  where pallet_nbr in ('" + string.Join("','", palletList.Select(SqlText)) + "')";
                if(_assemblyStatusRepository.ExecuteSql(sql3) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130973L, "生码数据更新失败");
                }
                // Builds one transfer log and one deletion-history row per serial, copying grades
                // and the old work order before the pallet rows disappear.
                foreach (var item in dt1)
                {
                    var his = new pallet_transwo_log
                    {
                        pallet_nbr = item.pallet_nbr,
                        serial_nbr = item.serial_nbr,
                        original_ex_wo = item.ex_workorder,
                        new_ex_wo = model.WorkOrder,
                        create_date = nowTime,
                        username = username
                    };
                    var pdh = new pallets_del_his
                    {
                        pallet_nbr = item.pallet_nbr,
                        serial_nbr = item.serial_nbr,
                        power_grade = item.power_grade,
                        current_grade = item.current_grade,
                        final_grade = item.final_grade,
                        workorder = item.workorder,
                        Operator = username,
                        machine_name = "托盘转工单删除",
                        del_time = global::System.DateTime.Now
                    };
                    historyList.Add(his);
                    deletelist.Add(pdh);
                }
                // The insert counts must equal the list sizes. A short count rolls back everything
                // done so far, including the serial update.
                if (_packPalletsRepository.Inserpallettrans(historyList) != historyList.Count)
                {
                    _unitOfWork.RollBackTran();
                    return "托盘转工单日志保存失败请重新操作";
                }

                // Deletion uses the caller's pallet list, which the count check above has already
                // matched against existing rows.
                if (_packPalletsRepository.Delete(it => palletList.Contains(it.pallet_nbr)) == false)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(130972L, "托盘数据删除失败");
                }

                if (_packPalletsRepository.Inserpalletdellog(deletelist) != deletelist.Count)
                {
                    _unitOfWork.RollBackTran();
                    return "托盘删除日志保存失败请重新操作";
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Exceptions inside the transaction are logged and turned into a generic message
                // rather than rethrown.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                text = "执行异常";
                _unitOfWork.RollBackTran();
            }
            // text stays empty unless the catch block ran.
            return text;
        }

        /// <summary>
        /// Moves individual serials, entered one per line, to the target work order through
        /// UpdateExWorkOrder and logs each one. serialsList belongs to the caller: it is cleared,
        /// then filled with one entry per moved serial. Returns null on success and a message on a
        /// check or update failure; any exception is rethrown after rollback, with the list
        /// emptied.
        /// </summary>
        public string SerialTransWo(SerialTransWoModel model, List<object> serialsList, string username)
        {
            if (serialsList == null)
            {
                return Lang.KH2(131263L, "未提供 serialsList 参数");
            }

            if (model == null)
            {
                return Lang.KH2(131264L, "未提供 model 参数");
            }

            if (model.SerialNbrs == null)
            {
                return Lang.KH2(131265L, "没有提供有效的序列号");
            }

            if (model.SerialNbrs.IsEmpty())
            {
                return Lang.KH2(131265L, "没有提供有效的序列号");
            }

            // The list is cleared only after the argument checks, so a rejected call leaves the
            // caller's list untouched.
            serialsList.Clear();

            var targetWo = _workOrderRepository.QuerySingle(x => x.workorder == model.WorkOrder);
            if (targetWo == null)
            {
                return Lang.KH2(131266L, "目标工单号不存在，请重新选择目标工单号");
            }

            // ParseLines drops blank lines and duplicates, so the IN list holds each serial once.
            var serialNbrs = ParseLines(model.SerialNbrs);
            if (serialNbrs.Count() == 0)
            {
                return Lang.KH2(131267L, "检测到无效的序列号");
            }

            var sql = "select * from mes_main.dbo.assembly_status " +
                "where serial_nbr in ('" + serialNbrs.Select(SqlText).Join("','") + "')";

            // Unknown serial numbers return no row and are skipped. The call fails only when none
            // of them exist.
            var dt = _assemblyStatusRepository.GetDataBySQL(sql);

            if(dt.Count() == 0)
            {
                return "序列号不存在";
            }

            _unitOfWork.BeginTran();

            try
            {
                foreach (var item in dt)
                {
                    // A false result for any serial undoes every serial already moved in this
                    // call.
                    if (_assemblyStatusRepository.UpdateExWorkOrder(targetWo, item.serial_nbr) == true)
                    {
                        serial_transwo_log log = new serial_transwo_log();
                        log.serial_nbr = item.serial_nbr;
                        log.workorder = item.workorder;
                        log.original_ex_wo = item.ex_workorder;
                        log.new_ex_wo = targetWo.workorder;
                        log.create_date = DateTime.Now.Lucid(true, true, true);
                        log.username = username;

                        string errMsg = _assemblyStatusRepository.Insert(log, false);
                        if (errMsg.NotEmpty())
                        {
                            _unitOfWork.RollBackTran();
                            throw new SqlException(errMsg);
                        }

                        // The reported ex_workorder is the requested target, while workorder is
                        // the value read before the update.
                        var obj = new {      
                            serial_nbr = item.serial_nbr,
                            workorder = item.workorder,
                            ex_workorder = model.WorkOrder
                        };

                        serialsList.Add(obj);
                    }
                    else
                    {
                        _unitOfWork.RollBackTran();
                        return "数据更新失败请重试";
                    }

                }

                _unitOfWork.CommitTran();

                // Here null, not an empty string, signals success.
                return null;
            }
            catch(Exception ex)
            {
                _unitOfWork.RollBackTran();
                serialsList.Clear();
                throw ex;
            }            
        }

        /// <summary>
        /// Moves every unpacked status G serial of WorkOrderOutput to WorkOrderImport. Each serial
        /// is logged, and its re-read assembly_status row is appended to serialsList. Failures
        /// after the transaction starts throw and roll back, and the list is cleared in that case.
        /// </summary>
        public string WoTransWo(WoTransWoModel model, List<object> serialsList, string username)
        {
            if (model == null)
            {
                // Returns the bare text model when no model is given.
                return "model";
            }
            if (model.WorkOrderImport.IsEmpty())
            {
                return Lang.KH2(130966L, "没有提供有效的输入工单号");
            }

            if (model.WorkOrderOutput.IsEmpty())
            {
                return Lang.KH2(130967L, "没有提供有效的输出工单号");
            }

            var targetWo = _workOrderRepository.QueryList(x => x.workorder == model.WorkOrderImport).FirstOrDefault();
            if (targetWo == null)
            {
                return Lang.KH2(131266L, "目标工单号不存在，请重新选择目标工单号");
            }

            // Only serials with no pallet number (null or empty) and status G qualify, so packed
            // serials stay on the source order.
            List<assembly_status> serialList = _assemblyStatusRepository.QueryList(x => x.workorder == model.WorkOrderOutput && string.IsNullOrEmpty(x.pallet_nbr) && x.serial_status == "G");
            if (serialList.Count == 0)
            {
                return "输出工单号没有满足条件的序列号，请重新选择工单号";
            }
            _unitOfWork.BeginTran();

            try
            {
                foreach (var serialInfo in serialList)
                {

                    if (_assemblyStatusRepository.UpdateExWorkOrder(targetWo, serialInfo.serial_nbr) == false)
                    {
                        // Throwing passes control to the catch, which rolls back all earlier
                        // serial updates and log inserts of this call.
                        throw new SqlException("更新原始工单号失败。");
                    }
                    serial_transwo_log log = new serial_transwo_log();
                    log.serial_nbr = serialInfo.serial_nbr;
                    log.workorder = serialInfo.workorder;
                    log.original_ex_wo = serialInfo.ex_workorder;
                    log.new_ex_wo = model.WorkOrderImport;
                    log.create_date = DateTime.Now.Lucid(true, true, true);
                    log.username = username;

                    string errMsg = _assemblyStatusRepository.Insert(log, false);
                    if (errMsg.NotEmpty())
                    {
                        throw new SqlException(errMsg);
                    }
                    // The row is read again after the update so the caller receives the changed
                    // values. It is added as an assembly_status entity, unlike the anonymous
                    // objects in SerialTransWo.
                    assembly_status updatedSerial = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == serialInfo.serial_nbr);
                    serialsList.Add(updatedSerial);
                }

                _unitOfWork.CommitTran();

                return null;
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                serialsList.Clear();
                throw ex;
            }
        }

        /// <summary>
        /// Splits on both CR and LF, so either line-ending style works. Each piece goes through
        /// ToTrim, empty results are dropped, and a duplicate is kept only at its first position.
        /// Example: A, CR, LF, B, LF, LF, A splits into A, empty, B, empty, A and yields [A, B].
        /// Null or empty input returns an empty array.
        /// </summary>
        static string[] ParseLines(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new string[0];
            }
            var texts = text.Split(new char[] { '\r', '\n' });
            List<string> serialNbrList = new List<string>(texts.Length);
            foreach (var item in texts)
            {
                string t = item.ToTrim();
                if (t.IsEmpty() == false)
                {
                    if (serialNbrList.Contains(t) == false)
                    {
                        serialNbrList.Add(t);
                    }
                }
            }
            return serialNbrList.ToArray();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in the SQL text built
        /// above: A'B becomes A''B. Null stays null.
        /// </summary>
        static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Moves a source work order's finished output, both pallets and serials, to the target
        /// work order using UpdatePalletWorkorder and UpdateWorkOrder, and logs each serial. Unlike
        /// WoTransWo, a missing work order or an open pallet throws instead of returning a message.
        /// </summary>
        public string TransMoonTransWo(WoTransWoModel model, List<object> serialsList, string username)
        {
            if (model == null)
            {
                return "model";
            }
            if (model.WorkOrderImport.IsEmpty())
            {
                return Lang.KH2(130966L, "没有提供有效的输入工单号");
            }

            if (model.WorkOrderOutput.IsEmpty())
            {
                return Lang.KH2(130967L, "没有提供有效的输出工单号");
            }

            List<assembly_status> serialList = new List<assembly_status>();

            List<assembly_status> sealedSerials = new List<assembly_status>();

            List<New_WorkOrder_info> resulttargetWo;
            resulttargetWo = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrderImport);
            if (resulttargetWo.Count() == 0)
            {
                // The existence checks throw, so the caller must catch. Later code takes the first
                // returned row as the target.
                throw new Exception("工单：" + model.WorkOrderImport + " 不存在，请检查！");
            }
            //检查工单号是否存在
            List<New_WorkOrder_info> resultOut;
            resultOut = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrderOutput);
            if (resultOut.Count() == 0)
            {
                throw new Exception("工单：" + model.WorkOrderOutput + " 不存在，请检查！");
            }
            // Any status 0 pallet on the source order blocks the whole transfer; the message asks
            // for those pallets to be unpacked first.
            string sql = "select * from pack_pallets where pallet_status = 0 and workorder = '" + SqlText(model.WorkOrderOutput) + "'";
            List<pack_pallets> results = _packPalletsRepository.Query<pack_pallets>(sql).ToList<pack_pallets>();
            if (results.Count() > 0)
            {
                throw new Exception("工单：" + model.WorkOrderOutput + " 存在未封箱完成的托盘，请先进行托盘删托！");
            }
            // Serials come from two sources: those on status 1 pallets of the source order, and
            // unpacked ones (pallet_nbr null or empty) whose status is not S.
            string sealedPalletSql = "select * from pack_pallets where pallet_status = 1 and workorder = '" + SqlText(model.WorkOrderOutput) + "'";
            List<pack_pallets> sealedPallets = _packPalletsRepository.Query<pack_pallets>(sealedPalletSql).ToList<pack_pallets>();
            string unpackedSerialSql = "select * from assembly_status where (pallet_nbr is null or pallet_nbr = '') and serial_status <> 'S' and workorder = '" + SqlText(model.WorkOrderOutput) + "'";
            List<assembly_status> unpackedSerials = _assemblyStatusRepository.Query<assembly_status>(unpackedSerialSql).ToList<assembly_status>();

            if (sealedPallets.Count() > 0)
            {
                //查找出已封箱并为成品的托盘上的组件
                string sealedSerialSql = "select * from assembly_status where serial_status = 'G' and workorder = '" + SqlText(model.WorkOrderOutput) + "' and pallet_nbr in ('" + string.Join("','", sealedPallets.Select(x => SqlText(x.pallet_nbr))) + "')";
                sealedSerials = _assemblyStatusRepository.Query<assembly_status>(sealedSerialSql).ToList<assembly_status>();
            }
            // Pallet serials must have status G, while unpacked serials only need a status other
            // than S. With 3 pallet serials and 2 loose ones, 5 serials are updated below. When
            // both lists are empty, serialList stays empty and the call returns the no-serials
            // message.
            if (sealedSerials.Count() > 0 || unpackedSerials.Count() > 0)
            {
                serialList = sealedSerials.Union(unpackedSerials).ToList();
            }
            if (serialList.Count == 0)
            {
                return "输出工单号没有满足条件的序列号，请重新选择工单号";
            }

            _unitOfWork.BeginTran();

            try
            {
                // Pallet rows are moved first, inside the same transaction, so a later serial
                // failure also undoes the pallet change.
                if (sealedPallets.Count() > 0)
                {
                    if (_packPalletsRepository.UpdatePalletWorkorder(sealedPallets.Select(x => x.pallet_nbr).ToArray(), resulttargetWo.FirstOrDefault()) == false)
                    {
                        throw new SqlException("托盘号更新原始工单号失败。");
                    }
                }

                foreach (var serialInfo in serialList)
                {
                    // Serials are reassigned one at a time. The first false result throws, and the
                    // catch rolls back everything, including the pallet update.
                    if (_assemblyStatusRepository.UpdateWorkOrder(resulttargetWo.FirstOrDefault(), serialInfo.serial_nbr) == false)
                    {
                        throw new SqlException("更新原始工单号失败。");
                    }
                    serial_transwo_log log = new serial_transwo_log();
                    log.serial_nbr = serialInfo.serial_nbr;
                    log.workorder = serialInfo.workorder;
                    log.original_ex_wo = serialInfo.ex_workorder;
                    log.new_ex_wo = model.WorkOrderImport;
                    log.create_date = DateTime.Now.Lucid(true, true, true);
                    log.username = username;

                    string errMsg = _assemblyStatusRepository.Insert(log, false);
                    if (errMsg.NotEmpty())
                    {
                        throw new SqlException(errMsg);
                    }
                }

                _unitOfWork.CommitTran();

                return null;
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                serialsList.Clear();
                throw ex;
            }
        }
    }
}
