/*
 * Moves finished modules between work orders at the pack stage: it looks up a pallet and its
 * serials, moves whole pallets' serials to a chosen work order, moves listed serials, and moves
 * one work order's unpacked or packed serials to another. Every public method returns a message
 * string, where empty or null means success, and hands results back through an out parameter or a
 * caller-supplied list. Each write sequence runs between BeginTran and CommitTran on the shared
 * unit of work, and RollBackTran is called when a step fails or throws. Lookups mix repository
 * lambdas with SQL text built by concatenation, and user values pass through EscapeSql first.
 * ParseLines turns pasted multi-line serial input into a distinct list.
 */
using Apewer.Source;
using AutoMapper;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.Attributes;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Common.Paginations;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using static System.Net.Mime.MediaTypeNames;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    /// <summary>
    /// Stateless apart from the injected dependencies, so callers may invoke the methods in any
    /// order; only the transactional methods touch the unit of work.
    /// </summary>
    public class PalletTransToWoService : IPalletTransToWoService

    {
        #region 私有字段
        private readonly ILogger<PalletTransToWoService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWorkOrderRepository _workOrderRepository;

        #endregion
        #region 属性

        public object ParamHelper { get; private set; }
        public object HttpContext { get; private set; }
        #endregion

        #region 构造函数

        public PalletTransToWoService(ILogger<PalletTransToWoService> logger, IUnitOfWork unitOfWork, IWorkOrderInfoRepository workOrderInfoRepository, IPackPalletsRepository packPalletsRepository, IAssemblyStatusRepository assemblyStatusRepository, IWorkOrderRepository workOrderRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _workOrderInfoRepository = workOrderInfoRepository;
            _packPalletsRepository = packPalletsRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _workOrderRepository = workOrderRepository;
        }
        #endregion

        /// <summary>
        /// Returns an error text with an empty data list when no workshop is given; otherwise it
        /// returns "" and data holds the repository's rows.
        /// </summary>
        public string GetSelectedWo(string areaCode, out List<object> data)
        {
            data = new List<object>();
            if (string.IsNullOrEmpty(areaCode))
            {
                return "请选择车间";
            }
             // The repository result is cast directly to List<object>, so a result of any other
             // runtime type throws InvalidCastException here instead of returning a message.
             data =  (List<object>)_workOrderInfoRepository.GetSelectedWo(areaCode);


            return "";
        }

        /// <summary>
        /// 获取托盘详细信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public string GetPalletDetail(PalletTransToWoModel model, out PalletDetailModel data)
        {
            List<object> serialList;
            data = new PalletDetailModel();
           // Only the first validation error is reported, so a model with several problems needs
           // several round trips.
           var validateResult = new PalletTransToWoModelValidator().Validate(model);
            if (!validateResult.IsValid)
            {
                return validateResult.Errors[0].ErrorMessage;
            }

            // The input may be either a pallet number or a serial number. It is tried as a pallet
            // first; if no pallet matches, it is treated as a serial and that serial's pallet is
            // loaded. For example, serial S1 stored with pallet_nbr P7 leads to a second lookup of
            // P7.
            var palletData = _packPalletsRepository.QuerySingle(it=>it.pallet_nbr == model.PalletOrSerial);
            if (palletData == null)
            {
                var asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.PalletOrSerial);
                if (asData == null)
                {
                    return "没有托盘/序列号【{0}】的数据".Lang(model.PalletOrSerial);
                }
                palletData = _packPalletsRepository.QuerySingle(it=>it.pallet_nbr == asData.pallet_nbr);
                if (palletData == null)
                {
                    return "序列号【{0}】的托盘【{1}】信息获取失败".Lang(model.PalletOrSerial, asData.pallet_nbr);
                }

            }
            // Status 0, 3 and 4 are rejected with their own messages. Every other value falls to
            // default and produces details, so status 2 is shown here even though ConfirmTrans
            // accepts only status 1.
            switch (palletData.pallet_status)
            {
                case 0:
                    return "托盘（" + palletData.pallet_nbr + "）未满托，请检查";
                case 3:
                    return "托盘（" + palletData.pallet_nbr + "）已入库，请检查";
                case 4:
                    return "托盘（" + palletData.pallet_nbr + "）已拼柜，请检查";
                default:
                    // 查询生码信息
                    var assembleList = _assemblyStatusRepository.QueryList(it=>it.pallet_nbr == palletData.pallet_nbr);
                    serialList = new List<object>();
                    assembleList.ForEach(item =>
                    {
                        serialList.Add(new
                        {
                            serial_nbr = item.serial_nbr,
                            workorder = item.workorder,
                            power_grade = item.power_grade,
                            current_grade = item.current_grade,
                            final_grade = item.final_grade
                        });
                    });

                    // The status column is always shown as the fixed text for normal, whatever the
                    // numeric status was, because only non-rejected statuses reach this branch.
                    var palletTemp = new
                    {
                        pallet_nbr = palletData.pallet_nbr,
                        workorder = palletData.workorder,
                        power_grade = palletData.power_grade,
                        current_grade = palletData.current_grade,
                        final_grade = palletData.final_grade,
                        product_code = palletData.product_code,
                        pallet_qty = palletData.pallet_qty,
                        pallet_status = "正常"
                    };

                    // The detail list always holds exactly one row, the resolved pallet.
                    var palletDetailListTemp = new List<object>();
                    palletDetailListTemp.Add(palletTemp);

                    data.PalletDetailList = palletDetailListTemp;
                    data.SerialList = serialList;
                    return "";
            }
        }

        /// <summary>
        /// 验证确认按钮
        /// </summary>
        /// <param name="model"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public string ConfirmTrans(ConfirmTransToModel model,string username)
        {
            // Stays empty on every successful path; it is set only by the catch block, while
            // validation and step failures return their own text directly.
            string info = "";
            if (string.IsNullOrEmpty(model.WorkOrder))
            {
                return "工单不能为空，请先选择工单".Lang();
            }
            // The target work order must exist in wo_mfg, and its product_code is later copied
            // onto every moved serial.
            string strSql = "select * from mes_main.dbo.wo_mfg where workorder = '" + EscapeSql(model.WorkOrder) + "'";
            var mo = _workOrderRepository.GetDataBySQL(strSql).ToList().FirstOrDefault();
            if (mo.IsNull())
            {
                return "转入工单" + model.WorkOrder + "不存在，请检查";
            }
            var palletList = model.Pallets.ToList();
            if (!palletList.Any())
            {
                return "托盘不能为空，请先输入托盘".Lang();
            }

            string strSQL = "select * from mes_main.dbo.pack_pallets where pallet_nbr in ('" + palletList.Select(x => EscapeSql(x)).Join("','") + "')";
            var pallerts = _packPalletsRepository.GetDataBySQL(strSQL).ToList();
            // Matching counts is the only existence check. A duplicated input such as [P1, P1]
            // returns one row, and 1 != 2 reports an invalid pallet even though P1 exists.
            if (pallerts.Count != palletList.Count())
            {
                return "存在无效托盘号".Lang();
            }
            // Only pallets whose status is exactly 1 may be moved. Any other status blocks the
            // whole batch, and the message lists the offending pallet numbers.
            var wrongPallets = pallerts.Where(x => x.pallet_status != (byte)1);
            if (wrongPallets.Count() > 0)
            {
                return "存在托盘号不是包装完成状态{0}".Lang(wrongPallets.Select(x => x.pallet_nbr).Join(","));
            }
            // Serials are read before the update so the logs below can record their old pallet,
            // work order and ex_workorder.
            string strSQL1 = "select * from mes_main.dbo.assembly_status where pallet_nbr in ('" + palletList.Select(x => EscapeSql(x)).Join("','") + "')";
            var assembleList = _assemblyStatusRepository.GetDataBySQL(strSQL1).ToList();
            if (assembleList.Count == 0)
            {
                return "托盘号无待转条码".Lang();
            }
            List<pallet_transwo_log> palletTranswoLogs = new List<pallet_transwo_log>();//托盘转工单日志
            List<pallets_del_his> palletDelHisList = new List<pallets_del_his>();//托盘删除日志
            _unitOfWork.BeginTran();
            try
            {
                // A single timestamp is used for the update and for each transfer log row, so they
                // match; the deletion history uses its own DateTime.Now.
                var nowDate = DateTime.Now.Lucid();
                //修改条码托盘、工单、工单号时间
                string strSql1 = " update assembly_status set pallet_nbr=null, pack_date=null, workorder='"+ EscapeSql(model.WorkOrder) + "', ex_workorder='" + EscapeSql(model.WorkOrder) + "',pack_workorder='" + EscapeSql(model.WorkOrder) + "',pallettranDate='" + nowDate+ "',username = '"+EscapeSql(username)+"',product_code='"+EscapeSql(mo.product_code)+"'  where pallet_nbr in ('" + String.Join("','", palletList.Select(x => EscapeSql(x))) + "')";
                int num = _assemblyStatusRepository.ExecuteSql(strSql1);
                // Zero rows updated is treated as failure even though serials were found above.
                if (num <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return "生码数据更新失败".Lang();
                }

                //添加托盘转工单日志
                foreach (var assembleObj in assembleList)
                {
                    pallet_transwo_log PalletTrans = new pallet_transwo_log()
                    {
                        pallet_nbr = assembleObj.pallet_nbr,
                        serial_nbr = assembleObj.serial_nbr,
                        original_ex_wo = assembleObj.ex_workorder,
                        new_ex_wo = model.WorkOrder,
                        create_date = nowDate,
                        username = username
                    };
                    pallets_del_his his = new pallets_del_his()
                    {
                        pallet_nbr = assembleObj.pallet_nbr,
                        serial_nbr = assembleObj.serial_nbr,
                        power_grade = assembleObj.power_grade,
                        current_grade = assembleObj.current_grade,
                        final_grade = assembleObj.final_grade,
                        workorder = assembleObj.workorder,
                        Operator = username,
                        machine_name = "托盘转工单删除",
                        del_time = DateTime.Now
                    };
                    palletTranswoLogs.Add(PalletTrans);
                    palletDelHisList.Add(his);
                   
                }
                if (palletTranswoLogs.Count>0)
                {
                    int num1 = _packPalletsRepository.Inserpallettrans(palletTranswoLogs);
                    // The repository returns the inserted row count, and anything short of one row
                    // per serial undoes the whole transfer.
                    if (num1 != palletTranswoLogs.Count)
                    {
                        _unitOfWork.RollBackTran();
                        return "托盘转工单日志保存失败请重新操作";


                    }
                }
                //删除托盘信息
                var deletepallet = _packPalletsRepository.Delete(it=>palletList.Contains(it.pallet_nbr));
              
                if (!deletepallet)
                {
                    _unitOfWork.RollBackTran();
                    return "托盘数据删除失败".Lang();
                }
                if (palletDelHisList.Count > 0)
                {
                    // One deletion-history row is written per serial, not per pallet, with the
                    // same count check as the transfer log.
                    int num2 = _packPalletsRepository.Inserpalletdellog(palletDelHisList);
                    if (num2 != palletDelHisList.Count)
                    {
                        _unitOfWork.RollBackTran();
                        return "托盘删除日志保存失败请重新操作";
                    }
                }
               
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                info = "执行异常";
                _unitOfWork.RollBackTran();
            }
            return info;
        }

        /// <summary>
        /// 序列号转工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SerialTransWo(SerialTransWoModel model, List<object> serialsList, string username)
        {
            // Early returns here leave serialsList untouched; it is cleared only once both
            // arguments are present.
            if (serialsList == null)
            {
                return Lang.KH2(131263L, "未提供 serialsList 参数", Array.Empty<string>());
            }
            if (model == null)
            {
                return Lang.KH2(131264L, "未提供 model 参数", Array.Empty<string>());
            }
            if (model.SerialNbrs == null)
            {
                return Lang.KH2(131265L, "没有提供有效的序列号", Array.Empty<string>());
            }
            if (model.SerialNbrs.IsEmpty())
            {
                return Lang.KH2(131265L, "没有提供有效的序列号", Array.Empty<string>());
            }
            // Clearing before the work-order lookup means the caller's list is empty on every
            // later return unless serials were added in the loop.
            serialsList.Clear();
            var w = _workOrderRepository.QuerySingle(x => x.workorder == model.WorkOrder);

            if (w == null)
            {
                return Lang.KH2(131266L, "目标工单号不存在，请重新选择目标工单号", Array.Empty<string>());
            }

            // Turns pasted text into distinct non-empty lines; input made only of blank lines
            // yields an empty array and the message below.
            string[] serialNbrs = PalletTransToWoService.ParseLines(model.SerialNbrs);
            if (serialNbrs.Count<string>() == 0)
            {
                return Lang.KH2(131267L, "检测到无效的序列号", Array.Empty<string>());
            }
            string sql = "select * from mes_main.dbo.assembly_status where serial_nbr in ('" + serialNbrs.Select(x => EscapeSql(x)).Join("','") + "')";
            List<assembly_status> serialsInfoList = _assemblyStatusRepository.GetDataBySQL(sql);

            // Only a total miss is reported. If three serials are entered and two exist, the two
            // are moved and the third is silently ignored.
            if (serialsInfoList.Count<assembly_status>() == 0)
            {
                return "序列号不存在";
            }
            _unitOfWork.BeginTran();
            try
            {
                foreach (assembly_status p in serialsInfoList)
                {
                    // UpdateExWorkOrder receives the whole target work order entity, so the
                    // repository decides which columns change. The log below keeps p.workorder as
                    // read before the update.
                    if (_assemblyStatusRepository.UpdateExWorkOrder(w, p.serial_nbr))
                    {
                        //插入流水
                        serial_transwo_log serialTransWoLog = new serial_transwo_log();
                        serialTransWoLog.serial_nbr = p.serial_nbr;
                        serialTransWoLog.workorder = p.workorder;
                        serialTransWoLog.original_ex_wo = p.ex_workorder;
                        serialTransWoLog.new_ex_wo = w.workorder;
                        serialTransWoLog.create_date = DateTime.Now.Lucid();
                        serialTransWoLog.username = username;
                        // InsertSerialTransWoLog signals success with an empty string; any text is
                        // its error message.
                        var errMsg = _assemblyStatusRepository.InsertSerialTransWoLog(serialTransWoLog);
                        if (errMsg.NotEmpty())
                        {
                            _unitOfWork.RollBackTran();
                            // The throw lands in the catch below, which clears serialsList and
                            // rethrows to the caller.
                            throw new SqlException(errMsg);
                        }
                        // One result row per moved serial, pairing its current work order with the
                        // target the user chose.
                        var anonymousType = new
                        {
                            serialNbr = p.serial_nbr,
                            originalWorkOrder = p.workorder,
                            exWorkOrder = model.WorkOrder
                        };


                        serialsList.Add(anonymousType);
                    }
                    else
                    {
                        // A failed update ends the whole batch with a message, and the transaction
                        // is rolled back.
                        _unitOfWork.RollBackTran();
                        return "数据更新失败请重试";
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

        /// <summary>
        /// 工单转工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string WoTransWo(WoTransWoModel model, List<object> serialsList, string username)
        {
            if (model == null)
            {
                // Returns the literal text "model" rather than a localized message.
                return "model";
            }
            if (model.WorkOrderImport.IsEmpty())
            {
                return "没有提供有效的输入工单号".Lang();
            }
            if (model.WorkOrderOutput.IsEmpty())
            {
                return "没有提供有效的输出工单号".Lang();
            }
            
            // Despite the variable name, this is the destination: the work order named by
            // WorkOrderImport receives the serials.
            var outWorkOrder = _workOrderRepository.QueryList(x => x.workorder == model.WorkOrderImport).FirstOrDefault();
            if (outWorkOrder == null)
            {
                return "输入工单号不存在，请重新选择工单号";
            }
            // Source serials must belong to WorkOrderOutput, have no pallet, and have
            // serial_status "G"; packed or other-status serials are not moved.
            var serialInfo = _assemblyStatusRepository.QueryList(x => x.workorder == model.WorkOrderOutput && string.IsNullOrEmpty(x.pallet_nbr) &&  x.serial_status == "G");
            if (serialInfo.Count == 0)
            {
                return "输出工单号没有满足条件的序列号，请重新选择工单号";
            }
            _unitOfWork.BeginTran();
            try
            {
                foreach (assembly_status p in serialInfo)
                {
                    // Any failure throws so the catch rolls back every serial updated earlier in
                    // the loop.
                    if (!this._assemblyStatusRepository.UpdateExWorkOrder(outWorkOrder, p.serial_nbr))
                    {
                        throw new SqlException("更新原始工单号失败。");
                    }

                  serial_transwo_log  serialTransWoLog = new serial_transwo_log();
                    serialTransWoLog.serial_nbr = p.serial_nbr;
                    // workorder keeps the serial's value from before the update, while new_ex_wo
                    // records the import work order.
                    serialTransWoLog.workorder =p.workorder;
                    serialTransWoLog.original_ex_wo = p.ex_workorder;
                    serialTransWoLog.new_ex_wo = model.WorkOrderImport;
                    serialTransWoLog.create_date = DateTime.Now.Lucid();
                    serialTransWoLog.username = username;
                    string text = this._assemblyStatusRepository.InsertSerialTransWoLog(serialTransWoLog);
                    if (text.NotEmpty())
                    {
                        throw new SqlException(text);
                    }

                    // The serial is reloaded after its update so the caller's list shows the row
                    // as it now stands inside the transaction.
                    var list = _assemblyStatusRepository.QuerySingle(x=>x.serial_nbr == p.serial_nbr);

                    serialsList.Add(list);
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
        /// Splits on both '\r' and '\n', so "A\r\nB\nA" gives the pieces "A", "", "B" and "A". Each
        /// piece passes through ToTrim, empty pieces are skipped, and repeats are dropped while
        /// first-seen order is kept, giving ["A", "B"].
        /// </summary>
        private static string[] ParseLines(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new string[0];
            }
            string[] lines = text.Split(new char[]
            {
                '\r',
                '\n'
            });
            // Capacity is the raw line count, an upper bound on the distinct values kept.
            List<string> serialNbrsList = new List<string>(lines.Length);
            foreach (string line in lines)
            {
                string strim = line.ToTrim();
                if (!strim.IsEmpty() && !serialNbrsList.Contains(strim))
                {
                    serialNbrsList.Add(strim);
                }
            }
            return serialNbrsList.ToArray();
        }

        /// <summary>
        /// 转义 SQL 字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


        /// <summary>
        /// 工单转工单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string TransMoonTransWo(WoTransWoModel model, List<object> serialsList, string username)
        {
            if (model == null)
            {
                return "model";
            }
            if (model.WorkOrderImport.IsEmpty())
            {
                return "没有提供有效的输入工单号".Lang();
            }
            if (model.WorkOrderOutput.IsEmpty())
            {
                return "没有提供有效的输出工单号".Lang();
            }
            List<assembly_status> list = new List<assembly_status>();
            List<assembly_status> serPallet = new List<assembly_status>();
            var list2 = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrderImport);
            // Unlike the other checks, a missing work order throws an Exception instead of
            // returning a message; the caller sees it before any transaction starts.
            if (list2.Count() == 0)
            {
                throw new Exception("工单："+ model.WorkOrderImport+" 不存在，请检查！") ;
            }
            var list3 = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrderOutput);
            if (list3.Count() == 0) {
                throw new Exception("工单：" + model.WorkOrderOutput + " 不存在，请检查！");
            }
            // Any pallet still at status 0 on the source work order blocks the move entirely, so
            // half-filled pallets never change work order.
            string strInfo = "select * from pack_pallets where pallet_status = 0 and workorder = '" + EscapeSql(model.WorkOrderOutput) + "'";
            var packList1 = _packPalletsRepository.Query<pack_pallets>(strInfo).ToList();
            if (packList1.Count() > 0) {
                throw new Exception("工单：" + model.WorkOrderOutput + " 存在未封箱完成的托盘，请先进行托盘删托！");
            }
            // Status-1 pallets of the source work order move along with their serials.
            string str = "select * from pack_pallets where pallet_status = 1 and workorder = '" + EscapeSql(model.WorkOrderOutput) + "'";
            var packList = _packPalletsRepository.Query<pack_pallets>(str).ToList();
            // Loose serials are those with a null or empty pallet and a status other than 'S'.
            // Serials on pallets of any other status are not collected by either query.
            string strInfo1 = "select * from assembly_status where (pallet_nbr is null or pallet_nbr = '') and serial_status <> 'S' and workorder = '" + EscapeSql(model.WorkOrderOutput) + "'";
            var serSt = _assemblyStatusRepository.Query<assembly_status>(strInfo1).ToList();

            if (packList.Count() > 0)
            {
                // Packed serials are taken only when their status is 'G' and their pallet is one
                // of the status-1 pallets found above.
                string stracril = "select * from assembly_status where serial_status = 'G' and workorder = '" + EscapeSql(model.WorkOrderOutput) + "' and pallet_nbr in ('" + string.Join("','", packList.Select(x => EscapeSql(x.pallet_nbr))) + "')";
                serPallet = _assemblyStatusRepository.Query<assembly_status>(stracril).ToList();
            }
            if (serPallet.Count() > 0 || serSt.Count() > 0)
            {
                // The two sets cannot overlap, because one requires a pallet number in packList
                // and the other an empty pallet number.
                list = serPallet.Union(serSt).ToList();
            }

            if (list.Count == 0)
            {
                return "输出工单号没有满足条件的序列号，请重新选择工单号";
            }
            _unitOfWork.BeginTran();
            try
            {
                //托盘状态为1的条码列表信息
                if (packList.Count() > 0)
                {
                    // Pallets are re-pointed before their serials, all inside the same
                    // transaction, using the first work-order record found for WorkOrderImport.
                    var packSuccessStatus = _packPalletsRepository.UpdatePalletWorkorder(packList.Select(x => x.pallet_nbr).ToArray(), list2.First());
                    if (!packSuccessStatus)
                    {
                        throw new SqlException("托盘号更新原始工单号失败。");
                    }
                }


                foreach (assembly_status p in list)
                {
                    // This method calls UpdateWorkOrder, not UpdateExWorkOrder as the other
                    // transfers do, so the repository changes the serial's own work order fields.
                    var successStatus = this._assemblyStatusRepository.UpdateWorkOrder(list2.First(), p.serial_nbr);
                    if (!successStatus)
                    {
                        throw new SqlException("更新原始工单号失败。");
                    }
                    serial_transwo_log serialTransWoLog = new serial_transwo_log();
                    serialTransWoLog.serial_nbr = p.serial_nbr;
                    serialTransWoLog.workorder = p.workorder;
                    serialTransWoLog.original_ex_wo = p.ex_workorder;
                    serialTransWoLog.new_ex_wo = model.WorkOrderImport;
                    serialTransWoLog.create_date = DateTime.Now.Lucid();
                    serialTransWoLog.username = username;
                    // As above, any non-empty return is an error text, and the throw rolls back
                    // both the pallet and the serial updates.
                    string text = this._assemblyStatusRepository.InsertSerialTransWoLog(serialTransWoLog);
                    if (text.NotEmpty())
                    {
                        throw new SqlException(text);
                    }
                }

                _unitOfWork.CommitTran();
                // serialsList is never filled here; the caller's list is only cleared when an
                // exception occurs.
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
