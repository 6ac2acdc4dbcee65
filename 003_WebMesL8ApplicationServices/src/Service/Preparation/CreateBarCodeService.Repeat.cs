/*
 * Creates serial-number records for work orders, logs label reprints, back-fills a station visit
 * and its component lots for one serial, and answers lookups used around serial distribution and
 * work-order transfer. Public methods either validate a model or build SQL text and pass it to the
 * injected repositories. Values placed inside quoted literals go through EscapeSql or
 * EscapeSqlList first. Most writing methods open a transaction on the shared _unitOfWork, roll it
 * back at the first failed step or caught exception, and report the failure as a message string.
 * New serials enter assembly_status with status "G" and process code "P01", the values
 * CheckBarcodeNormal and GetErrorSerials later test against.
 */
using FluentValidation;
using WebMes_L8.Application.Services.IService.IPreparation;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Domain.Validator;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Utils;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using Apewer;
using Apewer.Source;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;

namespace WebMes_L8.Application.Services.Service.Preparation
{
    /// <summary>
    /// Every repository and the unit of work arrive through the constructor and are only read
    /// afterwards, so apart from what those objects hold, calls share no state here.
    /// </summary>
    public class CreateBarCodeService : ICreateBarCodeService
    {
        private readonly ILogger<CreateBarCodeService> _logger;
        /// <summary>
        /// BarCodeAll, BarCodeOem, BarCodeMessy, Reprint, ReprintBatch and ComponentReplenish open
        /// transactions on this object. Their catch blocks call RollBackTran, so an exception
        /// thrown partway through a batch ends in a rollback rather than a commit.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly ISeqCtrlAssemblyOemRepository _seqCtrlAssemblyOemRepository;
        private readonly IAssemblyBasisRepository _assemblyBasisRepository;
        private readonly IRuleSeqCtrlAssemblyAllRepository _ruleSeqCtrlAssemblyAllRepository;
        private readonly IConfigMarkLabelsRepository _configMarkLabelsRepository;
        private readonly IAssemblyReprintLogRepository _assemblyReprintLogRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        
        /// <summary>
        /// No dependency is checked for null here. A missing one only fails when a method that uses
        /// it runs.
        /// </summary>
        public CreateBarCodeService(ILogger<CreateBarCodeService> logger, IUnitOfWork unitOfWork,
            IWorkOrderRepository workOrderRepository, IAssemblyStatusRepository assemblyStatusRepository, 
            IConfigWorkStationRepository configWorkStationRepository, ISeqCtrlAssemblyOemRepository seqCtrlAssemblyOemRepository, 
            IAssemblyBasisRepository assemblyBasisRepository, IRuleSeqCtrlAssemblyAllRepository ruleSeqCtrlAssemblyAllRepository, 
            IConfigMarkLabelsRepository configMarkLabelsRepository, IAssemblyReprintLogRepository assemblyReprintLogRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository, ITraceComponnetLotRepository traceComponnetLotRepository,
            IPackMaterialLotRepository packMaterialLotRepository, IPackPalletsRepository packPalletsRepository,
            IWorkOrderInfoRepository workOrderInfoRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _workOrderRepository = workOrderRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _configWorkStationRepository = configWorkStationRepository;
            _seqCtrlAssemblyOemRepository = seqCtrlAssemblyOemRepository;
            _assemblyBasisRepository = assemblyBasisRepository;
            _ruleSeqCtrlAssemblyAllRepository = ruleSeqCtrlAssemblyAllRepository;
            _configMarkLabelsRepository = configMarkLabelsRepository;
            _assemblyReprintLogRepository = assemblyReprintLogRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _traceComponnetLotRepository = traceComponnetLotRepository;
            _packMaterialLotRepository = packMaterialLotRepository;
            _packPalletsRepository = packPalletsRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
        }
        /// <summary>
        /// The station type "P01" is fixed here. It is also the process_code given to every
        /// assembly_status row the BarCode methods insert, and the default code GetErrorSerials
        /// compares against.
        /// </summary>
        public List<dynamic> GetWorkStationOption()
        {
            var dataList = _configWorkStationRepository.GetWorkStation("P01");
            return dataList;
        }

        /// <summary>
        /// A model that fails SearchWoForBarCodeModelValidator yields a PageItem with nothing set
        /// and no error text, so a rejected query looks the same as one that matched nothing.
        /// </summary>
        public PageItem<dynamic> GetPage(SearchWoForBarCodeModel model)
        {
            var validator = new SearchWoForBarCodeModelValidator();
            var validatorResult = validator.Validate(model);

            if (!validatorResult.IsValid)
            {
                return new PageItem<dynamic>();
            }
            // total starts at 0 and is set by the repository through ref. It is then returned
            // alongside the echoed Page and PageSize.
            int total = 0;
            var dataList = _workOrderRepository.GetWoForBarCodePage(model,ref total);
            return new PageItem<dynamic>()
            {
                DataList = dataList,
                Page = model.Page,
                PageSize = model.PageSize,
                Total = total
            };
        }

        public List<dynamic> GetWoForBarCode(string areaCode)
        {
            var tableData = _workOrderRepository.GetWoForBarCode(areaCode);

            return tableData;
        }

        /// <summary>
        /// The return value has two meanings. With no work order it is an error message and
        /// lastBarCode stays "". Otherwise it equals lastBarCode, and no rows give "" for both.
        /// Test lastBarCode, not the return value, to know whether a serial was found. Example: a
        /// work order whose first returned row has serial_nbr "SN0050" returns "SN0050" and sets
        /// the same out value.
        /// </summary>
        public string GetLastBarCode(string workOrder, out string lastBarCode)
        {
            lastBarCode = "";
            if (string.IsNullOrEmpty(workOrder))
            {
                return Lang.KH2(132499, "工单未选择，无法获取");
            }
            var tableData = _assemblyStatusRepository.GetLastBarCode(workOrder);
            if (tableData.FirstOrDefault() == null)
            {
                return "";
            }

            lastBarCode = tableData.FirstOrDefault().serial_nbr;
            
            return lastBarCode;
        }

        /// <summary>
        /// Unlike GetLastBarCode, this throws when no work order is given instead of returning a
        /// message.
        /// </summary>
        public string GetFirstBarCode(string workOrder)
        {
            if (string.IsNullOrEmpty(workOrder))
            {
                throw new Exception(Lang.KH2(132499, "工单未选择，无法获取"));
            }
            var tableData = _assemblyStatusRepository.GetFirstBarCode(workOrder);

            // First is called with an assembly_status value (null here) rather than a predicate,
            // and ?. plus ?? turn a null result into "", so an empty work order history returns
            // "".
            return tableData.First((assembly_status)null)?.serial_nbr??"";
        }

        /// <summary>
        /// Only labels with station_type "P01" and active_flag 1 are offered.
        /// </summary>
        public List<config_marklabels> GetMarkLabelOption()
        {
            return _configMarkLabelsRepository.QueryList(it =>
                it.station_type == "P01" && it.active_flag == 1);
        }

        /// <summary>
        /// LastBarCode chooses the mode: empty means one serial through Reprint, otherwise a range
        /// through ReprintBatch. Either way a reprint log row is written for each serial before
        /// printText is filled. When a message is returned, printText is still the empty instance
        /// created at the top, never null. An empty return string means success.
        /// </summary>
        public string ReprintBarCode(ReprintBarCodeModel model,string user, out ReturnPrintModel printText)
        {
            string strResult = "";
            printText = new ReturnPrintModel();
            var validator = new ReprintBarCodeModelValidator();
            var validatorResult = validator.Validate(model);

            if (!validatorResult.IsValid)
            {
                // Only the first validation error is reported.
                return validatorResult.Errors[0].ErrorMessage;
            }
            try
            {
                if (string.IsNullOrEmpty(model.LastBarCode))
                {
                    strResult = Reprint(model,user);
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        return strResult;
                    }

                    printText.TemplateEnglishName = model.MarkLabelName;
                    // Single mode fixes the last field to 1. Example: FirstBarCode "SN0001" with
                    // RepeatTime 2 gives "SN0001,2,1".
                    printText.PrintText = string.Format("{0},{1},1", model.FirstBarCode, model.RepeatTime);
                }
                else
                {
                    strResult = ReprintBatch(model,user,out int count);
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        return strResult;
                    }

                    printText.TemplateEnglishName = model.MarkLabelName;
                    // Range mode uses the number of rows the repository matched, not a count
                    // derived from the two serials. Example: FirstBarCode "SN0001", RepeatTime 2
                    // and 5 matched rows give "SN0001,2,5".
                    printText.PrintText = string.Format("{0},{1},{2}", model.FirstBarCode,model.RepeatTime,count);
                }
            }
            catch (Exception ex)
            {
                //写日志
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                strResult = Lang.KH2(130666, "执行异常");
            }

            return strResult;
        }

        /// <summary>
        /// Stamps grades onto the given serials only when the work order's WoAttributeData row with
        /// Code "LaminatedModule" has Value "YES"; otherwise nothing is written. In NormalGear, MAX
        /// per Type folds all rows of the work order into one row. Its first column is the
        /// NormalPowerGear value and its second the NormalCurrentGear value. No transaction is
        /// opened here.
        /// </summary>
        public void DoWritePower(string workorder, List<string> serials)
        {
            var sql = "SELECT * FROM WoAttributeData WHERE WorkOrder = '" + EscapeSql(workorder) + "' AND Code = 'LaminatedModule'";
            // Only the first matching attribute row is considered.
            var data = _assemblyStatusRepository.Query<WoAttributeData>(sql).FirstOrDefault();
            if (data != null && !data.IsDefault() && data.Value == "YES")
            {
                var sql2 = @"SELECT 
                                MAX(CASE WHEN Type = 'NormalPowerGear' THEN Gear END) AS 功率,
                                MAX(CASE WHEN Type = 'NormalCurrentGear' THEN Gear END) AS 电流
                            FROM NormalGear 
                            WHERE WorkOrder = '" + EscapeSql(workorder) + "'";
                var data2 = _assemblyStatusRepository.Query(sql2);
                // Both values are read as text from cells (0,0) and (0,1). voltage therefore holds
                // the NormalCurrentGear value and is written to current_grade.
                var power = data2.Text(0, 0);
                var voltage = data2.Text(0, 1);
                // el_grade and final_grade are forced to "A" for every listed serial. An empty
                // serials list gives IN (''), which matches only rows whose serial_nbr is empty.
                var sql3 = @"UPDATE assembly_status SET power_grade = '" + power + "', current_grade = '" + voltage + @"', el_grade = 'A', final_grade = 'A'
                              WHERE serial_nbr in ('" + string.Join("','", serials.Select(s => EscapeSql(s))) + "')";
                _assemblyStatusRepository.Execute(sql3);
            }
        }
        
        /// <summary>
        /// Stores a caller-built list of serials (model.BarCodeList) as one batch. Each serial gets
        /// one assembly_basis row and one assembly_status row. The method then adds a
        /// rule_seq_ctrl_assembly_ALL row recording the numeric range, calls UpdateSn on the work
        /// order, and reads the new status rows back through tableData. All of it runs in one
        /// transaction. The first failure rolls back and returns its message; "" means success. The
        /// serials are only stored here, not generated.
        /// </summary>
        private string BarCodeAll(CreateBarCodeModel model,int waterCodeLength,string user,out List<assembly_status> tableData)
        {
            string strResult = "";
            tableData = new List<assembly_status>();
            try
            {
                _unitOfWork.BeginTran();
                var tableDataExgrade = _workOrderRepository.GetExGrade(model.WorkOrder);
                // An empty grade list ends the call before anything is written.
                if (!tableDataExgrade.Any() && tableDataExgrade.FirstOrDefault()== null)
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21029, "【普通生码】exGrade获取为空");
                    return strResult;
                }
                // A null ex_grade_id becomes 0. The next check rejects that, and an empty
                // ex_grade_value too, so rows are not inserted without a default grade.
                short exGradeId = tableDataExgrade.FirstOrDefault().ex_grade_id??0;
                string exGrade = tableDataExgrade.FirstOrDefault().ex_grade_value;


                if (string.IsNullOrEmpty(exGrade) || exGradeId <= 0)
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21030, "【普通生码】找不到组件默认等级，请检查客户代码配置");
                    return strResult;
                }
                //检索是否有相同的前后缀
                string preSuffix = model.Prefix + model.Suffix;
                // The sequence row is keyed by prefix and suffix concatenated. Example: Prefix
                // "AB" and Suffix "X" look up presuffix "ABX".
                var seqCtrlAssemblyOem = _seqCtrlAssemblyOemRepository.QuerySingle(it => it.presuffix == preSuffix);
                // A new key is inserted with seq_nbr set to CreateCount. An existing row with a
                // positive seq_nbr is left unchanged here, whereas BarCodeOem also passes it to
                // Update.
                if (seqCtrlAssemblyOem == null || seqCtrlAssemblyOem.seq_nbr <= 0)
                {
                    //插入
                    var modelInsert = new seq_ctrl_assembly_oem()
                    {
                        presuffix = preSuffix,
                        seq_nbr = model.CreateCount
                    };
                    if (!_seqCtrlAssemblyOemRepository.Insert(modelInsert))
                    {
                        _unitOfWork.RollBackTran();
                        strResult = Lang.KH2(21031, "【普通生码】前后缀与位数绑定关系插入失败");
                        return strResult;
                    }
                }
                
                // One timestamp is taken before the loop. Every row of the batch and the range log
                // therefore share the same create_date, last_update and CreatTime.
                DateTime DateTimeNow = DateTime.Now;
                //循环插入生码
                foreach (var item in model.BarCodeList)
                {
                    //插入流水表
                    var modelAssemblyBasis = new assembly_basis()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A",
                        pro_req_num = model.ProductReqNum
                    };
                    // A failed insert on any serial rolls back the whole batch, including serials
                    // inserted earlier in the loop.
                    if (!_assemblyBasisRepository.Insert(modelAssemblyBasis))
                    {
                        _unitOfWork.RollBackTran();
                        strResult = Lang.KH2(130389, "【普通生码】条码【{0}】插入assemblyBasis失败", item);
                        return strResult;
                    }

                    //插入状态表
                    var modelAssemblyStatus = new assembly_status()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A",
                        serial_status = "G",
                        exterior_grade = exGrade,
                        el_grade = "",
                        final_grade = exGrade,
                        process_idx = 1,
                        process_code = "P01",
                        create_date = DateTimeNow,
                        last_update = DateTimeNow,
                        ex_workorder = model.WorkOrder, //外部工单一般与工单相同
                        pack_workorder = model.WorkOrder, //装箱工单一般与工单相同
                        jbox_status = "",
                        ny_result = "",
                        pass_flag = "",
                        prefix = model.Prefix,
                        suffix = model.Suffix,
                        waterCode = item.Substring(model.Prefix.Length,model.WaterCodeLength)//为条码头去头去尾
                    };
                    // The waterCode above is model.WaterCodeLength characters taken right after
                    // the prefix. Example: Prefix "AB", WaterCodeLength 4 and serial "AB0012X"
                    // give "0012". A serial too short for that throws ArgumentOutOfRangeException,
                    // which the catch turns into a rollback.
                    if (!_assemblyStatusRepository.Insert(modelAssemblyStatus))
                    {
                        _unitOfWork.RollBackTran();
                        strResult = Lang.KH2(130389, "【普通生码】条码【{0}】插入assemblyBasis失败", item);
                        return strResult;
                    }
                }

                // The range log treats BeginWaterCode as a number and the batch as contiguous.
                // Example: BeginWaterCode "0101" with CreateCount 50 records BeginLot 101 and
                // EndLot 150. A non-numeric start makes int.Parse throw, which rolls back
                // everything inserted above. WaterCode stores the waterCodeLength argument, not
                // model.WaterCodeLength.
                var modelCreateLog = new rule_seq_ctrl_assembly_ALL()
                {
                    prefix = model.Prefix,
                    WaterCode = waterCodeLength,
                    BeginLot = int.Parse(model.BeginWaterCode),
                    EndLot = int.Parse(model.BeginWaterCode) + model.CreateCount-1,
                    CreatTime = DateTimeNow,
                    CreatUser = user
                };
                if (!_ruleSeqCtrlAssemblyAllRepository.Insert(modelCreateLog))
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21032, "【普通生码】条码段记录失败");
                    return strResult;
                }
                //更新工单sn字段
                if (!_workOrderRepository.UpdateSn(model.WorkOrder))
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21033, "【普通生码】工单更新失败");
                    return strResult;
                }

                // The rows just inserted are read back from assembly_status by serial and handed
                // to the caller through tableData.
                tableData = _assemblyStatusRepository.QueryList(it => model.BarCodeList.Contains(it.serial_nbr));
                if (!tableData.Any())
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21034, "【乱码生码】表格数据获取失败");
                }

                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                //写日志
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                strResult = Lang.KH2(20690, "【普通生码】执行异常");
                
            }
            
            return strResult;
        }
        /// <summary>
        /// Follows the BarCodeAll insert flow without the range log row, and adds two steps. The
        /// prefix-suffix sequence row is always passed to Update with CreateCount. The batch is
        /// refused when it would exceed the work order's remaining planned quantity. assembly_basis
        /// rows here carry no pro_req_num.
        /// </summary>
        private string BarCodeOem(CreateBarCodeModel model,out List<assembly_status> tableData)
        {
            string strResult = "";
            tableData = new List<assembly_status>();
            try
            {
                _unitOfWork.BeginTran();
                var tableDataExgrade = _workOrderRepository.GetExGrade(model.WorkOrder);
                if (!tableDataExgrade.Any() && tableDataExgrade.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21035, "【代工生码】exGrade获取为空");
                    return strResult;
                }
                short exGradeId = tableDataExgrade.FirstOrDefault().ex_grade_id ?? 0;
                string exGrade = tableDataExgrade.FirstOrDefault().ex_grade_value;


                if (string.IsNullOrEmpty(exGrade) || exGradeId <= 0)
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21036, "【代工生码】找不到组件默认等级，请检查客户代码配置");
                    return strResult;
                }
                //检索是否有相同的前后缀
                string preSuffix = model.Prefix + model.Suffix;
                var seqCtrlAssemblyOem = _seqCtrlAssemblyOemRepository.QuerySingle(it => it.presuffix == preSuffix);
                if (seqCtrlAssemblyOem == null || seqCtrlAssemblyOem.seq_nbr <= 0)
                {
                    //插入
                    var modelInsert = new seq_ctrl_assembly_oem()
                    {
                        presuffix = preSuffix,
                        seq_nbr = model.CreateCount
                    };
                    if (!_seqCtrlAssemblyOemRepository.Insert(modelInsert))
                    {
                        _unitOfWork.RollBackTran();
                        strResult = Lang.KH2(21037, "【代工生码】前后缀与位数绑定关系插入失败");
                        return strResult;
                    }
                }
                // Update runs both when the row was just inserted above and when it already
                // existed.
                if (!_seqCtrlAssemblyOemRepository.Update(model.CreateCount, preSuffix))
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21038, "【代工生码】前后缀与位数绑定关系更新失败");
                    return strResult;
                }

                // Remaining quantity is plan_qty minus all assembly_status rows already on the
                // work order. Example: plan_qty 100 with 80 existing rows leaves 20, so a
                // 25-serial batch is rejected and a 20-serial batch passes. If the work order row
                // is not found, the check is skipped.
                int isDoneCount = _assemblyStatusRepository.QueryList(x => x.workorder == model.WorkOrder).Count;
                var workorder = _workOrderRepository.QuerySingle(x => x.workorder == model.WorkOrder);
                if(workorder!=null && (workorder.plan_qty - isDoneCount) < model.BarCodeList.Count)
                {
                    _unitOfWork.RollBackTran();
                    strResult =  "生码数量小于工单剩余数量，请检查生码数量";
                    return strResult;
                }

                DateTime DateTimeNow = DateTime.Now;
                //循环插入生码
                foreach (var item in model.BarCodeList)
                {
                    //插入流水表
                    var modelAssemblyBasis = new assembly_basis()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A"
                    };
                    if (!_assemblyBasisRepository.Insert(modelAssemblyBasis))
                    {
                        _unitOfWork.RollBackTran();
                        strResult = Lang.KH2(130387, "【代工生码】条码（{item}）插入assemblyBasis失败", item);
                        return strResult;
                    }
                    //插入状态表
                    var tempWaterCode = item.Substring(model.Prefix.Length);
                    // After the prefix is cut from the front, this cuts the suffix from the end.
                    // Example: Prefix "AB", Suffix "X" and serial "AB0012X" give "0012X" and then
                    // "0012". A serial shorter than prefix plus suffix throws, and the catch rolls
                    // back.
                    tempWaterCode = tempWaterCode.Substring(0, tempWaterCode.Length - model.Suffix.Length);
                    var modelAssemblyStatus = new assembly_status()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A",
                        serial_status = "G",
                        exterior_grade = exGrade,
                        el_grade = "",
                        final_grade = exGrade,
                        process_idx = 1,
                        process_code = "P01",
                        create_date = DateTimeNow,
                        last_update = DateTimeNow,
                        jbox_status = "",
                        ny_result = "",
                        prefix = model.Prefix,
                        suffix = model.Suffix,
                        waterCode = tempWaterCode,
                        ex_workorder = model.WorkOrder, //外部工单一般与工单相同
                        pack_workorder = model.WorkOrder, //装箱工单一般与工单相同
                        pass_flag = ""
                    };
                    if (!_assemblyStatusRepository.Insert(modelAssemblyStatus))
                    {
                        _unitOfWork.RollBackTran();
                        strResult = Lang.KH2(130387, "【代工生码】条码（{item}）插入assemblyBasis失败", item);
                        return strResult;
                    }
                }
                //更新工单sn字段
                if (!_workOrderRepository.UpdateSn(model.WorkOrder))
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21039, "【代工生码】工单更新失败");
                    return strResult;
                }
                
                tableData = _assemblyStatusRepository.QueryList(it => model.BarCodeList.Contains(it.serial_nbr));
                if (!tableData.Any())
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21040, "【乱码生码】表格数据获取失败");
                }

                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                //写日志
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                strResult = Lang.KH2(20691, "【代工生码】执行异常");
                
            }
            
            return strResult;
        }
        /// <summary>
        /// Stores serials without prefix or suffix structure: no sequence row and no range log are
        /// written. The status rows carry no prefix, suffix, waterCode, ex_workorder or
        /// pack_workorder. It shares the grade check and the remaining-quantity check of
        /// BarCodeOem.
        /// </summary>
        private string BarCodeMessy(CreateBarCodeModel model,out List<assembly_status> tableData)
        {
            string strResult = "";
            tableData = new List<assembly_status>();
            try
            {
                _unitOfWork.BeginTran();
                var tableDataExgrade = _workOrderRepository.GetExGrade(model.WorkOrder);
                if (!tableDataExgrade.Any() && tableDataExgrade.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21042, "【乱码生码】exGrade获取为空");
                    return strResult;
                }
                short exGradeId = tableDataExgrade.FirstOrDefault().ex_grade_id ?? 0;
                string exGrade = tableDataExgrade.FirstOrDefault().ex_grade_value;


                if (string.IsNullOrEmpty(exGrade) || exGradeId <= 0)
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21043, "【乱码生码】找不到组件默认等级，请检查客户代码配置");
                    return strResult;
                }
                int isDoneCount = _assemblyStatusRepository.QueryList(x => x.workorder == model.WorkOrder).Count;
                var workorder = _workOrderRepository.QuerySingle(x => x.workorder == model.WorkOrder);
                // The arithmetic matches BarCodeOem: plan_qty 100 with 80 existing rows refuses
                // any batch larger than 20.
                if (workorder != null && workorder.plan_qty - isDoneCount < model.BarCodeList.Count)
                {
                    _unitOfWork.RollBackTran();
                    strResult = "生码数量大于工单剩余数量，请检查生码数量";
                    return strResult;
                }
                DateTime DateTimeNow = DateTime.Now;
                foreach (var item in model.BarCodeList)
                {
                    //插入流水表
                    var modelAssemblyBasis = new assembly_basis();
                    // A serial already present in assembly_basis keeps its existing row and only
                    // gets a new assembly_status row. The other two paths insert assembly_basis
                    // without this check.
                    if (_assemblyBasisRepository.QueryList(x=>x.serial_nbr==item).Count==0)
                    {
                        modelAssemblyBasis.serial_nbr = item;
                        modelAssemblyBasis.workorder = model.WorkOrder;
                        modelAssemblyBasis.product_code = model.ProductCode;
                        modelAssemblyBasis.schedule_nbr = "N/A";
                        if (!_assemblyBasisRepository.Insert(modelAssemblyBasis))
                        {
                            _unitOfWork.RollBackTran();
                            strResult = Lang.KH2(130385, "【乱码生码】条码【{0}】插入assemblyBasis失败", item);
                            return strResult;
                        }
                    }
                    
                    //插入状态表
                    var modelAssemblyStatus = new assembly_status()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A",
                        serial_status = "G",
                        exterior_grade = exGrade,
                        el_grade = "",
                        final_grade = exGrade,
                        process_idx = 1,
                        process_code = "P01",
                        create_date = DateTimeNow,
                        last_update = DateTimeNow,
                        jbox_status = "",
                        ny_result = "",
                        pass_flag = ""
                    };
                    // The status insert has no existence check. Whatever the repository's Insert
                    // returns decides the outcome, and false rolls back the whole batch.
                    if (!_assemblyStatusRepository.Insert(modelAssemblyStatus))
                    {
                        _unitOfWork.RollBackTran();
                        strResult = Lang.KH2(130385, "【乱码生码】条码【{0}】插入assemblyBasis失败", item);
                        return strResult;
                    }
                }
                //更新工单sn字段
                if (!_workOrderRepository.UpdateSn(model.WorkOrder))
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21044, "【乱码生码】工单更新失败");
                    return strResult;
                }

                tableData = _assemblyStatusRepository.QueryList(it => model.BarCodeList.Contains(it.serial_nbr));
                if (!tableData.Any())
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(21034, "【乱码生码】表格数据获取失败");
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                //写日志
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                strResult = Lang.KH2(20692, "【乱码生码】执行异常");
                
            }
            
            return strResult;
        }

        /// <summary>
        /// Confirms FirstBarCode exists in assembly_status, then writes one assembly_Reprintlog row
        /// with the template, user and reason. process_name is fixed and pc_id is left empty.
        /// Returns "" on success; the label text is assembled by ReprintBarCode.
        /// </summary>
        private string Reprint(ReprintBarCodeModel model,string user)
        {
            string strResult = "";
            try
            {
                _unitOfWork.BeginTran();
                var tableData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.FirstBarCode);
                if (tableData == null)
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(20676, "【单条补打】获取生码信息失败");
                    return strResult;
                }
                //插入补打记录
                var modelReprintlog = new assembly_Reprintlog()
                {
                    serial_nbr = model.FirstBarCode,
                    PrintTemplate = model.MarkLabelName,
                    process_name = "生码补打",
                    create_date = DateTime.Now,
                    op_id = user,
                    pc_id = "",
                    Reason = model.ReprintReason
                };
                if (!_assemblyReprintLogRepository.Insert(modelReprintlog))
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(20681, "【单条补打】日志插入失败");
                    return strResult;
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                //写日志
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                strResult = Lang.KH2(20682, "【单条补打】执行异常");
            }
            return strResult;
        }
        /// <summary>
        /// Asks the repository for the status rows between FirstBarCode and LastBarCode for the
        /// given Suffix, then writes one reprint log per returned row in a single transaction.
        /// count is set before the loop, so after a later insert failure it still holds the matched
        /// total; ReprintBarCode ignores count whenever a message comes back.
        /// </summary>
        private string ReprintBatch(ReprintBarCodeModel model, string user, out int count)
        {
            count = 0;
            string strResult = "";
            try
            {
                _unitOfWork.BeginTran();
                var tableData = _assemblyStatusRepository.Reprint(model.FirstBarCode,model.LastBarCode,model.Suffix);
                if (!tableData.Any())
                {
                    _unitOfWork.RollBackTran();
                    strResult = Lang.KH2(20676, "【单条补打】获取生码信息失败");
                    return strResult;
                }
                count = tableData.Count;
                foreach (var item in tableData)
                {
                    //插入补打记录
                    var modelReprintlog = new assembly_Reprintlog()
                    {
                        serial_nbr = item.serial_nbr,
                        PrintTemplate = model.MarkLabelName,
                        process_name = "生码补打",
                        create_date = DateTime.Now,
                        op_id = user,
                        pc_id = "",
                        Reason = model.ReprintReason
                    };
                    // Each log row takes its own DateTime.Now, so times within one batch can
                    // differ slightly.
                    if (!_assemblyReprintLogRepository.Insert(modelReprintlog))
                    {
                        _unitOfWork.RollBackTran();
                        strResult = Lang.KH2(20677, "【多条补打】日志插入失败");
                        return strResult;
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                //写日志
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                strResult = Lang.KH2(20678, "【多条补打】执行异常");
            }
            return strResult;
        }

        /// <summary>
        /// code must already be a list joined by "','". Example: "SN1','SN2" becomes IN
        /// ('SN1','SN2'). The left joins add one row per process configured in the serial's
        /// work-order process group. A serial can therefore appear several times, once per
        /// wo_process_idx, each time with its own serial_process_idx.
        /// </summary>
        public List<AssemblyMode> GetAssemblyStatusList(string code)
        {
            var sql = @"SELECT a.serial_nbr,a.workorder,a.process_idx serial_process_idx,c.process_code,c.process_idx wo_process_idx
                                FROM assembly_status a
                                left join New_WorkOrder_info b on a.workorder=b.workorder
                                left join config_process c on b.ProcessGroupId=c.process_group_id
                                where a.serial_nbr IN ('" + EscapeSqlList(code) + "')";
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);

            // The dynamic result is serialized to JSON and read back as AssemblyMode, which maps
            // columns onto properties by name. The SELECT aliases must keep matching
            // AssemblyMode's property names.
            var dataStr = JsonConvert.SerializeObject(data);
            var dataResponse = JsonConvert.DeserializeObject<List<AssemblyMode>>(dataStr);
            return dataResponse;
        }

        /// <summary>
        /// SerialSource is a single serial, unlike the joined list GetBarIsDownload takes. The int
        /// returned is whatever the repository derives from the query.
        /// </summary>
        public int GetBarIsUseDownload(string SerialSource)
        {
            string sql = "SELECT serial_nbr FROM serial_Distribute_log where serial_nbr = '" + EscapeSql(SerialSource) + "'";
            int cont = _assemblyStatusRepository.GetBarIsUseDownloadBySql(sql);
            return cont;
        }
        public int GetBarIsDownload(string code)
        {
            // code uses the same "','" joined form as GetAssemblyStatusList.
            string sql = @"SELECT serial_nbr from serial_Distribute_log
                        WHERE serial_nbr IN ('" + EscapeSqlList(code) + "')";
            int cont = _assemblyStatusRepository.GetBarIsDownloadBySql(sql);
            return cont;
        }

        /// <summary>
        /// The first letter of process_code picks the query. "M" returns every visit of the serial
        /// at workstations of that process, one row per component lot recorded at the same
        /// workstation, with a missing lot shown as ''. "N" returns only the newest visit (highest
        /// aiid) with blank component columns. Any other letter leaves sql empty. An empty or null
        /// process_code throws before any query runs.
        /// </summary>
        public List<SerialTraceInfo> GetWorkstationVisitlist(string process_code,string serial_nbr)
        {
            string sql = string.Empty;
            if (process_code.Substring(0, 1) == "M")
            {
                sql = @"select a.schedule_nbr,a.wks_id, a.shift_type,a.operator, c.part_type,c.part_nbr,c.supplier_code,ISNULL(c.lot_nbr,'') lot_nbr
				from trace_workstation_visit a
				left join config_workstation b
				on a.wks_id = b.wks_id
				left join trace_componnet_lot c
				on a.serial_nbr = c.serial_nbr and c.wks_id = a.wks_id
				where b.process_code = '"+ EscapeSql(process_code) + @"'
				and a.serial_nbr = '"+ EscapeSql(serial_nbr) + @"'
                ";
            }
            else if (process_code.Substring(0, 1) == "N")
            {
                sql = @"SELECT top 1 a.schedule_nbr,a.wks_id, a.shift_type,a.operator,'' part_type,'' part_nbr,'' supplier_code,'' lot_nbr
                            FROM trace_workstation_visit a
                            inner join config_workstation c on a.wks_id=c.wks_id and c.process_code='"+ EscapeSql(process_code) + @"'
                            where a.serial_nbr='" + EscapeSql(serial_nbr) + @"' order by aiid desc";
            }
            var data = _traceWorkstationVisitRepository.GetDataBySql(sql);

            // This uses the same JSON round trip as GetAssemblyStatusList, so the column aliases
            // must match SerialTraceInfo.
            var dataStr = JsonConvert.SerializeObject(data);
            var dataResponse = JsonConvert.DeserializeObject<List<SerialTraceInfo>>(dataStr);
            return dataResponse;
        }

        /// <summary>
        /// Back-fills one station for a serial inside one transaction. It inserts a
        /// trace_workstation_visit row. For a process starting with "M", it inserts component lots
        /// and optionally deducts material. Finally it moves the serial's assembly_status to the
        /// process_idx and process_code of req.v_process_code. The "M" test reads the process
        /// argument, while the final lookup uses req.v_process_code. Success returns a fixed
        /// success text. Every failure rolls back and returns one shared error text, with details
        /// only in the log.
        /// </summary>
        public string ComponentReplenish(SPWksAndComponentRequest req, string process,bool deduct)
        {
            try
            {
                _unitOfWork.BeginTran();
                trace_workstation_visit model = new trace_workstation_visit();
                model.serial_nbr = req.v_serial;
                model.schedule_nbr = req.v_schedule;
                model.wks_id = req.v_wks;
                model.wks_visit_date = DateTime.Now;
                model.visit_type = req.v_ser_status;
                // Convert.ToByte throws for non-numeric text or values outside 0 to 255, which
                // lands in the catch and rolls back.
                model.shift_type = Convert.ToByte(req.v_shift_type);
                model.Operator = req.username;
                // autoid is the value SaveTraceWorkstationVisit returns; anything below 1 counts
                // as failure. Each component row below stores it in wks_visit_aiid.
                int autoid = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(model);
                if (autoid < 1)
                {
                    _logger.LogError("条码补站", "条码补站trace_workstation_visit插入失败,参数:" + JsonConvert.SerializeObject(model));
                    _unitOfWork.RollBackTran();
                    return "【条码补站】执行异常";
                }
                if (process.Substring(0,1)=="M"&&req.info.Count() > 0)
                {
                    string sql = "", sql2="";
                    // sql grows into one multi-row INSERT. sql2 is set only after at least one
                    // item with a part_type is appended, so an empty sql2 means no component rows.
                    // The trailing comma is trimmed before execution. Example: autoid 12 and two
                    // items with part types give "... VALUES ( 12, ...), ( 12, ...)".
                    sql = "INSERT INTO [dbo].[trace_componnet_lot]([wks_visit_aiid], [serial_nbr], [wks_id], [wks_visit_date], [part_type], [part_nbr], [supplier_code], [lot_nbr]) VALUES ";
                    string lot_nbr = "";
                    foreach (var item in req.info)
                    {
                        if (item.part_type != null)
                        {
                            // The visit time is formatted by Lucid and written into each component
                            // row, so every component row carries the same time as its visit row.
                            string times = model.wks_visit_date.Lucid(true, true, true);
                            sql = sql + " ( " + autoid.ToString() + ", '" + EscapeSql(req.v_serial) +
                                "', '" + EscapeSql(req.v_wks) +
                                "', '" + times +
                                "', '" + EscapeSql(item.part_type) +
                                "', '" + EscapeSql(item.part_nbr) +
                                "', '" + EscapeSql(item.supplier_code) +
                                "', N'" + EscapeSql(item.lot_nbr) + "'),";
                            sql2 = sql;
                        }
                        // Deduction depends on lot_nbr alone, independent of part_type. Each
                        // statement subtracts serial_requirement and clamps at zero. Example:
                        // remaining 2 with requirement 3 becomes 0, and remaining 10 with
                        // requirement 3 becomes 7.
                        if (item.lot_nbr != null)
                        {
                            // 是否扣减物料
                            if (deduct)
                            {
                                lot_nbr = lot_nbr + @"UPDATE pack_material_lot 
                                            SET lot_qty_remaining = CASE 
                                                WHEN lot_qty_remaining - serial_requirement < 0 THEN 0
                                                ELSE lot_qty_remaining - serial_requirement
                                            END
                                            where lot_nbr = '" + EscapeSql(item.lot_nbr) + "';";
                            }

                        }
                    }
                    if (sql2 != "")
                    {
                        var result = _traceComponnetLotRepository.InsetBySql(sql2.TrimEnd(','));
                        // 是否扣减物料
                        if (deduct)
                        {
                            // The deduction statements run only when at least one component row
                            // was built, because they sit inside the sql2 check.
                            _packMaterialLotRepository.ExecuteSql(lot_nbr);
                        }
                        // result is compared with the number of items that have a part_type, which
                        // equals the number of VALUES groups appended. Any difference rolls back.
                        if (result != req.info.Count(x => x.part_type != null))
                        {
                            _logger.LogError("条码补站", "条码补站trace_componnet_lot插入数据不符,(" + result.ToString() + "/" + req.info.Count().ToString() + "),参数:" + sql);
                            _unitOfWork.RollBackTran();
                            return "【条码补站】执行异常";
                        }
                    }
                }

                // Finds the process_idx that req.v_process_code has in the process group of the
                // serial's work order. No row means that code is not configured for the group.
                var new_sql = @"SELECT top 1 c.process_idx
                                     FROM  mes_main.dbo.assembly_status a
                                     LEFT JOIN mes_main.dbo.New_WorkOrder_info b on a.workorder =b.workorder
                                     LEFT JOIN mes_main.dbo.config_process c on b.ProcessGroupId = c.process_group_id
                                     where a.serial_nbr = '" + EscapeSql(req.v_serial)+"' and c.process_code = '"+ EscapeSql(req.v_process_code) +"'";
                var result_ = _assemblyStatusRepository.GetBySQL(new_sql);
                if (result_.Count<1)
                {
                    _logger.LogError("条码补站", "条码补站获取流程配置失败,流程" + req.v_process_code + ",请检查表config_process");
                    _unitOfWork.RollBackTran();
                    return "【条码补站】执行异常";
                }
                // process_idx goes into the statement as a bare number; only the process code and
                // serial are quoted.
                string update_sql= " update assembly_status set process_idx= " 
                                     + result_[0].process_idx + ",process_code='"+ EscapeSql(req.v_process_code) + "'"+
                                     "  where serial_nbr='"+EscapeSql(req.v_serial)+"'";
                var upResult = _assemblyStatusRepository.ExecuteSql(update_sql);
                // Zero affected rows means there is no assembly_status row for req.v_serial. That
                // also rolls back the transaction holding the visit and lot inserts made above.
                if (upResult<1)
                {
                    _logger.LogError("条码补站", "条码补站assembly_status修改失败,参数:" + update_sql);
                    _unitOfWork.RollBackTran();
                    return "【条码补站】执行异常";
                }
                 _unitOfWork.CommitTran();
                return "补站成功";
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                //写日志
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return "【条码补站】执行异常";
            }
        }

        /// <summary>
        /// Builds a CodeGenerate over the model and two repositories and returns whatever its
        /// CreateMaxWaterCode produces. No transaction is opened here.
        /// </summary>
        public string CreateMaxWaterCode(CreateBarCodeModel model)
        {
            CodeGenerate codeGenerate = new CodeGenerate(model, _assemblyStatusRepository, _workOrderInfoRepository);

            return codeGenerate.CreateMaxWaterCode(_workOrderRepository);
        }

        /// <summary>
        /// True only when the query returns at least two rows and the first two both have
        /// Serial_status "G", the status the BarCode methods give new serials. Passing the same
        /// serial twice yields one row from the IN list and therefore false.
        /// </summary>
        public bool CheckBarcodeNormal(string firstSerial, string secondSerial)
        {
            var sql = "SELECT Serial_status FROM mes_main.dbo.assembly_status WHERE serial_nbr IN ('"
                              + EscapeSql(firstSerial) + "','" + EscapeSql(secondSerial) + "')";
            var result = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);

            if (result.Count >= 2 && result[0].Serial_status == "G" && result[1].Serial_status == "G")
                return true;
            else
                return false;

        }

        /// <summary>
        /// Summarises what is left of a work order before transfer. Any pallet with pallet_status 0
        /// throws immediately. Otherwise up to two entries are returned. One sums pallet_qty over
        /// pallets with status 1. The other counts serials with no pallet_nbr and a serial_status
        /// other than "S". Example: two status-1 pallets of 30 and 5 loose serials give entries of
        /// 60 and 5; neither gives an empty list.
        /// </summary>
        public List<TransMoonTransWoRequest> GetWoCanTransInfo(string workOrder)
        {
            var result = new List<TransMoonTransWoRequest>();
            var sql = "select * from pack_pallets where pallet_status = 0 and workorder = '" + EscapeSql(workOrder) + "'";
            if (_packPalletsRepository.Query<pack_pallets>(sql).ToList().Count() > 0)
                throw new Exception("工单：" + workOrder + " 存在未封箱完成的托盘，请先进行托盘删托！");
            sql = "select * from pack_pallets where pallet_status = 1 and workorder = '" + EscapeSql(workOrder) + "'";
            var list1 = _packPalletsRepository.Query<pack_pallets>(sql).ToList();
            if (list1.Count() > 0)
            {
                result.Add(new TransMoonTransWoRequest()
                {
                    workorder = workOrder,
                    type = "包装完成未入库",
                    number = list1.Sum(x => x.pallet_qty)
                });
            }
            
            // Query<T> takes arbitrary SQL and a target type, so the pallet repository also reads
            // assembly_status here.
            var sql2 = "select * from assembly_status where (pallet_nbr is null or pallet_nbr = '') and serial_status <> 'S' and workorder = '" + EscapeSql(workOrder) + "'";
            var list2 = _packPalletsRepository.Query<assembly_status>(sql2).ToList();
            if (list2.Count() > 0)
            {
                result.Add(new TransMoonTransWoRequest()
                {
                    workorder = workOrder,
                    type = "未包装",
                    number = list2.Count()
                });
            }
            return result;
        }

        /// <summary>
        /// Lists the serials of one work order between beginsn and endsn, each labelled by whether
        /// serial_Distribute_log holds it. The bounds compare as strings, so "SN10" falls between
        /// "SN1" and "SN2". Only serials of equal length with a shared prefix order numerically.
        /// </summary>
        public List<SnReponseModel> GetAllSNPrintInfo(SnRequestModel model)
        {
            var datalist = new List<SnReponseModel>();

                      string sql = $@"SELECT
    a.serial_nbr,
    a.workorder,
    CASE
        WHEN b.serial_nbr IS NULL THEN '未下发'
        ELSE '已下发'
    END AS status
FROM
    assembly_status a
    LEFT JOIN serial_Distribute_log b ON a.serial_nbr = b.serial_nbr
WHERE
    a.workorder = '{EscapeSql(model.workorder)}'
    AND a.serial_nbr >= '{EscapeSql(model.beginsn)}'
    AND a.serial_nbr <= '{EscapeSql(model.endsn)}'";


            return _packMaterialLotRepository.Query<SnReponseModel>(sql).ToList();
        }
        //返回销售订单明细
        public List<OrderDataDetail> GetOrderDataDetail(string saleorder)
        {
            var rep = new List<OrderDataDetail>();
            // Returns all columns of every OrderDataDetail row for the sale order, or an empty
            // list.
            var sql = $"SELECT * FROM OrderDataDetail WHERE SaleOrder = '{EscapeSql(saleorder)}'";
            var data = _packMaterialLotRepository.Query<OrderDataDetail>(sql).ToList();
            return data;
        }

        /// <summary>
        /// Returns the requested serials that have already left the starting process code: "P01" by
        /// default, or "M10" for one Config.Profile value. Serials missing from assembly_status are
        /// not reported, so an empty result does not show that every serial exists.
        /// </summary>
        public List<string> GetErrorSerials(DisableSNRequest request)
        {
            List<string> result = new List<string>();
            string serials = string.Join("','", request.serials.Select(s => EscapeSql(s)));
            var sql = $"SELECT serial_nbr FROM assembly_status WHERE serial_nbr IN ('{serials}') AND process_code != 'P01'";
            if (Config.Profile == "天津英利")
            {
                sql = $"SELECT serial_nbr FROM assembly_status WHERE serial_nbr IN ('{serials}') AND process_code != 'M10'";
            }

            foreach (var data in _assemblyStatusRepository.Query<assembly_status>(sql))
            {
                result.Add(data.serial_nbr);
            }

            return result;
        }
        //作废序列号 
        public int ReissueSN(DisableSNRequest request)
        {
            // Deletes the distribution-log rows for the given serials and returns ExecuteSql's
            // result. No transaction is opened, and assembly_status is not changed.
            string serials = string.Join("','", request.serials.Select(s => EscapeSql(s)));
            var sql = $"DELETE FROM [mes_main].[dbo].[serial_Distribute_log] WHERE [serial_nbr] IN ('{serials}')";
            var row = _packMaterialLotRepository.ExecuteSql(sql);
            return row;

        }

        /// <summary>
        /// Doubles single quotes so a value stays inside one quoted SQL literal; for example, a'b
        /// becomes a''b. Any object is converted with ToString. null returns null, which string
        /// concatenation then treats as empty.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Splits on the "','" separator, escapes each part and rejoins, so the outer quotes the
        /// caller adds close the list. Example: "A','B'C" becomes "A','B''C". null returns null.
        /// </summary>
        private static string EscapeSqlList(string value)
        {
            if (value == null) return null;
            return string.Join("','", value.Split(new[] { "','" }, StringSplitOptions.None).Select(s => EscapeSql(s)));
        }
    }
}
