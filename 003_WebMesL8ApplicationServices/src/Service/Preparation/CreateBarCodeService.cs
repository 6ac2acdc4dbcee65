/*
 * Creates, reprints and tracks production serial numbers for work orders by reading and writing
 * assembly and trace tables through injected repositories. CreateBarCode picks one of three
 * private writers by create type: BarCodeAll, BarCodeOem or BarCodeMessy. Each writer opens a
 * transaction on the shared unit of work, checks the default grade, inserts one assembly_basis and
 * one assembly_status row per serial, updates the work order and reads the new rows back.
 * ReprintBarCode sends requests to Reprint or ReprintBatch, which only record reprint log rows.
 * The other public methods build SQL text, doubling single quotes in values through EscapeSql and
 * EscapeSqlList, for lookups, station catch-up, the distribution log and transfer checks. Every
 * transactional method begins and ends its transaction within one call, and most return an empty
 * string on success and a message otherwise.
 */
using Apewer.Source;
using AutoMapper;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Application.Services.IService.IPreparation;
using WebMes_L8.Application.Utils;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Preparation
{
    /// <summary>
    /// Stateless apart from the injected repositories, so every call depends only on its arguments
    /// and the database. All transactional methods share the same _unitOfWork instance, which means
    /// their BeginTran, CommitTran and RollBackTran calls act on one unit of work per service
    /// instance.
    /// </summary>
    public class CreateBarCodeService : ICreateBarCodeService
    {
        private readonly ILogger<CreateBarCodeService> _logger;
        /// <summary>
        /// Shared transaction controller. Every method that calls BeginTran must reach CommitTran
        /// or RollBackTran on each return path and in its catch block, or the unit of work is left
        /// with an open transaction.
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

        /// <summary>
        /// Besides pallet and lot work, _packMaterialLotRepository serves as a general SQL runner
        /// for serial_Distribute_log, assembly_status and OrderDataDetail queries further down.
        /// </summary>
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        /// <summary>
        /// All dependencies arrive by constructor injection and are stored without null checks. A
        /// missing registration only surfaces when a method first uses the null field.
        /// </summary>
        public CreateBarCodeService(ILogger<CreateBarCodeService> logger,
                                   IUnitOfWork unitOfWork,
                                   IWorkOrderRepository workOrderRepository,
                                   IAssemblyStatusRepository assemblyStatusRepository,
                                   IConfigWorkStationRepository configWorkStationRepository,
                                   ISeqCtrlAssemblyOemRepository seqCtrlAssemblyOemRepository,
                                   IAssemblyBasisRepository assemblyBasisRepository,
                                   IRuleSeqCtrlAssemblyAllRepository ruleSeqCtrlAssemblyAllRepository,
                                   IConfigMarkLabelsRepository configMarkLabelsRepository,
                                   IAssemblyReprintLogRepository assemblyReprintLogRepository,
                                   ITraceWorkstationVisitRepository traceWorkstationVisitRepository,
                                   ITraceComponnetLotRepository traceComponnetLotRepository,
                                   IPackMaterialLotRepository packMaterialLotRepository,
                                   IPackPalletsRepository packPalletsRepository,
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
        /// Lists work stations for process code "P01", which is also the process_code stamped on
        /// every newly created assembly_status row below.
        /// </summary>
        public List<object> GetWorkStationOption()
        {
            return _configWorkStationRepository.GetWorkStation("P01");
        }

        /// <summary>
        /// Invalid search input is not reported: a failed validation returns an empty PageItem with
        /// default paging values. Valid input is paged by the repository, which fills total through
        /// the ref parameter, and that count is copied into the result.
        /// </summary>
        public PageItem<object> GetPage(SearchWoForBarCodeModel model)
        {
            SearchWoForBarCodeModelValidator validator = new SearchWoForBarCodeModelValidator();
            if (!validator.Validate(model).IsValid) return new PageItem<object>();
            int total = 0;
            var res = _workOrderRepository.GetWoForBarCodePage(model, ref total);
            return new PageItem<object>() { DataList = res, Page = model.Page, PageSize = model.PageSize, Total = total };
        }

        public List<object> GetWoForBarCode(string areaCode)
        {
            return _workOrderRepository.GetWoForBarCode(areaCode);
        }

        /// <summary>
        /// The return value and lastBarCode disagree in one case. With no work order the method
        /// returns a message and lastBarCode stays "". With no rows both are "". Otherwise both
        /// hold the serial. Callers should read the out parameter to get the serial.
        /// </summary>
        public string GetLastBarCode(string workOrder, out string lastBarCode)
        {
            lastBarCode = "";
            if (string.IsNullOrEmpty(workOrder)) return Lang.KH2(132499, "工单未选择，无法获取");
            var res = _assemblyStatusRepository.GetLastBarCode(workOrder);
            // Uses the first row in whatever order the repository returns. For this method that
            // row is taken to be the latest serial of the work order.
            if (res.FirstOrDefault() == null) return "";
            lastBarCode = res.FirstOrDefault().serial_nbr;
            return lastBarCode;
        }


        /// <summary>
        /// Unlike GetLastBarCode, an empty work order throws here instead of returning a message.
        /// First() throws InvalidOperationException when the query returns no rows, so the ??
        /// fallback only covers a null element or a null serial.
        /// </summary>
        public string GetFirstBarCode(string workOrder)
        {
            if (string.IsNullOrEmpty(workOrder)) throw new Exception(Lang.KH2(132499, "工单未选择，无法获取"));
            var res = _assemblyStatusRepository.GetFirstBarCode(workOrder);
            return res.First()?.serial_nbr ?? "";
        }

        /// <summary>
        /// Returns only labels for process code P01 whose active_flag is 1. The name a caller picks
        /// ends up as MarkLabelName in the print result.
        /// </summary>
        public List<config_marklabels> GetMarkLabelOption()
        {
            return _configMarkLabelsRepository.QueryList(it => it.station_type == "P01" && it.active_flag == (byte)1);
        }

        /// <summary>
        /// Returns "" on success and a message otherwise. When it succeeds, printText carries the
        /// template name and print text, and tableData carries the rows just written. The out
        /// values keep their empty defaults whenever a message is returned.
        /// </summary>
        public string CreateBarCode(CreateBarCodeModel model, string user, out ReturnPrintModel printText, out List<assembly_status> tableData)
        {
            string returnStr = "";
            printText = new ReturnPrintModel();
            tableData = new List<assembly_status>();
            // Removes duplicates and empty strings before validation, so ["A","A","","B"] becomes
            // ["A","B"]. Null entries pass through. For the first two create types this list is
            // replaced by generated codes; only the third type uses it as input.
            model.BarCodeList = model.BarCodeList.Distinct().Where(v => v != "").ToList();

            switch (model.CreateType)
            {
                case (int)CreateTypeEnum.普通生码:
                    // Normal generation: validate the model, let CodeGenerate produce the serials,
                    // read the prefix, suffix and water-code length that apply, then write
                    // everything in BarCodeAll.
                    CreateBarCodeModelValidator validator = new CreateBarCodeModelValidator();
                    var result = validator.Validate(model);
                    if (!result.IsValid) return result.Errors[0].ErrorMessage;
                    CodeGenerate codeGen = new CodeGenerate(model, _assemblyStatusRepository, _workOrderInfoRepository);
                    int waterCodeLength = 0;
                    // CreateCode returns the serial list and reports a water-code length through
                    // waterCodeLength. BarCodeAll stores that length in the segment rule row.
                    // Cutting the water code out of each serial uses model.WaterCodeLength, which
                    // is set from GetPrefixSuffix just below.
                    model.BarCodeList = codeGen.CreateCode(_workOrderRepository, model.Module_identifier, model.Production_line, model.Solar_cell_identifier, out waterCodeLength);
                    //查找生码的前缀后缀
                    var prefixSuffix = codeGen.GetPrefixSuffix(model.WorkOrder, model.Module_identifier, model.Production_line, model.Solar_cell_identifier);
                    model.Prefix = prefixSuffix.Prefix;
                    model.Suffix = prefixSuffix.Suffix;
                    // BarCodeAll relies on these three values to cut the water code out of each
                    // serial. For example, serial "AB000123XY" with Prefix "AB" and
                    // WaterCodeLength 6 yields "000123".
                    model.WaterCodeLength = prefixSuffix.WaterCode;
                    returnStr = BarCodeAll(model, waterCodeLength, user, out tableData);
                    if (!string.IsNullOrEmpty(returnStr)) return returnStr;
                    printText.TemplateEnglishName = model.MarkLabelName;
                    // Print text has the form "first serial,repeat count,create count", for
                    // example "AB000123XY,2,50". Only the first generated serial is passed on.
                    printText.PrintText = string.Format("{0},{1},{2}", model.BarCodeList.FirstOrDefault(), model.RepeatTime, model.CreateCount);
                    return returnStr;
                // OEM generation uses CodeGenerate for the serial list but keeps the Prefix,
                // Suffix and WaterCodeLength that arrived in the request model.
                case (int)CreateTypeEnum.代工生码:
                    var oemValidator = new CreateBarCodeOemModelValidator();
                    var oemResult = oemValidator.Validate(model);
                    if (!oemResult.IsValid) return oemResult.Errors[0].ErrorMessage;
                    try
                    {
                        CodeGenerate oemCodeGen = new CodeGenerate(model, _assemblyStatusRepository, _workOrderInfoRepository);
                        int oemWaterCodeLength = 0;
                        try
                        {
                            // A failure while generating returns the raw exception message to the
                            // caller. Failures after this point return the generic localized
                            // message from the outer catch.
                            model.BarCodeList = oemCodeGen.CreateCode(_workOrderRepository, model.Module_identifier, model.Production_line, model.Solar_cell_identifier, out oemWaterCodeLength);
                            model.Prefix = model.Prefix;
                            model.Suffix = model.Suffix;
                            model.WaterCodeLength = model.WaterCodeLength;
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                            returnStr = ex.Message;
                            return returnStr;
                        }
                        // BarCodeOem owns its own transaction. A non-empty result means it already
                        // rolled back.
                        returnStr = BarCodeOem(model, out tableData);
                        if (!string.IsNullOrEmpty(returnStr)) return returnStr;
                        printText.TemplateEnglishName = model.MarkLabelName;
                        printText.PrintText = string.Format("{0},{1},{2}", model.BarCodeList.FirstOrDefault(), model.RepeatTime, model.CreateCount);
                        return returnStr;
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                        returnStr = Lang.KH2(130666, "执行异常");
                    }
                    return returnStr;
                case (int)CreateTypeEnum.乱码生码:
                    // The empty-list check comes before the validator so that a request with no
                    // usable barcodes gets this specific message.
                    if (!model.BarCodeList.Any()) return Lang.KH2(132500, "未输入任何条码，请检查");
                    CreateBarCodeMessyModelValidator messyValidator = new CreateBarCodeMessyModelValidator();
                    var messyResult = messyValidator.Validate(model);
                    if (!messyResult.IsValid) return messyResult.Errors[0].ErrorMessage;

                    try
                    {
                        // Looks up supplied serials that already exist in assembly_status, leaving
                        // out empty serials. If any match, nothing is written. For example,
                        // existing S1 and S3 out of [S1,S2,S3] produce a message listing "S1,S3",
                        // and S2 is not created either.
                        List<string> existBarCode = _assemblyStatusRepository.QueryList(it => model.BarCodeList.Contains(it.serial_nbr) && it.serial_nbr != "").Select(v => v.serial_nbr).ToList();
                        if (existBarCode.Any())
                        {
                            returnStr += Lang.KH2(130391, "存在重复码。【{0}】", new[] { string.Join(',', existBarCode) });
                            return returnStr;
                        }
                        // BarCodeMessy writes rows only after the duplicate check above has passed
                        // for the whole list.
                        returnStr = BarCodeMessy(model, out tableData);
                        if (!string.IsNullOrEmpty(returnStr)) return returnStr;
                        // Only the template name is set for this type. PrintText keeps its default
                        // from the top of the method.
                        printText.TemplateEnglishName = model.MarkLabelName;
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                        returnStr = Lang.KH2(130666, "执行异常");
                    }
                    return returnStr;
                default:
                    // Any CreateType value outside the three enum cases lands here, and nothing is
                    // written.
                    return Lang.KH2(132502, "未识别的生码类型");
            }

        }

        /// <summary>
        /// An empty LastBarCode means a single reprint of FirstBarCode. Otherwise the range from
        /// FirstBarCode to LastBarCode is reprinted. Both paths only write log rows and return
        /// print text for the caller to print.
        /// </summary>
        public string ReprintBarCode(ReprintBarCodeModel model, string user, out ReturnPrintModel printText)
        {
            string returnStr = "";
            printText = new ReturnPrintModel();
            ReprintBarCodeModelValidator validator = new ReprintBarCodeModelValidator();
            var result = validator.Validate(model);
            if (!result.IsValid) return result.Errors[0].ErrorMessage;
            try
            {
                if (string.IsNullOrEmpty(model.LastBarCode))
                {
                    returnStr = Reprint(model, user);
                    if (!string.IsNullOrEmpty(returnStr)) return returnStr;
                    printText.TemplateEnglishName = model.MarkLabelName;
                    // A single reprint always reports a count of 1, for example "S100,2,1".
                    printText.PrintText = string.Format("{0},{1},1", model.FirstBarCode, model.RepeatTime);
                }
                else
                {
                    // The count is the number of serials the range query found and logged, so the
                    // print text matches what was logged.
                    returnStr = ReprintBatch(model, user, out int count);
                    if (!string.IsNullOrEmpty(returnStr)) return returnStr;
                    printText.TemplateEnglishName = model.MarkLabelName;
                    printText.PrintText = string.Format("{0},{1},{2}", model.FirstBarCode, model.RepeatTime, count);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                returnStr = Lang.KH2(130666, "执行异常");
            }
            return returnStr;
        }

        /// <summary>
        /// Applies only when the work order's WoAttributeData row with code LaminatedModule has the
        /// value "YES". The serials then get the work order's normal power and current gears, with
        /// EL grade and final grade set to "A".
        /// </summary>
        public void DoWritePower(string workorder, List<string> serials)
        {
            string sql = $"SELECT * FROM WoAttributeData WHERE WorkOrder = '{EscapeSql(workorder)}' AND Code = 'LaminatedModule'";
            var laminatedModule = _assemblyStatusRepository.Query<WoAttributeData>(sql)?.FirstOrDefault();
            // A missing row, a row for which IsDefault reports true, or any value other than "YES"
            // leaves the serials untouched.
            if (laminatedModule != null && !laminatedModule.IsDefault() && laminatedModule.Value == "YES")
            {
                // 查询功率和电流档位
                string gearSql = $@"SELECT 
                                MAX(CASE WHEN Type = 'NormalPowerGear' THEN Gear END) AS 功率,
                                MAX(CASE WHEN Type = 'NormalCurrentGear' THEN Gear END) AS 电流
                            FROM NormalGear 
                            WHERE WorkOrder = '{EscapeSql(workorder)}'";
                // The pivot returns a single row: the first column holds the power gear and the
                // second the current gear, each the MAX over rows of its type. A type with no rows
                // gives a null in its column.
                var resdt = _assemblyStatusRepository.Query(gearSql);
                var power = resdt.Text(0, 0);
                var current = resdt.Text(0, 1);
                // The serial list is joined into an IN list of quoted values, so ["S1","S2"]
                // becomes ('S1','S2'). An empty list becomes ('').
                string updateSql = $@"UPDATE assembly_status SET power_grade = '{power}', current_grade = '{current}', el_grade = 'A', final_grade = 'A'
                              WHERE serial_nbr in ('{string.Join("','", serials.Select(EscapeSql))}')";
                _assemblyStatusRepository.Execute(updateSql);
            }
        }

        #region 业务
        /// <summary>
        /// 下达工单后生码，不分玻璃盒子流程（是否使用预留乱码）
        /// </summary>
        /// <param name="model"></param>
        /// <param name="waterCodeLength"></param>
        /// <param name="user"></param>
        /// <param name="tableData"></param>
        /// <returns></returns>
        private string BarCodeAll(CreateBarCodeModel model, int waterCodeLength, string user, out List<assembly_status> tableData)
        {
            // Returns "" on success. Every check that fails rolls back before returning its
            // message, so no partial batch of serials is left behind.
            string returnStr = "";
            tableData = new List<assembly_status>();
            try
            {
                _unitOfWork.BeginTran();
                #region 查询默认等级
                var exGradeList = _workOrderRepository.GetExGrade(model.WorkOrder);
                // When the list is empty, FirstOrDefault is also null, so an empty list stops
                // here. A list whose first element is null goes on to the next check, and the
                // exception raised there is handled by the catch block, which rolls back.
                if (!exGradeList.Any() && exGradeList.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21029, "【普通生码】exGrade获取为空");
                    return returnStr;
                }
                // The default grade needs a positive id and a non-empty value. That value becomes
                // both exterior_grade and final_grade of every new serial.
                if (exGradeList.FirstOrDefault().ex_grade_id == null || string.IsNullOrEmpty(exGradeList.FirstOrDefault().ex_grade_value) || exGradeList.FirstOrDefault().ex_grade_id <= 0)
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21030, "【普通生码】找不到组件默认等级，请检查客户代码配置");
                    return returnStr;
                }
                #endregion

                #region 处理前后缀与位数绑定
                // The binding key is prefix plus suffix, so "AB" and "XY" give "ABXY".
                string preSuffix = model.Prefix + model.Suffix;
                var seqCtrl = _seqCtrlAssemblyOemRepository.QuerySingle(it => it.presuffix == preSuffix);
                // A row is inserted only when the key has no row or its seq_nbr is zero or less,
                // seeded with CreateCount. An existing positive row is left unchanged here.
                if (seqCtrl == null || seqCtrl.seq_nbr <= 0)
                {
                    var seqData = new seq_ctrl_assembly_oem()
                    {
                        presuffix = preSuffix,
                        seq_nbr = model.CreateCount
                    };
                    var fla = _seqCtrlAssemblyOemRepository.Insert(seqData);
                    if (!fla)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = Lang.KH2(21031, "【普通生码】前后缀与位数绑定关系插入失败");
                        return returnStr;
                    }
                }
                #endregion

                var ex_grade = exGradeList.FirstOrDefault().ex_grade_value;
                #region 添加段记录
                // One timestamp is shared by the whole batch, so create_date and last_update are
                // identical across all of its serials and the segment row.
                DateTime time = DateTime.Now;
                foreach (var item in model.BarCodeList)
                {
                    var assemblyBasisData = new assembly_basis()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A"
                    };
                    // The assembly_basis row is inserted before the matching assembly_status row.
                    // A failure of either insert for any serial rolls back the whole batch.
                    var b = _assemblyBasisRepository.Insert(assemblyBasisData);
                    if (!b)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = Lang.KH2(130389, "【普通生码】条码【{0}】插入assemblyBasis失败", new[] { item });
                        return returnStr;
                    }
                    // The Substring call for waterCode throws when a serial is shorter than
                    // Prefix.Length plus WaterCodeLength. The catch block then rolls back and
                    // returns the generic message.
                    var assemblyStatusData = new assembly_status()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A",
                        serial_status = "G",
                        exterior_grade = ex_grade,
                        el_grade = "",
                        final_grade = ex_grade,
                        process_idx = 1,
                        process_code = "P01",
                        create_date = time,
                        last_update = time,
                        ex_workorder = model.WorkOrder,
                        pack_workorder = model.WorkOrder,
                        jbox_status = "",
                        ny_result = "",
                        pass_flag = "",
                        prefix = model.Prefix,
                        suffix = model.Suffix,
                        waterCode = item.Substring(model.Prefix.Length, model.WaterCodeLength)
                    };
                    var c = _assemblyStatusRepository.Insert(assemblyStatusData);
                    if (!c)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = Lang.KH2(130389, "【普通生码】条码【{0}】插入assemblyBasis失败", new[] { item });
                        return returnStr;
                    }
                }
                #endregion
                #region 添加条码填充段记录
                // Records the created range as numbers. For example, BeginWaterCode "000101" with
                // CreateCount 50 gives BeginLot 101 and EndLot 150. A non-numeric BeginWaterCode
                // makes int.Parse throw, which is caught and rolled back.
                rule_seq_ctrl_assembly_ALL ruleData = new rule_seq_ctrl_assembly_ALL()
                {
                    prefix = model.Prefix,
                    WaterCode = waterCodeLength,
                    BeginLot = int.Parse(model.BeginWaterCode),
                    EndLot = int.Parse(model.BeginWaterCode) + model.CreateCount - 1,
                    CreatTime = time,
                    CreatUser = user
                };
                if (!_ruleSeqCtrlAssemblyAllRepository.Insert(ruleData))
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21032, "【普通生码】条码段记录失败");
                    return returnStr;
                }
                #endregion

                #region 更新工单数量
                // UpdateSn runs after all inserts of the batch, in the same transaction.
                if (!_workOrderRepository.UpdateSn(model.WorkOrder))
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21033, "【普通生码】工单更新失败");
                    return returnStr;
                }
                #endregion

                #region 获取要给表格的数据
                // Reads back the rows just inserted, inside the open transaction, so the caller's
                // table shows exactly the created serials.
                tableData = _assemblyStatusRepository.QueryList(it => model.BarCodeList.Contains(it.serial_nbr));
                if (!tableData.Any())
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21034, "【乱码生码】表格数据获取失败");
                }
                #endregion
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception, including the Substring and int.Parse failures above, rolls back
                // the transaction and logs the message and stack trace.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                returnStr = Lang.KH2(20690, "【普通生码】执行异常");
            }
            return returnStr;
        }

        /// <summary>
        /// 下达工单后生码，不分玻璃盒子流程（是否使用预留乱码）
        /// </summary>
        /// <param name="model"></param>
        /// <param name="tableData"></param>
        /// <returns></returns>
        private string BarCodeOem(CreateBarCodeModel model, out List<assembly_status> tableData)
        {
            // Same flow as BarCodeAll with two differences: the prefix-suffix binding is updated
            // on every call, and the work order's remaining planned quantity is checked before any
            // serial is written.
            string returnStr = "";
            tableData = new List<assembly_status>();
            try
            {
                _unitOfWork.BeginTran();

                #region 查询默认等级
                var exGradeList = _workOrderRepository.GetExGrade(model.WorkOrder);

                // As in BarCodeAll, only an empty grade list stops here, and a null first element
                // is left to the next check and the catch block.
                if (!exGradeList.Any() && exGradeList.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21035, "【代工生码】exGrade获取为空");
                    return returnStr;
                }

                if (exGradeList.FirstOrDefault().ex_grade_id == null || string.IsNullOrEmpty(exGradeList.FirstOrDefault().ex_grade_value) || exGradeList.FirstOrDefault().ex_grade_id <= 0)
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21036, "【代工生码】找不到组件默认等级，请检查客户代码配置");
                    return returnStr;
                }
                #endregion

                #region 处理前后缀与位数绑定
                string preSuffix = model.Prefix + model.Suffix;
                var seqCtrl = _seqCtrlAssemblyOemRepository.QuerySingle(it => it.presuffix == preSuffix);
                // A row is inserted only when the key has none or its seq_nbr is zero or less. The
                // Update below then runs regardless.
                if (seqCtrl == null || seqCtrl.seq_nbr <= 0)
                {
                    var seqData = new seq_ctrl_assembly_oem()
                    {
                        presuffix = preSuffix,
                        seq_nbr = model.CreateCount
                    };
                    var fla = _seqCtrlAssemblyOemRepository.Insert(seqData);
                    if (!fla)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = Lang.KH2(21037, "【代工生码】前后缀与位数绑定关系插入失败");
                        return returnStr;
                    }
                }
                #endregion

                #region 更新前后缀与位数对应
                // Runs on every call, including right after the insert above. How seq_nbr changes
                // with CreateCount is up to the repository's Update, and a false result rolls
                // back.
                var updateFla = _seqCtrlAssemblyOemRepository.Update(model.CreateCount, preSuffix);
                if (!updateFla)
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21038, "【代工生码】前后缀与位数绑定关系更新失败");
                    return returnStr;
                }
                #endregion

                #region 判断剩余数量是否小于生码数量
                // Remaining capacity is plan_qty minus the serials already on the work order. For
                // example, plan 100 with 80 existing allows at most 20, so a request for 30 is
                // rejected. When no wo_mfg row is found the check is skipped.
                var woCount = _assemblyStatusRepository.QueryList(x => x.workorder == model.WorkOrder).Count;
                wo_mfg wo = _workOrderRepository.QuerySingle(x => x.workorder == model.WorkOrder);
                if (wo != null)
                {
                    if (wo.plan_qty - woCount < model.BarCodeList.Count)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = "生码数量小于工单剩余数量，请检查生码数量";
                        return returnStr;
                    }
                }
                #endregion

                #region 添加段记录
                DateTime time = DateTime.Now;
                foreach (var item in model.BarCodeList)
                {
                    var assemblyBasisData = new assembly_basis()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A"
                    };
                    // A failed assembly_basis insert for any serial rolls back the serials already
                    // inserted earlier in this batch.
                    var b = _assemblyBasisRepository.Insert(assemblyBasisData);
                    if (!b)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = Lang.KH2(130387, "【代工生码】条码（{item}）插入assemblyBasis失败", new[] { item });
                        return returnStr;
                    }
                    // The water code is the serial without its prefix and suffix. "AB000123XY"
                    // with prefix "AB" becomes "000123XY", and removing suffix "XY" leaves
                    // "000123". A serial shorter than prefix plus suffix makes Substring throw,
                    // which the catch block rolls back.
                    var serialWaterCode = item.Substring(model.Prefix.Length);
                    serialWaterCode = serialWaterCode.Substring(0, serialWaterCode.Length - model.Suffix.Length);
                    var assemblyStatusData = new assembly_status()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A",
                        serial_status = "G",
                        exterior_grade = exGradeList.FirstOrDefault().ex_grade_value,
                        el_grade = "",
                        final_grade = exGradeList.FirstOrDefault().ex_grade_value,
                        process_idx = 1,
                        process_code = "P01",
                        create_date = time,
                        last_update = time,
                        jbox_status = "",
                        ny_result = "",
                        prefix = model.Prefix,
                        suffix = model.Suffix,
                        waterCode = serialWaterCode,
                        ex_workorder = model.WorkOrder,
                        pack_workorder = model.WorkOrder,
                        pass_flag = ""
                    };
                    // A failed assembly_status insert also rolls back the whole batch.
                    var c = _assemblyStatusRepository.Insert(assemblyStatusData);
                    if (!c)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = Lang.KH2(130387, "【代工生码】条码（{item}）插入assemblyBasis失败", new[] { item });
                        return returnStr;
                    }
                }
                #endregion

                #region 更新工单数量
                // The work order update comes after all serial rows exist, inside the same
                // transaction.
                if (!_workOrderRepository.UpdateSn(model.WorkOrder))
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21039, "【代工生码】工单更新失败");
                    return returnStr;
                }
                #endregion

                #region 获取要给表格的数据
                // Reads back the inserted rows inside the open transaction for the caller's table.
                tableData = _assemblyStatusRepository.QueryList(it => model.BarCodeList.Contains(it.serial_nbr));
                if (!tableData.Any())
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21040, "【乱码生码】表格数据获取失败");
                }
                #endregion
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Rollback and logging for any exception in the OEM write path.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                returnStr = Lang.KH2(20691, "【代工生码】执行异常");
            }
            return returnStr;
        }

        /// <summary>
        /// 下达工单生码，乱码流程
        /// </summary>
        /// <param name="model"></param>
        /// <param name="tableData"></param>
        /// <returns></returns>
        private string BarCodeMessy(CreateBarCodeModel model, out List<assembly_status> tableData)
        {
            // Writes caller-supplied serials. CreateBarCode has already confirmed that none of
            // them exists in assembly_status, so only assembly_basis can already hold them.
            string returnStr = "";
            tableData = new List<assembly_status>();
            try
            {
                _unitOfWork.BeginTran();

                #region 查询默认等级
                var exGradeList = _workOrderRepository.GetExGrade(model.WorkOrder);

                // Only an empty grade list stops here, and a null first element is left to the
                // next check and the catch block.
                if (!exGradeList.Any() && exGradeList.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21042, "【乱码生码】exGrade获取为空");
                    return returnStr;
                }

                if (exGradeList.FirstOrDefault().ex_grade_id == null || string.IsNullOrEmpty(exGradeList.FirstOrDefault().ex_grade_value) || exGradeList.FirstOrDefault().ex_grade_id <= 0)
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21043, "【乱码生码】找不到组件默认等级，请检查客户代码配置");
                    return returnStr;
                }
                #endregion

                #region 判断剩余数量是否小于生码数量
                // Uses the same capacity rule as BarCodeOem. The check is skipped when the work
                // order row is missing.
                var woCount = _assemblyStatusRepository.QueryList(x => x.workorder == model.WorkOrder).Count;
                wo_mfg wo = _workOrderRepository.QuerySingle(x => x.workorder == model.WorkOrder);
                if (wo != null)
                {
                    if ((wo.plan_qty - woCount) < model.BarCodeList.Count)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = "生码数量小于工单剩余数量，请检查生码数量";
                        return returnStr;
                    }
                }
                #endregion

                #region 添加段记录
                DateTime time = DateTime.Now;
                foreach (var item in model.BarCodeList)
                {
                    // An assembly_basis row is inserted only when none exists for that serial. An
                    // existing basis row is reused as-is, even if it points to another work order.
                    if (_assemblyBasisRepository.QueryList(x => x.serial_nbr == item).Count == 0)
                    {
                        var assemblyBasisData = new assembly_basis()
                        {
                            serial_nbr = item,
                            workorder = model.WorkOrder,
                            product_code = model.ProductCode,
                            schedule_nbr = "N/A"
                        };
                        var b = _assemblyBasisRepository.Insert(assemblyBasisData);
                        if (!b)
                        {
                            _unitOfWork.RollBackTran();
                            returnStr = Lang.KH2(130385, "【乱码生码】条码【{0}】插入assemblyBasis失败", new[] { item });
                            return returnStr;
                        }
                    }

                    // These rows carry no prefix, suffix or waterCode, and no ex_workorder or
                    // pack_workorder, unlike the rows written by the other two paths.
                    var assemblyStatusData = new assembly_status()
                    {
                        serial_nbr = item,
                        workorder = model.WorkOrder,
                        product_code = model.ProductCode,
                        schedule_nbr = "N/A",
                        serial_status = "G",
                        exterior_grade = exGradeList.FirstOrDefault().ex_grade_value,
                        el_grade = "",
                        final_grade = exGradeList.FirstOrDefault().ex_grade_value,
                        process_idx = 1,
                        process_code = "P01",
                        create_date = time,
                        last_update = time,
                        jbox_status = "",
                        ny_result = "",
                        pass_flag = ""
                    };
                    // Any failed status insert rolls back the whole batch.
                    var c = _assemblyStatusRepository.Insert(assemblyStatusData);
                    if (!c)
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = Lang.KH2(130385, "【乱码生码】条码【{0}】插入assemblyBasis失败", new[] { item });
                        return returnStr;
                    }
                }
                #endregion

                #region 更新工单数量
                // The work order update runs only after every serial of the batch is written.
                if (!_workOrderRepository.UpdateSn(model.WorkOrder))
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21044, "【乱码生码】工单更新失败");
                    return returnStr;
                }
                #endregion

                #region 获取要给表格的数据
                // Reads back the inserted rows inside the open transaction for the caller's table.
                tableData = _assemblyStatusRepository.QueryList(it => model.BarCodeList.Contains(it.serial_nbr));
                if (!tableData.Any())
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(21034, "【乱码生码】表格数据获取失败");
                }
                #endregion
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Rollback and logging for any exception in the messy write path.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                returnStr = Lang.KH2(20692, "【乱码生码】执行异常");
            }
            return returnStr;
        }

        /// <summary>
        /// 下达工单后条码补打，单条
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private string Reprint(ReprintBarCodeModel model, string user)
        {
            // Confirms that the serial exists, then writes one reprint log row inside a
            // transaction. Nothing else changes.
            string returnStr = "";
            try
            {
                _unitOfWork.BeginTran();
                // An unknown serial ends the reprint with a message and writes no log row.
                var serialdata = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.FirstBarCode); // 查询条码信息
                if (serialdata == null)
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(20676, "【单条补打】获取生码信息失败");
                    return returnStr;
                }
                // 添加补打日志
                assembly_Reprintlog logdt = new assembly_Reprintlog()
                {
                    serial_nbr = model.FirstBarCode,
                    PrintTemplate = model.MarkLabelName,
                    process_name = "生码补打",
                    create_date = DateTime.Now,
                    op_id = user,
                    pc_id = "",
                    Reason = model.ReprintReason
                };
                // The log row records the template, reason and operator. pc_id is always empty,
                // and the time is taken when the row is built.
                if (!_assemblyReprintLogRepository.Insert(logdt))
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(20681, "【单条补打】日志插入失败");
                    return returnStr;
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                returnStr = Lang.KH2(20682, "【单条补打】执行异常");
            }
            return returnStr;
        }

        /// <summary>
        /// 下达工单后条码补打，多条
        /// </summary>
        /// <param name="model"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private string ReprintBatch(ReprintBarCodeModel model, string user, out int count)
        {
            // The count is 0 until serials are found. On error the caller returns before it reads
            // the count.
            string returnStr = "";
            count = 0;
            try
            {
                _unitOfWork.BeginTran();
                // model.suffix 筛选
                var serialdata = _assemblyStatusRepository.Reprint(model.FirstBarCode, model.LastBarCode, model.Suffix); // 查询条码信息
                // An empty range ends the reprint with a message and writes no log rows.
                if (!serialdata.Any())
                {
                    _unitOfWork.RollBackTran();
                    returnStr = Lang.KH2(20676, "【单条补打】获取生码信息失败");
                    return returnStr;
                }
                count = serialdata.Count;
                // One log row per serial, each with its own DateTime.Now. A failure on any row
                // rolls back the rows already logged.
                foreach (var item in serialdata)
                {
                    // 添加补打日志
                    assembly_Reprintlog logdt = new assembly_Reprintlog()
                    {
                        serial_nbr = item.serial_nbr,
                        PrintTemplate = model.MarkLabelName,
                        process_name = "生码补打",
                        create_date = DateTime.Now,
                        op_id = user,
                        pc_id = "",
                        Reason = model.ReprintReason,
                    };
                    if (!_assemblyReprintLogRepository.Insert(logdt))
                    {
                        _unitOfWork.RollBackTran();
                        returnStr = Lang.KH2(20677, "【多条补打】日志插入失败");
                        return returnStr;
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                // Rollback and logging for any exception in the batch reprint.
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                returnStr = Lang.KH2(20678, "【多条补打】执行异常");
            }
            return returnStr;
        }

        public List<AssemblyMode> GetAssemblyStatusList(string code)
        {
            // code holds values already joined with "','", for example "S1','S2", which
            // EscapeSqlList escapes piece by piece. The join gives each serial its current
            // process_idx together with every process of its work order's process group.
            string sql = $@"SELECT a.serial_nbr,a.workorder,a.process_idx serial_process_idx,c.process_code,c.process_idx wo_process_idx
                                FROM assembly_status a
                                left join New_WorkOrder_info b on a.workorder=b.workorder
                                left join config_process c on b.ProcessGroupId=c.process_group_id
                                where a.serial_nbr IN ('{EscapeSqlList(code)}')";
            // The JSON round trip maps the returned rows onto AssemblyMode by property name, so
            // the column aliases serial_process_idx and wo_process_idx must match AssemblyMode's
            // members.
            return JsonConvert.DeserializeObject<List<AssemblyMode>>(JsonConvert.SerializeObject(_assemblyStatusRepository.GetAssemblyStatusBySql(sql)));
        }

        public int GetBarIsUseDownload(string SerialSource)
        {
            // Looks up one serial in serial_Distribute_log. The repository turns the result into
            // the returned int.
            string sql = "SELECT serial_nbr FROM serial_Distribute_log where serial_nbr = '" + EscapeSql(SerialSource) + "'";
            return _assemblyStatusRepository.GetBarIsUseDownloadBySql(sql);
        }

        public int GetBarIsDownload(string code)
        {
            // Like GetBarIsUseDownload, but for several serials passed in the "','"-joined form.
            string sql = $@"SELECT serial_nbr FROM serial_Distribute_log
                        WHERE serial_nbr IN ('{EscapeSqlList(code)}')";
            return _assemblyStatusRepository.GetBarIsDownloadBySql(sql);
        }

        public List<SerialTraceInfo> GetWorkstationVisitlist(string process_code, string serial_nbr)
        {
            string sql = "";
            // The first letter of process_code picks the query. "M" returns every visit at that
            // process joined with its component lots. "N" returns only the latest visit, the
            // highest aiid, with empty component columns. Any other letter leaves sql empty, and
            // an empty process_code makes Substring throw.
            if (process_code.Substring(0, 1) == "M")
            {
                sql = $@"select a.schedule_nbr,a.wks_id, a.shift_type,a.operator, c.part_type,c.part_nbr,c.supplier_code,ISNULL(c.lot_nbr,'') lot_nbr
				from trace_workstation_visit a
				left join config_workstation b
				on a.wks_id = b.wks_id
				left join trace_componnet_lot c
				on a.serial_nbr = c.serial_nbr and c.wks_id = a.wks_id
				where b.process_code = '{EscapeSql(process_code)}'
				and a.serial_nbr = '{EscapeSql(serial_nbr)}'
                ";
            }
            else if (process_code.Substring(0, 1) == "N")
            {
                sql = $@"SELECT top 1 a.schedule_nbr,a.wks_id, a.shift_type,a.operator,'' part_type,'' part_nbr,'' supplier_code,'' lot_nbr
                            FROM trace_workstation_visit a
                            inner join config_workstation c on a.wks_id=c.wks_id and c.process_code='{EscapeSql(process_code)}'
                            where a.serial_nbr='{EscapeSql(serial_nbr)}' order by aiid desc";
            }

            // The JSON round trip maps the returned rows onto SerialTraceInfo by column name.
            return JsonConvert.DeserializeObject<List<SerialTraceInfo>>(JsonConvert.SerializeObject(_traceWorkstationVisitRepository.GetDataBySql(sql)));
        }

        public string ComponentReplenish(SPWksAndComponentRequest req, string process, bool deduct)
        {
            try
            {
                // Catch-up of a missed station for one serial, all in one transaction. It records
                // a visit, then for "M" processes records component lots and optionally deducts
                // lot stock, then moves the serial's process_idx and process_code to the target
                // process.
                _unitOfWork.BeginTran();
                trace_workstation_visit wks_visit = new trace_workstation_visit();
                wks_visit.serial_nbr = req.v_serial;
                wks_visit.schedule_nbr = req.v_schedule;
                wks_visit.wks_id = req.v_wks;
                wks_visit.wks_visit_date = DateTime.Now;
                wks_visit.visit_type = req.v_ser_status;
                // Convert.ToByte throws for a value outside 0 to 255 or a non-numeric shift type.
                // The catch block then rolls back.
                wks_visit.shift_type = Convert.ToByte(req.v_shift_type);
                wks_visit.Operator = req.username;
                // The returned id becomes wks_visit_aiid of every component lot row below. A value
                // below 1 counts as a failed insert.
                int aiid = _traceWorkstationVisitRepository.SaveTraceWorkstationVisit(wks_visit);
                if (aiid < 1)
                {

                    _logger.LogError("条码补站", "条码补站trace_workstation_visit插入失败,参数:" + JsonConvert.SerializeObject(wks_visit));
                    _unitOfWork.RollBackTran();
                    return "【条码补站】执行异常";
                }
                // The process argument, not req.v_process_code, decides whether component lots are
                // recorded.
                if (process.Substring(0, 1) == "M")
                {
                    if (req.info.Count > 0)
                    {
                        string info_sql = "";
                        // Builds one multi-row INSERT. Each qualifying item appends a value tuple
                        // with a trailing comma, and that comma is trimmed before execution.
                        string sql = $"INSERT INTO [dbo].[trace_componnet_lot]([wks_visit_aiid], [serial_nbr], [wks_id], [wks_visit_date], [part_type], [part_nbr], [supplier_code], [lot_nbr]) VALUES ";
                        string deduct_sql = "";
                        foreach (var item in req.info)
                        {
                            // Items whose part_type is null add no component row. They are still
                            // counted for deduction when they carry a lot number.
                            if (item.part_type != null)   //过站时候不增加物料信息为null，增加的时候part_type=null
                            {
                                string time = wks_visit.wks_visit_date.Lucid();
                                sql = sql + $" ( {aiid.ToString()}, '{EscapeSql(req.v_serial)}', '{EscapeSql(req.v_wks)}', '{time}', '{EscapeSql(item.part_type)}', '{EscapeSql(item.part_nbr)}', '{EscapeSql(item.supplier_code)}', N'{EscapeSql(item.lot_nbr)}'),";
                                // info_sql stays empty until at least one tuple is appended. It
                                // then holds the full statement.
                                info_sql = sql;
                            }
                            if (item.lot_nbr != null)
                            {
                                // Each deduction subtracts serial_requirement from
                                // lot_qty_remaining but never goes below zero. For example,
                                // remaining 10 with requirement 3 gives 7, and remaining 5 with
                                // requirement 8 gives 0.
                                if (deduct)
                                {
                                    deduct_sql = deduct_sql + $@"UPDATE pack_material_lot 
                                            SET lot_qty_remaining = CASE 
                                                WHEN lot_qty_remaining - serial_requirement < 0 THEN 0
                                                ELSE lot_qty_remaining - serial_requirement
                                            END
                                            where lot_nbr = '{EscapeSql(item.lot_nbr)}';";
                                }
                            }
                        }
                        // Deductions are executed only inside this block, so a request whose items
                        // all have a null part_type deducts nothing even with deduct set.
                        if (info_sql != "")
                        {
                            int info_num = _traceComponnetLotRepository.InsetBySql(info_sql.TrimEnd(','));
                            if (deduct)
                            {
                                // The deduction statement runs before the row-count check below.
                                _packMaterialLotRepository.ExecuteSql(deduct_sql);
                            }
                            // The number of inserted rows must equal the number of items with a
                            // non-null part_type. For example, three items with one null part_type
                            // must insert exactly 2 rows; any other count rolls back.
                            if (info_num != req.info.Count(x => x.part_type != null))
                            {
                                _logger.LogError("条码补站", "条码补站trace_componnet_lot插入数据不符,(" + info_num.ToString() + "/" + req.info.Count.ToString() + "),参数:" + sql);
                                _unitOfWork.RollBackTran();
                                return "【条码补站】执行异常";
                            }
                        }
                    }
                }

                // Finds the process_idx of the target process in the serial's work order process
                // group. No match means the process is missing from that group's config_process
                // rows.
                string idx_sql = $@"SELECT top 1 c.process_idx
                                     FROM  mes_main.dbo.assembly_status a
                                     LEFT JOIN mes_main.dbo.New_WorkOrder_info b on a.workorder =b.workorder
                                     LEFT JOIN mes_main.dbo.config_process c on b.ProcessGroupId = c.process_group_id
                                     where a.serial_nbr = '{EscapeSql(req.v_serial)}' and c.process_code = '{EscapeSql(req.v_process_code)}'";
                var idx_list = _assemblyStatusRepository.GetBySQL(idx_sql);
                if (idx_list.Count < 1)
                {
                    _logger.LogError("条码补站", "条码补站获取流程配置失败,流程" + req.v_process_code + ",请检查表config_process");
                    _unitOfWork.RollBackTran();
                    return "【条码补站】执行异常";
                }
                // Moves the serial to the target process. The index comes from the first looked-up
                // row, read as a dynamic property named process_idx.
                string up_sql = $@" update assembly_status set process_idx= {((dynamic)idx_list[0]).process_idx},process_code='" + EscapeSql(req.v_process_code) + "'  where serial_nbr='" + EscapeSql(req.v_serial) + "'";
                // Zero affected rows means the serial has no assembly_status row, and the whole
                // catch-up is rolled back.
                if (_assemblyStatusRepository.ExecuteSql(up_sql) < 1)
                {
                    _logger.LogError("条码补站", "条码补站assembly_status修改失败,参数:" + up_sql);
                    _unitOfWork.RollBackTran();
                    return "【条码补站】执行异常";
                }
                _unitOfWork.CommitTran();
                // Success returns this fixed text instead of an empty string, unlike the other
                // write methods.
                return "补站成功";
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, $"{ex.Message + "--" + ex.StackTrace}");
                return "【条码补站】执行异常";
            }
        }

        public string CreateMaxWaterCode(CreateBarCodeModel model)
        {
            // Builds a CodeGenerate from the model and returns the value its CreateMaxWaterCode
            // produces. Nothing is written here.
            CodeGenerate codeGen = new CodeGenerate(model, _assemblyStatusRepository, _workOrderInfoRepository);
            return codeGen.CreateMaxWaterCode(_workOrderRepository);
        }

        /// <summary>
        /// 判断两个条码的状态是否正常
        /// </summary>
        /// <param name="firstSerial"></param>
        /// <param name="secondSerial"></param>
        /// <returns></returns>
        public bool CheckBarcodeNormal(string firstSerial, string secondSerial)
        {
            // One query reads the status of both serials through an IN list.
            var sqlStr = "SELECT Serial_status FROM mes_main.dbo.assembly_status WHERE serial_nbr IN ('" + EscapeSql(firstSerial) + "','" + EscapeSql(secondSerial) + "')";
            var res = _assemblyStatusRepository.GetAssemblyStatusBySql(sqlStr);
            // True only when at least two rows come back and both carry status "G". Passing the
            // same serial twice returns one row and so gives false.
            return res.Count >= 2 && ((dynamic)res[0]).Serial_status == "G" && ((dynamic)res[1]).Serial_status == "G";
        }

        public List<TransMoonTransWoRequest> GetWoCanTransInfo(string workOrder)
        {
            // 返回值
            List<TransMoonTransWoRequest> reslist = new List<TransMoonTransWoRequest>();
            // 存在还未封箱的托盘
            var unpackedSql = "select * from pack_pallets where pallet_status = 0 and workorder = '" + EscapeSql(workOrder) + "'";
            // Any pallet with status 0 on the work order aborts the check with an exception
            // instead of returning a list.
            var unpackPallets = _packPalletsRepository.Query<pack_pallets>(unpackedSql, false).ToList();
            if (unpackPallets.Count() > 0)
            {
                throw new Exception("工单：" + workOrder + " 存在未封箱完成的托盘，请先进行托盘删托！");
            }
            // 已封箱未入库
            var packing = $"select * from pack_pallets where pallet_status = 1 and workorder = '{EscapeSql(workOrder)}'";
            // Pallets with status 1 are counted together. Two pallets with pallet_qty 20 and 30
            // give one entry of 50.
            var packPallets = _packPalletsRepository.Query<pack_pallets>(packing, false).ToList();
            if (packPallets.Count() > 0)
            {
                // This entry is added only when such pallets exist, so the result may hold zero,
                // one or two entries.
                reslist.Add(new TransMoonTransWoRequest()
                {
                    workorder = workOrder,
                    number = packPallets.Sum(x => x.pallet_qty),
                    type = "包装完成未入库"
                });
            }
            // 未包装组件数
            var noPacking = $"select * from assembly_status where (pallet_nbr is null or pallet_nbr = '') and serial_status <> 'S' and workorder = '{EscapeSql(workOrder)}'";
            // Counts serials with no pallet number whose status is not 'S'.
            var assemblyStatus = _packPalletsRepository.Query<assembly_status>(noPacking, false).ToList();
            if (assemblyStatus.Count() > 0)
            {
                reslist.Add(new TransMoonTransWoRequest()
                {
                    workorder = workOrder,
                    number = assemblyStatus.Count(),
                    type = "未包装"
                });
            }
            return reslist;
        }
        #endregion

        public List<SnReponseModel> GetAllSNPrintInfo(SnRequestModel model)
        {
            // The serial range is an inclusive string comparison, so it is lexicographic: "A10"
            // sorts before "A9". Each serial is reported as distributed or not depending on
            // whether serial_Distribute_log has a row for it.
            var sql =
                $@"SELECT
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
            return _packMaterialLotRepository.Query<SnReponseModel>(sql, false).ToList();
        }

        public int DisableSN(DisableSNRequest request)
        {
            string value = string.Empty;
            // Each serial gets one row in serial_Distribute_log with the work order and empty
            // remaining fields. After that it reads as distributed in GetAllSNPrintInfo and the
            // lookups against that log.
            foreach (var item in request.serials)
            {
                value += $"('{EscapeSql(item)}','{EscapeSql(request.workorder)}','','','','',''),";
            }
            // Drops the comma after the last tuple. An empty serial list leaves nothing after
            // VALUES, so the statement fails at the database.
            value = value.TrimEnd(',');
            string sql = $@"INSERT INTO [mes_main].[dbo].[serial_Distribute_log] ([serial_nbr], [workorder], [request_time], [wks_id], [api_requset], [api_response], [vid]) VALUES {value}";
            return _packMaterialLotRepository.ExecuteSql(sql);
        }

        //返回销售订单明细
        public List<OrderDataDetail> GetOrderDataDetail(string saleorder)
        {
            var rep = new List<OrderDataDetail>();
            // Returns every detail row of the sales order, with quotes in the order number
            // doubled.
            var sql = $"SELECT * FROM OrderDataDetail WHERE SaleOrder = '{EscapeSql(saleorder)}'";
            return _packMaterialLotRepository.Query<OrderDataDetail>(sql).ToList();
        }

        public List<string> GetErrorSerials(DisableSNRequest request)
        {
            List<string> result = new List<string>();
            // Quotes each escaped serial into an IN list. ["S1","S2"] becomes S1','S2 inside the
            // surrounding quotes.
            string serials = string.Join("','", request.serials.Select(s => EscapeSql(s)));
            var sql = $"SELECT serial_nbr FROM assembly_status WHERE serial_nbr IN ('{serials}') AND process_code != 'P01'";
            // By default a serial counts as an error when it has moved past process P01. Under one
            // specific Config.Profile value the reference process is M10 instead.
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
            // Deletes the distribution log rows of the given serials. This reverses DisableSN, so
            // those serials read as not distributed again.
            string serials = string.Join("','", request.serials.Select(s => EscapeSql(s)));
            var sql = $"DELETE FROM [mes_main].[dbo].[serial_Distribute_log] WHERE [serial_nbr] IN ('{serials}')";
            return _packMaterialLotRepository.ExecuteSql(sql);

        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes for SQL string literals, so O'Brien becomes O''Brien. Null
            // stays null and so adds nothing when interpolated.
            return value?.Replace("'", "''");
        }

        private static string EscapeSqlList(string values)
        {
            // Takes serials already joined by "','", splits them, escapes each piece and joins
            // them again. For example, "A','B'C" becomes "A','B''C".
            if (values == null) return null;
            return string.Join("','", values.Split(new[] { "','" }, StringSplitOptions.None).Select(EscapeSql));
        }
    }
}
