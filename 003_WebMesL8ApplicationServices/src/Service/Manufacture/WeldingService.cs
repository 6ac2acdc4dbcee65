/*
 * Handles welding-station and barcode-check work: reprinting pallet labels, loading a user's
 * station defaults, passing serials through a station, binding material lots, and logging serial,
 * border-code and nameplate checks. Reprinting picks a stored procedure or the contract pack
 * service based on Config.Profile, the PLANT_NAME attribute and the work order's customer. It then
 * adds leading fields and the style list, may prepend Dravafen QR text, and saves a reprint record
 * in a transaction. Batch passing expands a start–end serial range and calls WeldSingle on each
 * serial until one fails. Every public operation returns an empty string on success and a message
 * otherwise.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using FluentValidation.Results;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using dynamic = System.Dynamic;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Regex = System.Text.RegularExpressions.Regex;
using Apewer.Source;
using DateTime = System.DateTime;
using Environment = System.Environment;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Interfaces;
using System.Collections.Generic;
using Apewer;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IRecord;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class WeldingService : IWeldingService
    {
        private readonly ILogger<WeldingService> _logger;
        /// <summary>
        /// Unit of work whose BeginTran, CommitTran and RollBackTran wrap the reprint record insert
        /// in ReprintPallet.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Source of visit checks, lot passing, lot lists, lot lookup and pass counts for
        /// WeldSingle and MaterialBinding.
        /// </summary>
        private readonly IPassingStationService _passingStationService;
        /// <summary>
        /// Supplies the fallback label text, the style list and the pallet row that ReprintPallet
        /// combines into the print text.
        /// </summary>
        private readonly IContractPackService _contractPackService;
        private readonly IDfUserRepository _dfUserRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly IDfProcessRepository _dfProcessRepository;
        private readonly IDfInstanceAttributeRepository _dfInstanceAttributeRepository;
        private readonly IConfigMarkLabelsRepository _configMarkLabelsRepository;
        private readonly IConfigWorkstationIdleRepository _configWorkstationIdleRepository;
        private readonly IMaterialBindingRepository _materialBindingRepository;
        private readonly IPackMaterialLotRepository _packMaterialLotRepository;
        private readonly IPalletsDelHisRepository _palletsDelHisRepository;
        private readonly IPalletsRecyclableRepository _palletsRecyclableRepository;
        private readonly IReprintRecordRepository _reprintRecordRepository;
        private readonly IRollbackRecordRepository _rollbackRecordRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly IWksComponentRepository _wksComponentRepository;
        private readonly IWksWorkwearLogRepository _wksWorkwearLogRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        /// <summary>
        /// Used with _configButtonGroupRepository in GetAutoCompleteModel to collect the button
        /// names a user may use.
        /// </summary>
        private readonly IButtonGroupUserRepository _buttonGroupUserRepository;
        private readonly IConfigButtonGroupRepository _configButtonGroupRepository;

        /// <summary>
        /// Stores each injected dependency in a field and does nothing else, so construction cannot
        /// fail on data.
        /// </summary>
        public WeldingService(ILogger<WeldingService> logger, IUnitOfWork unitOfWork, IPassingStationService passingStationService,
            IDfUserRepository dfUserRepository, IConfigWorkStationRepository configWorkStationRepository,
            ICfgProcessRepository cfgProcessRepository, IDfProcessRepository dfProcessRepository, IDfInstanceAttributeRepository dfInstanceAttributeRepository,
            IConfigMarkLabelsRepository configMarkLabelsRepository, IConfigWorkstationIdleRepository configWorkstationIdleRepository,
            IMaterialBindingRepository materialBindingRepository, IPackMaterialLotRepository packMaterialLotRepository,
            IPalletsDelHisRepository palletsDelHisRepository, IPalletsRecyclableRepository palletsRecyclableRepository,
            IReprintRecordRepository reprintRecordRepository, IRollbackRecordRepository rollbackRecordRepository,
            ITraceWorkstationVisitRepository traceWorkstationVisitRepository, IWksComponentRepository wksComponentRepository,
            IWksWorkwearLogRepository wksWorkwearLogRepository, IWorkOrderInfoRepository workOrderInfoRepository, IWorkOrderRepository workOrderRepository,
            IAssemblyStatusRepository assemblyStatusRepository, ITraceComponnetLotRepository traceComponnetLotRepository,
            IWksSerialSecurityCodeLogRepository wksSerialSecurityCodeLogRepository, IPackPalletsRepository packPalletsRepository,
            IPalletsDetainReleaseRepository palletsDetainReleaseRepository, IAssemblyDetainReleaseRepository assemblyDetainReleaseRepository,
            IContractPackService contractPackService, IButtonGroupUserRepository buttonGroupUserRepository, IConfigButtonGroupRepository configButtonGroupRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _passingStationService = passingStationService;
            _contractPackService = contractPackService;
            _dfUserRepository = dfUserRepository;
            _configWorkStationRepository = configWorkStationRepository;
            _cfgProcessRepository = cfgProcessRepository;
            _dfProcessRepository = dfProcessRepository;
            _dfInstanceAttributeRepository = dfInstanceAttributeRepository;
            _configMarkLabelsRepository = configMarkLabelsRepository;
            _configWorkstationIdleRepository = configWorkstationIdleRepository;
            _materialBindingRepository = materialBindingRepository;
            _packMaterialLotRepository = packMaterialLotRepository;
            _palletsDelHisRepository = palletsDelHisRepository;
            _palletsRecyclableRepository = palletsRecyclableRepository;
            _reprintRecordRepository = reprintRecordRepository;
            _rollbackRecordRepository = rollbackRecordRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _wksComponentRepository = wksComponentRepository;
            _wksWorkwearLogRepository = wksWorkwearLogRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
            _workOrderRepository = workOrderRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _traceComponnetLotRepository = traceComponnetLotRepository;
            _wksSerialSecurityCodeLogRepository = wksSerialSecurityCodeLogRepository;
            _packPalletsRepository = packPalletsRepository;
            _palletsDetainReleaseRepository = palletsDetainReleaseRepository;
            _assemblyDetainReleaseRepository = assemblyDetainReleaseRepository;
            _buttonGroupUserRepository = buttonGroupUserRepository;
            _configButtonGroupRepository = configButtonGroupRepository;
        }

        /// <summary>
        /// Returns "" on success or a message on failure. returnModel is created before any check,
        /// so even an early return hands back TemplateCode. Checks run in order: model, pallet,
        /// pallet status, work order, plant attribute. After that the label text is built and the
        /// reprint record is written.
        /// </summary>
        public string ReprintPallet(ReprintPalletModel model, string user, out ReprintReturnModel returnModel)
        {
            // Stays "" unless the record transaction throws, so it is the success value.
            var res = "";
            returnModel = new ReprintReturnModel();
            returnModel.TemplateCode = model.TemplateCode;
            ReprintPalletModelValidator reprintPalletModelValidator = new ReprintPalletModelValidator();
            ValidationResult validation = reprintPalletModelValidator.Validate(model);
            if (!validation.IsValid)
            {
                // Only the first validation error is reported even if several rules fail.
                return validation.Errors[0].ErrorMessage;
            }

            var palletData = _packPalletsRepository.QuerySingle(it => it.pallet_nbr == model.PalletNbr);
            if (palletData == null)
            {
                return Lang.KH2(131394L, "获取托盘号信息失败");
            }

            // A pallet still in the None status has not been closed and is refused.
            if (palletData.pallet_status==(byte)PalletStatusEnum.List.None)
            {
                return Lang.KH2(131395L, "此托盘号尚未封箱");
            }

            var woInfo= _workOrderRepository.QuerySingle(it => it.workorder == palletData.workorder);
            if (woInfo == null)
            {
                return Lang.KH2(130184L, "获取工单【{0}】信息失败", palletData.workorder);
            }

            // The string_value of this attribute selects the label branch below whenever the
            // profile is not telnorio.
            var siteInstance = _dfInstanceAttributeRepository.QuerySingle(it => it.attribute_name == "PLANT_NAME");
            if (siteInstance == null)
            {
                return Lang.KH2(131397L, "获取用户信息失败");
            }

            //根据客户不同按照对应的sp拼接外箱条码
            if (Config.Profile != "telnorio")
            {
                // Example: plant BRILALOR, customer BRILALOR, OEMcustomer "XY" uses the ZX
                // procedure. OEMcustomer "JA" or "JK", or a different customer, uses the OEM
                // procedure.
                if (siteInstance.string_value == "BRILALOR")
                {
                    if (woInfo.customer == siteInstance.string_value && woInfo.OEMcustomer != "JA" && woInfo.OEMcustomer != "JK")
                    {
                        //根据托盘号调用存储过程获取外箱标签数据
                        object data = _assemblyStatusRepository.ExecSpMarkLabelZx(model.PalletNbr);
                        // The procedure result is serialized to JSON, and the regex captures the
                        // non-whitespace text between "Column1":" and a closing "}]". If nothing
                        // matches, Groups[1].Value is "", so PrintText becomes empty.
                        var result = JsonConvert.SerializeObject(data);
                        //正则解析
                        global::System.Text.RegularExpressions.Regex re = new Regex(@"""Column1"":""(\S*)""}]");
                        var closingSn = re.Match(result);
                        returnModel.PrintText = closingSn.Groups[1].Value;
                    }
                    else
                    {
                        //根据托盘号调用存储过程获取外箱标签数据
                        object data = _assemblyStatusRepository.ExecSpMarkLabelOem(model.PalletNbr);
                        var result = JsonConvert.SerializeObject(data);
                        //正则解析
                        global::System.Text.RegularExpressions.Regex re = new Regex(@"""Column1"":""(\S*)""}]");
                        var closingSn = re.Match(result);
                        returnModel.PrintText = closingSn.Groups[1].Value;
                    }
                }
                else if (woInfo.customer == siteInstance.string_value)
                {
                    //根据托盘号调用存储过程获取外箱标签数据
                    object data = _assemblyStatusRepository.ExecSpMarkLabelJy(model.PalletNbr);
                    var result = JsonConvert.SerializeObject(data);
                    //正则解析
                    global::System.Text.RegularExpressions.Regex re = new Regex(@"""Column1"":""(\S*)""}]");
                    var closingSn = re.Match(result);
                    returnModel.PrintText = closingSn.Groups[1].Value;
                }
                else
                {
                    // Any other customer gets its label text from the contract pack service,
                    // logged before and after the call.
                    _logger.LogInformation("参数：" + model.PalletNbr);
                    returnModel.PrintText = _contractPackService.GetPrintData(model.PalletNbr);
                    _logger.LogInformation("WeldingService: " + returnModel.PrintText);
                }
            }
            else
            {
                // Under telnorio the plant attribute is ignored and only a customer containing
                // BRILALOR selects the JY procedure.
                if (woInfo.customer.Contains("BRILALOR"))
                {
                    var data = (_assemblyStatusRepository.ExecSpMarkLabelJy(model.PalletNbr)).Table;
                    // The table is wrapped in an Apewer Query and cell (0, 0) is read. A null cell
                    // becomes "", so PrintText is never null on this path.
                    Query query = new Apewer.Source.Query(data);
                    string printText = query.Text(0, 0) ?? "";

                    returnModel.PrintText = printText;
                }
                else
                {
                    var data = (_assemblyStatusRepository.ExecSpMarkLabelOem(model.PalletNbr)).Table;
                    Query query = new Apewer.Source.Query(data);
                    string printText = query.Text(0, 0) ?? "";

                    returnModel.PrintText = printText;
                }
            }
            _logger.LogInformation("4获取值：" + returnModel.PrintText);

            // Both lookups run for every profile because the prefixes and the Dravafen branch
            // below need them.
            var styleList = _contractPackService.GetPrintProductData(model.PalletNbr);
            var pack_pallets = _contractPackService.GetPack_Pallets(model.PalletNbr, "");
            if (Config.Profile == "norvanix")
            {
                string part_no = pack_pallets.product_code;
                string lot_batch_no = model.PalletNbr;
                string quantity = pack_pallets.pallet_qty.ToString();
                // Builds a CSV-quoted field holding a JSON object with inner quotes doubled.
                // Example: part P1, pallet PAL1, quantity 5 gives
                // "{""part_no"":""P1"",""lot_batch_no"":""PAL1"",""wdr"":""*"",""quantity"":5}",
                // with quantity left unquoted.
                string wdr = @"""{""""part_no"""":""""" + part_no + @""""",""""lot_batch_no"""":""""" + lot_batch_no + @""""",""""wdr"""":""""*"""",""""quantity"""":"+ quantity + @"}""";
                // Norvanix layout is an empty first field, then the wdr field, then the style
                // list, then the label text. The Replace pass turns each ",,," into "," and strips
                // every "OK-".
                returnModel.PrintText = "," + wdr + "," + styleList + returnModel.PrintText.Replace(",,,", ",").Replace("OK-", "");
            }
            else
            {
                // Other profiles start with two empty fields. Example: label text "A,,,OK-B"
                // becomes "A,B" after the two replacements.
                returnModel.PrintText = ",," + styleList + returnModel.PrintText.Replace(",,,", ",").Replace("OK-", "");
            }

            #region 特殊处理
            if (Config.Profile == "telnorio")
            {
                // The earlier replacements only touched the label part, so this pass also clears
                // any "OK-" that came in with the style list.
                if (returnModel.PrintText.Contains("OK-"))
                {
                    returnModel.PrintText = returnModel.PrintText.Replace("OK-", "");
                }
            }
            else
            {
                // The service is disposed as soon as the Dravafen check is done.
                using (DravafenService service = new DravafenService())
                {
                    // The Dravafen lookup runs only when the service reports the pallet needs one.
                    if (service.PalletRequired(model.PalletNbr))
                    {
                        DravafenPallet pallet = service.GetPalletByPalletNbr(palletData);
                        // When the pallet row exists, the QR text, two empty fields and the style
                        // list are placed in front of the text already composed. The ",,," and
                        // "OK-" replacements are applied to that text again.
                        if (!pack_pallets.IsNull()) returnModel.PrintText = pallet.qrcode_text + ",," + styleList + returnModel.PrintText.Replace(",,,", ",").Replace("OK-", "");
                        // Only the prironia profile tells the caller to change the module name and
                        // passes back the pallet data.
                        if (Config.Profile == "prironia")
                        {
                            returnModel.changeModuleName = true;
                            returnModel.palletInfo = pack_pallets;
                        }
                    }
                }
            }
            #endregion
            _logger.LogInformation("5获取值：" + returnModel.PrintText);
            // By this point PrintText is final, so a failed or thrown insert still leaves the
            // print text in returnModel while a message is returned.
            try
            {
                _unitOfWork.BeginTran();

                // The reprint time is the server's local clock and the computer name is stored
                // empty.
                ReprintRecord newData = new ReprintRecord()
                {
                    PalletNbr = model.PalletNbr,
                    MarkLabel = model.TemplateCode,
                    ReprintTime = DateTime.Now,
                    ReprintUser = user,
                    ReprintComputer = "",
                    ReprintReason = model.ReprintReason
                };
                // A false result from the insert rolls back and returns at once; only a thrown
                // exception reaches the catch.
                if (!_reprintRecordRepository.AddSingleBool(newData))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131411L, "补打记录插入失败");

                }

                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // Any exception rolls back, is logged with its stack trace, and becomes a generic
                // message instead of propagating.
                _unitOfWork.RollBackTran();
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666L, "执行异常");
            }
            return res;
        }

        /// <summary>
        /// 补打托盘（返回打印数据，失败时打印内容为空）
        /// </summary>
        public ReprintReturnModel ReprintPallet(ReprintPalletModel model, string user)
        {
            // The message is only logged and never returned. The caller gets whatever returnModel
            // held when the inner overload stopped, which after an early validation failure is
            // just TemplateCode.
            var msg = ReprintPallet(model, user, out var returnModel);
            if (!string.IsNullOrEmpty(msg))
            {
                _logger.LogInformation("补打托盘【" + model.PalletNbr + "】失败：" + msg);
            }
            return returnModel;
        }

        /// <summary>
        /// 用户绑定的工站、车间、线别与班次
        /// </summary>
        public AutoCompleteModel GetAutoCompleteModel(string user)
        {
            // An unknown user yields this empty model rather than null.
            var model = new AutoCompleteModel();
            var userInfo = _dfUserRepository.QuerySingle(it => it.username == user);
            if (userInfo == null) return model;

            model.StationId = userInfo.wks_id;
            model.AreaId = userInfo.area_code;
            model.ShiftTypeId = userInfo.shift_code;
            model.StationCode = userInfo.station_code;
            model.StationDes = userInfo.station_desc;
            model.IsSpecialUser = userInfo.IsSpecialUser;
            // Joins distinct button names over all the user's button groups. Example: groups 1 and
            // 2 both granting "Save" contribute "Save" once.
            model.BtnRole = string.Join(",", _buttonGroupUserRepository.GetConfigBtnGroupUserList(user)
                .SelectMany(it => _configButtonGroupRepository.GetConfigButtonGroupList(it.btn_group_id.ToString())).Select(it => it.btn_name).Distinct());
            if (!string.IsNullOrEmpty(userInfo.wks_id))
            {
                // The station record always sets LineId, but fills area, station code and
                // description only where the user record left them empty.
                var wks = _configWorkStationRepository.QuerySingle(it => it.wks_id == userInfo.wks_id);
                if (wks != null)
                {
                    model.LineId = wks.line_id;
                    if (string.IsNullOrEmpty(model.AreaId)) model.AreaId = wks.area_code;
                    if (string.IsNullOrEmpty(model.StationCode)) model.StationCode = wks.process_code;
                    if (string.IsNullOrEmpty(model.StationDes)) model.StationDes = wks.wks_desc;
                }
            }
            return model;
        }

        /// <summary>
        /// 车间下启用的工站
        /// </summary>
        public List<object> GetStationByUser(string areaCode)
        {
            // Returns only active stations (active_flag 1) of the area, ordered by wks_id and cast
            // to object.
            return _configWorkStationRepository.QueryList(it => it.area_code == areaCode && it.active_flag == 1)
                .OrderBy(it => it.wks_id).Cast<object>().ToList();
        }

        /// <summary>
        /// 单个条码过焊接站
        /// </summary>
        public string PassWeldSingle(WeldModel model, string user, out WeldReturnModel data)
        {
            // A single pass is expressed as a range whose first and last serial are the same
            // before delegating to Weld.
            model.LastSerial = model.FirstSerial;
            return Weld(model, user, out data);
        }

        /// <summary>
        /// 单个条码过站：检查工站与流程，登记过站记录并扣减工站绑定的物料
        /// </summary>
        private string WeldSingle(WeldModel model, string user, out WeldReturnModel data)
        {
            // SerialCount is 1 because exactly one serial is processed here.
            data = new WeldReturnModel { SerialCount = 1 };
            // A null check result, an error message or a missing work order each stop the pass
            // before anything is recorded.
            var check = _passingStationService.WksVisitCheck(model.FirstSerial, model.WksId);
            if (check == null) return Lang.KH2(130668L, "获取数据异常");
            if (check.VErrorMsg != null) return check.VErrorMsg;
            if (check.VWo == null) return Lang.KH2(130107L, "工单号：【{0}】无效，无法过站", "");

            // Work order and lot list are copied into data before ErrMsg is checked, so the caller
            // still sees them when the pass fails.
            var lotInfo = _passingStationService.PasssStationLot(check.VWo, model.ProcessCode, model.WksId, model.FirstSerial, model.ShiftType, model.OperationInfo, model.ClassTime, user);
            data.WorkOrder = check.VWo;
            data.MaterialList = _passingStationService.GetLotList(model.WksId, check.VWo);
            if (!string.IsNullOrEmpty(lotInfo.ErrMsg)) return lotInfo.ErrMsg;

            // 主料未全部绑定时，返回工单在本站的BOM，等待绑定物料
            if (lotInfo.WoBomlist != null && lotInfo.WoBomlist.Count > 0)
            {
                data.AccessList = lotInfo.WoBomlist;
                return Lang.KH2(132167L, "工单:【{0}】未维护焊接站点的物料，请先维护物料后再进行过站", check.VWo);
            }

            data.DirectComplete = true;
            data.PassTime = DateTime.Now.Lucid();
            // The count covers this station, shift and class date, and uses today when ClassTime
            // is empty.
            data.TotalWeldNum = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), model.ClassTime.IsEmpty() ? DateTime.Today : Convert.ToDateTime(model.ClassTime));
            return "";
        }

        /// <summary>
        /// 按起止条码批量过站，逐个条码过站，遇到失败即停止
        /// </summary>
        private string WeldBatch(WeldModel model, string user, out WeldReturnModel data)
        {
            // WeldNum counts successful passes and starts at zero.
            data = new WeldReturnModel { WeldNum = 0 };
            var serials = new List<string> { model.FirstSerial };
            var first = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.FirstSerial);
            var last = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.LastSerial);
            // Both endpoints must already exist in assembly status, because their prefix, suffix
            // and waterCode define the range.
            if (first == null || last == null)
            {
                return Lang.KH2(130949L, "组件序列号未生码，无法过站");
            }
            // Endpoints with different prefixes or suffixes cannot form a range and are rejected.
            if (first.prefix != last.prefix || first.suffix != last.suffix)
            {
                return Lang.KH2(130695L, "输入的条码异常");
            }
            // Each serial is added once in this order: FirstSerial, the rows from GetList in their
            // returned order, then LastSerial if GetList did not return it.
            foreach (dynamic item in GetList(first.prefix ?? "", first.suffix ?? "", first.waterCode, last.waterCode))
            {
                string serial = item.serial_nbr;
                if (!serials.Contains(serial)) serials.Add(serial);
            }
            if (!serials.Contains(model.LastSerial)) serials.Add(model.LastSerial);

            foreach (var serial in serials)
            {
                // Each serial gets its own model with the shared station, shift and operation
                // fields, so WeldSingle treats it as a single pass.
                var single = new WeldModel
                {
                    FirstSerial = serial,
                    LastSerial = serial,
                    ClassTime = model.ClassTime,
                    WksId = model.WksId,
                    ShiftType = model.ShiftType,
                    ProcessCode = model.ProcessCode,
                    ClassTypeName = model.ClassTypeName,
                    OperationInfo = model.OperationInfo
                };
                var msg = WeldSingle(single, user, out var one);
                // These fields are overwritten on every iteration, so they describe the most
                // recent serial, including a failing one.
                data.WorkOrder = one.WorkOrder;
                data.MaterialList = one.MaterialList;
                data.AccessList = one.AccessList;
                data.TotalWeldNum = one.TotalWeldNum;
                // Stops at the first failure without undoing earlier passes, and prefixes the
                // message with the serial. Example: 5 serials with the third failing gives WeldNum
                // 2 and SerialCount 5.
                if (!string.IsNullOrEmpty(msg))
                {
                    data.SerialCount = serials.Count;
                    return "【" + serial + "】" + msg;
                }
                data.WeldNum++;
                data.PassTime = one.PassTime;
            }
            data.SerialCount = serials.Count;
            data.DirectComplete = true;
            return "";
        }

        /// <summary>
        /// 工站绑定物料批次
        /// </summary>
        public string MaterialBinding(BindingModel model, out List<object> materialList)
        {
            materialList = new List<object>();
            // An empty lot number or station id is refused before any lookup.
            if (string.IsNullOrEmpty(model.LotNbr)) return Lang.KH2(132237L, "物料批次号【{0}】不存在", "");
            if (string.IsNullOrEmpty(model.WksId)) return Lang.KH2(130693L, "无效的机台号");

            // The lot number is trimmed and upper-cased so that lookup, delete and insert all use
            // the same key.
            var lotNbr = model.LotNbr.Trim().ToUpper();
            var lotInfo = _passingStationService.GetLotInfo(new LotInfoMode
            {
                v_lot_nbr = lotNbr,
                v_wo = model.WorkOrder,
                v_wks = model.WksId,
                process_code = model.ProcessCode,
                shift_type = model.ShiftType
            });
            if (!string.IsNullOrEmpty(lotInfo.ErrMsg)) return lotInfo.ErrMsg;

            // The part type comes from the first BOM row, if there is one; otherwise it is stored
            // as null.
            dynamic lot = lotInfo.WoBomlist?.FirstOrDefault();
            // Deleting first keeps one binding per lot, work order and process code, so binding
            // again replaces the earlier row.
            _materialBindingRepository.Delete(it => it.LotNbr == lotNbr && it.WorkOrder == model.WorkOrder && it.ProcessCode == model.ProcessCode);
            _materialBindingRepository.Insert(new MaterialBinding
            {
                WorkOrder = model.WorkOrder,
                LotNbr = lotNbr,
                PartType = lot?.part_type == null ? null : (string)lot.part_type,
                ProcessCode = model.ProcessCode
            });

            // Returns the refreshed lot list, so the new binding shows up straight away.
            materialList = _passingStationService.GetLotList(model.WksId, model.WorkOrder);
            return "";
        }

        /// <summary>
        /// 录入序列号（条码验证站），返回打印数据
        /// </summary>
        public string InputSerial(string serialNbr, string line, int repeatTime, out BarCodeCheckModel data)
        {
            data = new BarCodeCheckModel();
            // This message is a plain literal rather than going through Lang.KH2.
            if (string.IsNullOrEmpty(serialNbr)) return "序列号不能为空";
            var assembly = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialNbr);
            if (assembly == null) return Lang.KH2(131384L, "条码:【{0}】系统未生码", serialNbr);

            data.ReturnData = assembly;
            data.Position = line;
            // 47 commas plus the separator put the serial in field 49, the repeat count in field
            // 50 and "1" in field 51. Example: S1 with repeatTime 2 gives 48 commas followed by
            // "S1,2,1".
            string code = string.Empty.PadLeft(47, ',');
            data.PrintText = $"{code},{serialNbr},{repeatTime},1";
            return "";
        }

        /// <summary>
        /// 记录条码在工站的验证结果
        /// </summary>
        public string InputSerialyl(string serialNbr, string wksId, string result)
        {
            // The serial must exist in assembly status before a verification result is logged.
            if (string.IsNullOrEmpty(serialNbr)) return "序列号不能为空";
            if (_assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialNbr) == null)
            {
                return Lang.KH2(131384L, "条码:【{0}】系统未生码", serialNbr);
            }
            // The raw result is stored as given, and valiType is "success" only for an exact,
            // case-sensitive "OK" or "success".
            var log = new wks_SerialSecurityCode_Log
            {
                serial_nbr = serialNbr,
                create_date = DateTime.Now,
                wks_id = wksId,
                result = result,
                valiType = result == "OK" || result == "success" ? "success" : "fail"
            };
            return _wksSerialSecurityCodeLogRepository.AddSingleBool(log) ? "" : Lang.KH2(131381L, "条码验证记录插入失败");
        }

        /// <summary>
        /// 包边条码检验：包边条码须与组件序列号一致
        /// </summary>
        public string BorderCodeCheck(string serialNbr, string borderCode, int repeatTime, string user, out BarCodeCheckModel data)
        {
            data = new BarCodeCheckModel();
            if (string.IsNullOrEmpty(serialNbr)) return "序列号不能为空";
            if (string.IsNullOrEmpty(borderCode)) return "包边条码不能为空";
            var assembly = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == serialNbr);
            if (assembly == null) return Lang.KH2(131384L, "条码:【{0}】系统未生码", serialNbr);

            // The comparison trims both values but is case-sensitive. An empty message means the
            // codes match.
            var message = borderCode.Trim() == serialNbr.Trim() ? "" : "包边条码【" + borderCode + "】与序列号【" + serialNbr + "】不一致";
            // The log is written whether the check passes or fails, and it is written before the
            // mismatch is returned so failed checks are recorded.
            var log = new wks_SerialSecurityCode_Log
            {
                serial_nbr = serialNbr,
                SecurityCode = borderCode,
                create_date = DateTime.Now,
                wks_id = "包边条码验证",
                Operator = user,
                Message = message,
                valiType = message == "" ? "success" : "fail",
                result = message == "" ? "success" : "fail"
            };
            if (!_wksSerialSecurityCodeLogRepository.AddSingleBool(log)) return Lang.KH2(131381L, "条码验证记录插入失败");
            // The mismatch message is returned only after logging, and no print text is produced
            // for it.
            if (message != "") return message;

            string code = string.Empty.PadLeft(47, ',');
            data.PrintText = $"{code},{serialNbr},{repeatTime},1";
            return "";
        }

        /// <summary>
        /// 铭牌校验：扫描的铭牌条码须与应贴铭牌一致，功率档须与组件功率档一致
        /// </summary>
        public string NameplateCodeCheck(NameplateCheckModel model, out BarCodeCheckModel data)
        {
            data = new BarCodeCheckModel();
            if (string.IsNullOrEmpty(model.SerialNbr)) return "序列号不能为空";
            if (string.IsNullOrEmpty(model.InputNameplateCode)) return "铭牌条码不能为空";
            var assembly = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.SerialNbr);
            if (assembly == null) return Lang.KH2(131384L, "条码:【{0}】系统未生码", model.SerialNbr);

            var message = "";
            // A null expected nameplate is compared as "". A nameplate mismatch takes priority
            // over any power-grade mismatch.
            if (model.InputNameplateCode.Trim() != (model.NameplateCode ?? "").Trim())
            {
                message = "铭牌【" + model.InputNameplateCode + "】与应贴铭牌【" + model.NameplateCode + "】不一致";
            }
            else if (model.PowerGrade != 0 && assembly.power_grade != null && assembly.power_grade != model.PowerGrade)
            {
                message = "组件功率档【" + assembly.power_grade + "】与铭牌功率档【" + model.PowerGrade + "】不一致";
            }

            // Besides the common fields, the log stores OK or NG in nameplate_result and copies
            // the message into nameplate_messsage.
            var log = new wks_SerialSecurityCode_Log
            {
                serial_nbr = model.SerialNbr,
                nameplateCode = model.InputNameplateCode,
                create_date = DateTime.Now,
                wks_id = "铭牌验证",
                Message = message,
                valiType = message == "" ? "success" : "fail",
                result = message == "" ? "success" : "fail",
                nameplate_result = message == "" ? "OK" : "NG",
                nameplate_messsage = message
            };
            if (!_wksSerialSecurityCodeLogRepository.AddSingleBool(log)) return Lang.KH2(131381L, "条码验证记录插入失败");
            if (message != "") return message;

            // On success the input model is returned, and the print line uses the same 48-comma
            // layout as the other checks.
            data.ReturnData = model;
            string code = string.Empty.PadLeft(47, ',');
            data.PrintText = $"{code},{model.SerialNbr},{model.RepeatTime},1";
            return "";
        }

    }
}
