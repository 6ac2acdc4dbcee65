/*
 * Serves the full-inspection station over HTTP: a scanned serial is loaded through a chain of
 * service checks, then passed, held, released, re-judged or reworked, with defect records,
 * security-code bindings and nameplate-code checks alongside. The pass, hold, release, re-judge
 * and full-inspection defect endpoints first refuse serials that SerialIsPAllet reports as
 * packaged. Replies go out through Success and Failure from BaseController, and the operator is
 * read from UserName at call time. The defect loops and the release run inside _unitOfWork.InTran,
 * where a failure is thrown as an exception rather than returned. Config.QcNotCheck lets
 * getSerialData continue past several of its blocking checks instead of returning a failure.
 */
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Attributes;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Extension;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.ModelsInitializer;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Inspection
{
    public class FullInspectionController : BaseController
    {
        /// <summary>
        /// Used only for InTran, which wraps the two defect-insert loops and the release so their
        /// several writes run under one call.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<FullInspectionController> _logger;
        private readonly IFullInspectionService _fullInspectionService;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IPassingStationService _passingStationService;
        /// <summary>
        /// Supplies the uni of a serial's qc_visit record; each defect row is linked to it through
        /// UniqueId.
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;
        public FullInspectionController(IUnitOfWork unitOfWork,
            ILogger<FullInspectionController> logger,
            IFullInspectionService fullInspectionService,
            IAfterLaminationService afterLaminationService,
            IPassingStationService passingStationService,
            IQcVisitRepository qcVisitRepository)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _fullInspectionService = fullInspectionService;
            _afterLaminationService = afterLaminationService;
            _passingStationService = passingStationService;
            _qcVisitRepository = qcVisitRepository;
        }

        /// <summary>
        /// 获取检验图宅及显示内容
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/getSerialData")]
        public IActionResult ChangeColor([FromBody] RequestMode req)
        {
            // Steps run in a fixed order and the first failing one returns, so a packaged serial
            // never reaches the Q-time, voltage, three-code or gear checks, and CheckCurrent and
            // GetDataToShow run only once every earlier gate has passed.
            try
            {
                // Only the first validation error is sent back, even when several rules fail.
                RequestModeValidator validator = new RequestModeValidator();
                var reuslt = validator.Validate(req);
                if (!reuslt.IsValid)
                {
                    return Failure(reuslt.Errors[0].ErrorMessage);
                }

                if (_fullInspectionService.SerialIsPAllet(req.serialNo))
                {
                    return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", new string[] { req.serialNo }));
                }
                // The info log is written before any check, so it records the scan even when a
                // later check rejects the serial.
                if (Config.Profile == "bravotec")
                    _fullInspectionService.InfoLog(req.serialNo, req.input);

                //判断过站时间是否在工序时间限定范围内，如果超出抛出异常，阻止过站
                var qTimeMsg = _fullInspectionService.CheckQtime(req.serialNo, req.wksType, req.wksId);
                // A non-empty message from CheckQtime blocks the request unless QcNotCheck is set,
                // in which case the message is dropped and the checks go on.
                if (!string.IsNullOrEmpty(qTimeMsg) && !Config.QcNotCheck)
                {
                    return Failure(qTimeMsg);
                }
                // Any return value of CheckColor is not read; it can only stop the request by
                // throwing, which the catch below turns into a failure.
                _fullInspectionService.CheckColor(req.serialNo);
                //验证绝缘耐压测试是否通过
                if (req.naiYaFlag)
                {
                    var withstandvoltageResult = _fullInspectionService.CheckWithstandVoltage(req.serialNo);
                    // Null or empty means there is no test result, and that is rejected while
                    // QcNotCheck is off.
                    if (string.IsNullOrEmpty(withstandvoltageResult) && !Config.QcNotCheck)
                    {
                        return Failure(Lang.KH2(130639, "组件未测试绝缘耐压!"));
                    }
                    // A result passes only if it contains "OK" or "PASS", matched
                    // case-sensitively: "TEST OK" passes, "NG" or "pass" fails.
                    if (withstandvoltageResult != null && !withstandvoltageResult.Contains("OK") && !withstandvoltageResult.Contains("PASS") && !Config.QcNotCheck)
                    {
                        return Failure(Lang.KH2(130640, "组件绝缘耐压测试未通过！"));
                    }
                }
                //判断是否验证三码检验是否通过
                if (req.smCheckFlag)
                {
                    // Same two-step rule as the voltage check, but here the accepted markers are
                    // "OK" or "success".
                    var smResult = _fullInspectionService.CheckSM(req.serialNo);
                    if (string.IsNullOrEmpty(smResult) && !Config.QcNotCheck)
                    {
                        return Failure(Lang.KH2(1, "组件未进行三码检验!"));
                    }
                    if (smResult != null && !smResult.Contains("OK") && !smResult.Contains("success") && !Config.QcNotCheck)
                    {
                        return Failure(Lang.KH2(1, "三码检验未通过！"));
                    }
                }

                // On the "bravotec" profile the gear check runs only for wksType "N60". Otherwise
                // result stays empty and the check counts as passed.
                string result = "";
                //强制换档，检验换档是否都已过站
                if (Config.Profile != "bravotec")
                {
                    result = _fullInspectionService.CheckSerial(req.serialNo, "Normal");
                }
                else
                {
                    if (req.wksType=="N60")
                    {
                        result = _fullInspectionService.CheckSerial(req.serialNo, "Normal");
                    }
                    
                }

                // An empty result means the gear check passed or, on bravotec for other station
                // types, was never run.
                if (!string.IsNullOrEmpty(result) && !Config.QcNotCheck)
                {
                    return Failure(result);
                }
                //判断数据库中的电流档位是否与测试仪上面的一致，放到Realsetup  里面    
                var printData = _fullInspectionService.CheckCurrent(req.serialNo);
                // The current-check output is attached to the display data as printData, so the
                // client gets both in one response.
                var dataToShow = _fullInspectionService.GetDataToShow(req.serialNo);
                dataToShow.printData = printData;
                return Success(dataToShow);
            }
            catch (Exception e)
            {
                // Any exception from the services ends here; the full exception text goes to the
                // log and the exception is also handed to Failure.
                _logger.LogError("全检:" + e.ToString());
                return Failure(Lang.KH2(130634, "全检失败"), e);
            }
        }

        /// <summary>
        /// 获取片源数据
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/fullInspection/celldata")]
        public IActionResult GetCellData(string serial_nbr)
        {
            // There is no try/catch, so an exception from the service leaves this action
            // unhandled.
            var result = _fullInspectionService.GetCellDataToShow(serial_nbr);
            return Success(result);
        }

        /// <summary>
        /// 合格，过站（查询）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/serialNbrOK")]
        public IActionResult SerialNbrOK([FromBody] SerialNbrEnterRequest request)
        {
            // Validation and the packaging check run outside the try, so exceptions from them are
            // not turned into the pass-failure reply.
            SerialNbrEnterRequestValidator validator = new SerialNbrEnterRequestValidator();
            var result = validator.Validate(request);
            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }
            if (_fullInspectionService.SerialIsPAllet(request.serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", new string[] { request.serialNber }));
            }
            try
            {
                string empNo = UserName;
                // "P" is the status sent for a pass; SerialNbrNG sends "H" with otherwise
                // identical arguments. A non-empty returned message means the visit was refused
                // and is passed to the client as is.
                string qcMsg = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId, "P", request.shiftType, empNo, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType, request.ClassTypeName);
                if (!string.IsNullOrEmpty(qcMsg))
                {
                    return Failure(qcMsg);
                }
                // After the visit is written, the count for this workstation, shift and class time
                // is returned. shiftType must convert to a byte (0 to 255) and ClassTime to a
                // DateTime; a failed conversion throws and is reported as a pass failure.
                int passed = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                return Success(passed);
            }
            catch (Exception e)
            {
                _logger.LogError("全检:" + e.ToString());
                return Failure("过站失败");
            }
        }

        /// <summary>
        /// 不合格，扣留（查询）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/serialNbrNG")]
        public IActionResult SerialNbrNG([FromBody] SerialNbrEnterRequest request)
        {
            // Mirrors SerialNbrOK step by step; only the status letter and the log prefix differ.
            SerialNbrEnterRequestValidator validator = new SerialNbrEnterRequestValidator();
            var result = validator.Validate(request);
            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }
            if (_fullInspectionService.SerialIsPAllet(request.serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", new string[] { request.serialNber }));
            }

            try
            {
                string empNo = UserName;
                // "H" records the serial as held instead of passed.
                string qcMsg = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId, "H", request.shiftType, empNo, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType, request.ClassTypeName);
                if (!string.IsNullOrEmpty(qcMsg))
                {
                    return Failure(qcMsg);
                }
                int passed = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                return Success(passed);
            }
            catch (Exception e)
            {
                _logger.LogError("扣留:" + e.ToString());
                return Failure("过站失败");
            }
        }

        /// <summary>
        /// 点击开始插入记录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/fullInspection/fxqctinsert")]
        public IActionResult FxQcInsert(string serialnbr)
        {
            SerialNbrEnterRequestValidator validator = new SerialNbrEnterRequestValidator();
            try
            {
                string empNo = UserName;

                // A non-empty message from FxSpInspectionVisit is a refusal and becomes the
                // failure text; success returns a fixed confirmation string.
                var qcMsg = _afterLaminationService.FxSpInspectionVisit(serialnbr, empNo);
                if (!string.IsNullOrEmpty(qcMsg))
                {
                    return Failure(qcMsg);
                }

                return Success("记录成功");
            }
            catch (Exception e)
            {
                _logger.LogError("返修记录:" + e.ToString());
                return Failure(Lang.KH2(130641, "返修不良记录失败"));
            }
        }

        /// <summary>
        /// 扣留复检
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/twiceCheck")]
        public IActionResult InspectionTwiceCheck([FromBody] InspectionTwiceCheckModel model)
        {
            try
            {
                // The operator name is written into the model before the service call, replacing
                // whatever the client sent in UserName.
                string empNo = UserName;
                model.UserName = empNo;
                if (_fullInspectionService.SerialIsPAllet(model.SerialNbr))
                {
                    return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", new string[] { model.SerialNbr }));
                }
                var result = _fullInspectionService.TwiceCheck(model);
                // A null or empty result from TwiceCheck means the re-judgment went through.
                return string.IsNullOrEmpty(result) ? Success(null, Lang.KH2(130643, "组件复判完成")) : Failure(result);
            }
            catch (Exception ex)
            {
                // Only the exception message is returned and nothing is logged.
                return Failure(ex.Message);
            }
        }

        /// <summary>
        /// 返工
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/twiceCheckRework")]
        public IActionResult InspectionTwiceCheckRework([FromBody] InspectionTwiceCheckModel model)
        {
            try
            {
                string empNo = UserName;
                model.UserName = empNo;
                // No packaging check precedes the rework call, unlike twiceCheck; the result is
                // read the same way.
                var result = _fullInspectionService.TwiceCheckRework(model);
                return string.IsNullOrEmpty(result) ? Success(null, Lang.KH2(130644, "组件返工完成")) : Failure(result);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }



        /// <summary>
        /// 全检不良记录
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/defectsIn")]
        public IActionResult BadDefectsInsert([FromBody] List<BadDefectsMode> req)
        {
            // Only the first entry's serial is checked for packaging, and before the transaction
            // starts; an empty list fails here on the index.
            if (_fullInspectionService.SerialIsPAllet(req[0].serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", new string[] { req[0].serialNber }));
            }
            return _unitOfWork.InTran(() =>
            {
                foreach (var b in req)
                {
                    // Each entry is validated inside the loop, so entries before an invalid one
                    // have already been handed to ClickDefect when the exception is thrown.
                    BadDefectsModeValidator validator = new BadDefectsModeValidator();
                    var result = validator.Validate(b);
                    if (!result.IsValid)
                    {
                        throw new Exception(result.Errors[0].ErrorMessage);
                    }
                    var empNo = UserName;
                    var qcVisit = _qcVisitRepository.GetUni(b.serialNber);
                    // A serial without a uni in qc_visit has no hold record to attach the defect
                    // to, and the exception ends the whole loop.
                    if (qcVisit.uni == null)
                    {
                        throw new Exception( "【序列号（" + b.serialNber + "）】没有在 qc_visit中没有扣留记录");
                    }
                    defects defect = new defects();
                    defect.serial_nbr = b.serialNber;
                    defect.wks_id = b.wksId;
                    defect.create_date = DateTime.Now;
                    // defectTypeId goes through Convert.ToInt32, so a value that is not a number
                    // throws and ends the loop.
                    defect.defect_type_id = Convert.ToInt32(b.defectTypeId);
                    defect.remark = b.remark;
                    defect.defect_position = b.defectPosition;
                    defect.according_std = "";
                    defect.Operator = empNo;
                    // Process code, its description, according_std and Mark are fixed, so every
                    // row from this endpoint carries the same tags whatever wksId is sent.
                    defect.process_code = "N60";
                    defect.process_code_desc = "全检";
                    // Counts comma-separated positions: "A1,A2,B5" gives 3, null or empty gives 0,
                    // and "A1," gives 2 because Split keeps the trailing empty item.
                    defect.defect_cell_qty = string.IsNullOrEmpty(b.defectPosition) ? 0 : b.defectPosition.Split(",").Length;
                    defect.UniqueId = qcVisit.uni;
                    defect.Mark = "全检记录：FullInspectionController 271";
                    _afterLaminationService.ClickDefect(defect);
                }
                // Reached only after every entry has been passed to ClickDefect; this result is
                // what InTran hands back.
                return Success(true);
            });
        }
        /// <summary>
        /// 返修不良记录
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/fxdefectsIn")]
        public IActionResult FXBadDefectsInsert([FromBody] List<BadDefectsMode> req)
        {
            // Same loop as defectsIn but with no packaging check and no per-entry validator; rows
            // are tagged MENDING and given the color purple.
            return _unitOfWork.InTran(() =>
            {
                foreach (var b in req)
                {
                    var empNo = UserName;
                    var qcVisit = _qcVisitRepository.GetUni(b.serialNber);
                    if (qcVisit.uni == null)
                    {
                        // Unlike defectsIn, this message goes through Lang.KH2 with the serial as
                        // its format argument.
                        throw new Exception(Lang.KH2(130624, "序列号【{0}】没有在 qc_visit中没有扣留记录", new string[] { b.serialNber }));
                    }
                    defects defect = new defects();
                    defect.serial_nbr = b.serialNber;
                    defect.wks_id = b.wksId;
                    defect.create_date = DateTime.Now;
                    defect.defect_type_id = Convert.ToInt32(b.defectTypeId);
                    defect.remark = b.remark;
                    defect.defect_position = b.defectPosition;
                    defect.according_std = "";
                    defect.Operator = empNo;
                    defect.process_code = "MENDING";
                    defect.process_code_desc = "叠层";
                    defect.defect_cell_qty = string.IsNullOrEmpty(b.defectPosition) ? 0 : b.defectPosition.Split(",").Length;
                    defect.UniqueId = qcVisit.uni;
                    defect.Mark = "返修不良记录：fxdefectsIn";
                    defect.color = "purple";
                    _afterLaminationService.ClickDefect(defect);
                }
                return Success(true);
            });
        }

        /// <summary>
        /// 解除扣留
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/serialNbrRelease")]
        public IActionResult SerialNbrRelease([FromBody] ReleaseRequest request)
        {
            // Packaging is checked before InTran is entered, so a packaged serial gets a plain
            // failure without starting the transaction.
            if (_fullInspectionService.SerialIsPAllet(request.serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", new string[] { request.serialNber }));
            }
            return _unitOfWork.InTran(() =>
            {
                string empNo = UserName;
                // A non-empty result from ReleaseSer is thrown so it leaves the transaction
                // callback instead of returning a normal reply.
                string result = _fullInspectionService.ReleaseSer(request.serialNber, request.wksId, request.exGrade, empNo, request.wksType);
                if (!string.IsNullOrEmpty(result))
                {
                    throw new Exception(result);
                }
                // The count is read in the same InTran call, after the release; shiftType and
                // ClassTime must convert as in SerialNbrOK.
                int passed = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                return Success(passed);
            });
        }

        /// <summary>
        /// 复判三码规则
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/getSecurityCode")]
        public IActionResult ContainersRule(string serialNo)
        {
            // Returns whatever the service finds for the serial, with no validation or error
            // handling here.
            var result = _fullInspectionService.GetSecurityCode(serialNo);
            return Success(result);
        }
        /// <summary>
        /// 保存三码规则
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/saveSecurityCode")]
        public IActionResult ContainersRule([FromBody] wks_SerialSecurityCode_Log item)
        {
            try
            {
                var empNo = UserName;
                // Operator and create date are set on the server before the duplicate check and
                // the save, overriding values the client sent.
                item.Operator = empNo;
                item.create_date = DateTime.Now;
                //验证是否已存在串号，已存在不允许新增
                var Securitymodel = _fullInspectionService.GetSecurityCodeByCode(item.serial_nbr, item.SecurityCode);
                if (!Securitymodel.serial_nbr.IsEmpty())
                {
                    return Failure("防伪码"+ item.SecurityCode + "已绑定条码"+ Securitymodel.serial_nbr);
                }
                var result = _fullInspectionService.SaveSecurityCode(item);
                return Success(result);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }
        /// <summary>
        /// 获取子片图谱
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/fullInspection/GetSerialExterior")]
        public IActionResult GetExterior(string serial)
        {
            try
            {
                var empNo = UserName;
                // Returns the service's result unchanged; any exception is reduced to its message.
                var List = _fullInspectionService.GetSerialExteriorGrade(serial);
                return Success(List);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }
        /// <summary>
        /// 修改子片图谱
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/setExteriorGrade")]
        public IActionResult UpdateSerialExteriorGrade([FromBody] ChangeExteriorGradeMode req)
        {
            return Success(true);
        }

        /// <summary>
        /// 全检铭牌代码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/getWorkorderruleCode")]
        public IActionResult GetWorkorderruleCode(string Label,string serialNo)
        {
            try
            {
                // The work-order rule is the expected nameplate code, where "***" stands for the
                // power grade that GetPower returns for this serial.
                var list = _fullInspectionService.GetWorkorderruleCode(serialNo);
                var powerCurrent = new Grear();
                powerCurrent = ModelsInitializer.GetPower(serialNo, "workorder", "NormalPowerGear", "NormalCurrentGear");
                var check = new nameplatecodecheck_log() { serial_nbr = serialNo,create_date= DateTime.Now.Lucid(true, true, true, false) };
                // A missing rule and, below, a length mismatch both return before any check log is
                // written.
                if (string.IsNullOrEmpty(list))
                {
                    return Failure(Lang.KH2(130638, "找不到工单铭牌代码规则"));
                }
                // Length is compared before "***" is replaced, so rule and label must already
                // match in length: rule "AB***C" and label "AB400C" are both 6 characters and pass
                // this step.
                if (list.Length != Label.Length)
                {
                    return Failure(Lang.KH2(130637, "铭牌代码长度不符合"));
                }
                if (list.Contains("***"))
                {
                    // Continuing the example, grade "400" turns "AB***C" into "AB400C", which
                    // matches; grade "4000" gives "AB4000C", seven characters, and fails below.
                    // With no grade, "***" stays and only a label containing "***" itself can
                    // match.
                    if (!string.IsNullOrEmpty(powerCurrent.power_greade))
                    {
                        list = list.Replace("***", powerCurrent.power_greade);
                    }

                    // On a mismatch an NG row is logged first; if logging returns an error, that
                    // error is reported instead of the mismatch text.
                    if (list != Label)
                    {
                        check.result = "NG";
                        check.msg = "实时铭牌代码:" + list + "与扫入铭牌代码:" + Label + "不符";
                        var insert = _fullInspectionService.insertnpcodechecklog(check);
                        if (!string.IsNullOrEmpty(insert))
                        {
                            return Failure(insert);
                        }
                        return Failure("实时铭牌代码:" + list + "与扫入铭牌代码:" + Label + "不符");
                    }
                }
                else
                {
                    // Without a placeholder, the rule must equal the scanned label exactly.
                    if (list != Label)
                    {
                        check.result = "NG";
                        check.msg = "实时铭牌代码:" + list + "与扫入铭牌代码:" + Label + "不符";
                        var insert = _fullInspectionService.insertnpcodechecklog(check);
                        if (!string.IsNullOrEmpty(insert))
                        {
                            return Failure(insert);
                        }
                        return Failure("实时铭牌代码:" + list + "与扫入铭牌代码:" + Label + "不符");
                    }

                }
                // Both branches reach this point only on a match, so each successful check also
                // writes an OK log row, and a logging error turns the success into a failure.
                check.result = "OK";
                var insert1 = _fullInspectionService.insertnpcodechecklog(check);
                if (!string.IsNullOrEmpty(insert1))
                {
                    return Failure(insert1);
                }
                return Success("");
            }
            catch (Exception ex)
            {
               return Failure(ex.Message);
            }
        }
        /// <summary>
        /// Passes the service's cell info through unchanged; exceptions come back as their message
        /// only.
        /// </summary>
        [HttpPost]
        [Route("api/fullInspection/GetCellInfo")]
        public IActionResult GetCellInfo(string serial)
        {
            try
            {
                var list = _fullInspectionService.GetCellInfo(serial);
                return Success(list);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }
    }
}
