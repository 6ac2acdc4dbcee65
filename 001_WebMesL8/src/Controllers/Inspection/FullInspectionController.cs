/*
 * Serves the HTTP endpoints of the final inspection station and passes each request to the
 * injected services. ChangeColor runs the scan checks in a fixed order and returns the data to
 * show, and SerialNbrOK and SerialNbrNG then move the module on with status "P" or "H" and return
 * the workstation's pass count. The defect endpoints write defect rows tied to the module's
 * qc_visit uni. Release runs inside an explicit unit-of-work transaction. Most endpoints that
 * write first reject serials already packed via SerialIsPAllet, and Config.QcNotCheck lets a scan
 * continue past failed checks.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;

namespace WebMes_L8.Controllers.Inspection
{
    /// <summary>
    /// 全检控制器
    /// </summary>
    public class FullInspectionController: BaseController
    {
        /// <summary>
        /// Gives the explicit transaction in SerialNbrRelease and the rollback calls in the defect
        /// endpoints.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<FullInspectionController> _logger;
        private readonly IFullInspectionService _fullInspectionService;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IPassingStationService _passingStationService;
        /// <summary>
        /// Supplies the qc_visit row whose uni links each recorded defect to the module's hold
        /// record.
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;

        public FullInspectionController(
            IUnitOfWork unitOfWork,
            ILogger<FullInspectionController> logger,
            IFullInspectionService fullInspectionService,
            IAfterLaminationService afterLaminationService,
            IPassingStationService passingStationService,
            IQcVisitRepository qcVisitRepository
             )
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _fullInspectionService = fullInspectionService;
            _afterLaminationService = afterLaminationService;
            _passingStationService = passingStationService;
            _qcVisitRepository = qcVisitRepository;
        }

        /// <summary>
        /// 全检--获取修改颜色
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/getSerialData")]
        public IActionResult ChangeColor([FromBody] RequestMode req)
        {
            // Any exception from the checks below is logged with its full text and returned as a
            // generic failure that carries the exception.
            try
            {
                // Validation stops at the first error, and only that error's message goes back to
                // the client.
                var validationResult = new RequestModeValidator().Validate(req);
                if (!validationResult.IsValid)
                {
                    return Failure(validationResult.Errors[0].ErrorMessage);
                }
                // Packed modules are rejected before any check or logging runs.
                if (_fullInspectionService.SerialIsPAllet(req.serialNo))
                {
                    return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", req.serialNo));
                }
                // Only the "bravotec" profile records the scanned input through InfoLog.
                if (Config.Profile == "bravotec")
                {
                    _fullInspectionService.InfoLog(req.serialNo, req.input);
                }
                // Qtime校验及色档检测
                string qtimeMsg = _fullInspectionService.CheckQtime(req.serialNo, req.wksType, req.wksId);
                if(!string.IsNullOrEmpty(qtimeMsg) && !Config.QcNotCheck)
                {
                    return Failure(qtimeMsg);
                }
                //色档
                _fullInspectionService.CheckColor(req.serialNo);
                // 选择绝缘耐压
                if (req.naiYaFlag)
                {
                    // An empty result counts as "no test record". Any other result must contain
                    // "OK" or "PASS" (case-sensitive), so "PASS" continues and "FAIL" returns the
                    // not-passed message.
                    string withstandVoltageMsg = _fullInspectionService.CheckWithstandVoltage(req.serialNo);
                    if (string.IsNullOrEmpty(withstandVoltageMsg) && !Config.QcNotCheck)
                    {
                        return Failure(Lang.KH2(130639, "组件未测试绝缘耐压!"));
                    }
                    if (!withstandVoltageMsg.Contains("OK") && !withstandVoltageMsg.Contains("PASS") && !Config.QcNotCheck)
                    {
                        return Failure(Lang.KH2(130640, "组件绝缘耐压测试未通过！"));
                    }
                }
                if (req.smCheckFlag)
                {
                    // Follows the same rule as the withstand-voltage check, but the accepted
                    // markers are "OK" or "success".
                    string smCheckMsg = _fullInspectionService.CheckSM(req.serialNo);
                    if (string.IsNullOrEmpty(smCheckMsg) && !Config.QcNotCheck)
                    {
                        return Failure(Lang.KH2(1, "组件未进行三码检验!"));
                    }
                    if (!smCheckMsg.Contains("OK") && !smCheckMsg.Contains("success") && !Config.QcNotCheck)
                    {
                        return Failure(Lang.KH2(1, "三码检验未通过！"));
                    }
                }
                // 助焊剂的时长
                string serialRecipeMsg = "";
                // 检测助焊剂信息
                if (Config.Profile != "bravotec")
                {
                    serialRecipeMsg = _fullInspectionService.CheckSerial(req.serialNo, "Normal");
                }
                else
                {
                    if (req.wksType == "N60")
                    {
                        serialRecipeMsg = _fullInspectionService.CheckSerial(req.serialNo, "Normal");
                    }
                }
                if (!string.IsNullOrEmpty(serialRecipeMsg) && !Config.QcNotCheck)
                {
                    return Failure(serialRecipeMsg);
                }

                // The CheckCurrent message never fails the scan. It only travels to the client in
                // printData, and the display data is built only after every check above has
                // passed.
                string currentMsg = _fullInspectionService.CheckCurrent(req.serialNo);
                //数据展示
                ShowDataMode showData = _fullInspectionService.GetDataToShow(req.serialNo);
                showData.printData = currentMsg;
                return Success(showData);
            }
            catch (Exception e)
            {
                _logger.LogError("全检:" + e.ToString());
                return Failure(Lang.KH2(130634, "全检失败"), e);
            }

        }

        /// <summary>
        /// 移库--完整数据扫描获取 
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/fullInspection/celldata")]
        public IActionResult GetCellData(string serial_nbr)
        {
            // Has no validation, packing check or try block, so an exception from the service
            // reaches the framework's own error handling.
            ShowDataMode showData = _fullInspectionService.GetCellDataToShow(serial_nbr);
            return Success(showData);
        }

        /// <summary>
        /// 全检OK按钮--->序列号过站
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/serialNbrOK")]
        public IActionResult SerialNbrOK([FromBody] SerialNbrEnterRequest request)
        {
            // Validation and the packing check run before the try, so exceptions they raise are
            // not turned into "过站失败".
            var validationResult = new SerialNbrEnterRequestValidator().Validate(request);
            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            if (_fullInspectionService.SerialIsPAllet(request.serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", request.serialNber));
            }
            try
            {
                string userName = UserName;

                // Status "P" goes to the station visit together with shift, class time, exterior
                // grade, special type and class name. An empty return means success, and any text
                // is the failure message.
                string result = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId, "P", request.shiftType, userName, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType, request.ClassTypeName);
                
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                // shiftType must parse as a byte and ClassTime as a date. For example, "300"
                // overflows a byte and throws, and the handler below reports that as "过站失败".
                var passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                // Whatever GetPassWorkstationVisit returns for this workstation, shift and class
                // time becomes the response data.
                return Success(passNumber);
            }
            catch (Exception e)
            {
                _logger.LogError("全检:" + e.ToString());
                return Failure("过站失败");
            }

        }

        #region 被扣留后修改等级，获取数据、不良过站
        /// <summary>
        /// 扣留--->序列号过站
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/serialNbrNG")]
        public IActionResult SerialNbrNG([FromBody] SerialNbrEnterRequest request)
        {
            // Validates the request and rejects packed modules exactly as SerialNbrOK does, before
            // the try.
            var validationResult = new SerialNbrEnterRequestValidator().Validate(request);
            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            if (_fullInspectionService.SerialIsPAllet(request.serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", request.serialNber));
            }
            try
            {
                string userName = UserName;

                // The only difference from SerialNbrOK is the status "H" passed to the station
                // visit.
                string result = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId, "H", request.shiftType, userName, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType, request.ClassTypeName);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                // Follows the same byte and date conversion rules as in SerialNbrOK, with the same
                // failure text on a conversion error.
                var passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                return Success(passNumber);
            }
            catch (Exception e)
            {
                _logger.LogError("扣留:" + e.ToString());
                return Failure("过站失败");
            }
        }
        /// <summary>
        /// 返修不良数据记录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/fullInspection/fxqctinsert")]
        public IActionResult FxQcInsert(string serialnbr)
        {

            var validboard = new SerialNbrEnterRequestValidator();
            try
            {
                string userName = UserName;

                // Only the serial and the current user are passed. This endpoint runs no
                // validation and no packing check before writing.
                string result = _afterLaminationService.FxSpInspectionVisit(serialnbr, userName);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("记录成功");
            }
            catch (Exception e)
            {
                _logger.LogError("返修记录:" + e.ToString());
                return Failure(Lang.KH2(130641, "返修不良记录失败"));
            }
        }
        #endregion
        #region 复判，返修
        /// <summary>
        /// 复判
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/twiceCheck")]
        public IActionResult InspectionTwiceCheck([FromBody] InspectionTwiceCheckModel model)
        {
            try
            {
                // The logged-in user overrides any UserName the client sent in the model.
                string userName = UserName;
                model.UserName = userName;
                // The packing check sits inside the try here, so an exception it raises comes back
                // as its bare message.
                if (_fullInspectionService.SerialIsPAllet(model.SerialNbr))
                {
                    return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", model.SerialNbr));
                }
                // An empty return means the recheck succeeded. Any text is sent back as the
                // failure.
                string result = _fullInspectionService.TwiceCheck(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(null, Lang.KH2(130643, "组件复判完成"));
            }
            catch (Exception e)
            {
                // Exceptions are returned as their message and are not logged.
                return Failure(e.Message);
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
                string userName = UserName;
                model.UserName = userName;
                // Unlike twiceCheck, this endpoint runs no packing check before the rework.
                string result = _fullInspectionService.TwiceCheckRework(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(null, Lang.KH2(130644, "组件返工完成"));
            }
            catch (Exception e)
            {
                return Failure(e.Message);
            }
        }
        #endregion
        #region 不良数据记录
        /// <summary>
        /// 不良数据记录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/defectsIn")]
        public IActionResult BadDefectsInsert([FromBody] List<BadDefectsMode> req)
        {
            // Only the first item's serial is checked for packing, and this happens once, before
            // the loop.
            if (_fullInspectionService.SerialIsPAllet(req[0].serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", req[0].serialNber));
            }
            _unitOfWork.BeginTran();
            try
            {
                foreach (BadDefectsMode item in req)
                {
                    // Each item is validated inside the loop, so an invalid item rolls back the
                    // rows ClickDefect already wrote for earlier items.
                    var validationResult = new BadDefectsModeValidator().Validate(item);
                    if (!validationResult.IsValid)
                    {
                        _unitOfWork.RollBackTran();
                        return Failure(validationResult.Errors[0].ErrorMessage);
                    }
                    string userName = UserName;

                    // A defect needs the module's qc_visit record. When GetUni finds none, the
                    // request fails with this item's serial.
                    var uni = _qcVisitRepository.GetUni(item.serialNber);
                    if (uni == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Failure("【序列号（" + item.serialNber + "）】没有在 qc_visit中没有扣留记录");
                    }

                    defects defect = new defects();
                    defect.serial_nbr = item.serialNber;
                    defect.wks_id = item.wksId;
                    defect.create_date = DateTime.Now;
                    // A non-numeric defectTypeId throws here, and the catch returns that
                    // exception's message.
                    defect.defect_type_id = Convert.ToInt32(item.defectTypeId);
                    defect.remark = item.remark;
                    defect.defect_position = item.defectPosition;
                    defect.according_std = "";
                    defect.Operator = userName;
                    // Code "N60" with description 全检 marks these defects as full-inspection ones.
                    // fxdefectsIn writes "MENDING" instead.
                    defect.process_code = "N60";
                    defect.process_code_desc = "全检";
                    //写入扣留记录时添加不良电池片数量
                    defect.defect_cell_qty = string.IsNullOrEmpty(item.defectPosition) ? 0 : item.defectPosition.Split(",").Length; ;
                    defect.UniqueId = uni.uni; //qc_visit.uni
                    defect.Mark = "全检记录：FullInspectionController 271";
                    _afterLaminationService.ClickDefect(defect);
                }
                _unitOfWork.CommitTran();
                return Success(true);
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                return Failure(e.Message);
            }
        }
        /// <summary>
        /// 全检不良数据记录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/fxdefectsIn")]
        public IActionResult FXBadDefectsInsert([FromBody] List<BadDefectsMode> req)
        {
            _unitOfWork.BeginTran();
            try
            {
                // Unlike defectsIn, no validator runs and the packing status is never checked.
                // Each item only needs a qc_visit record.
                foreach (BadDefectsMode item in req)
                {
                    string userName = UserName;

                    var uni = _qcVisitRepository.GetUni(item.serialNber);
                    if (uni == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Failure(Lang.KH2(130624, "序列号【{0}】没有在 qc_visit中没有扣留记录",item.serialNber));
                    }

                    defects defect = new defects();
                    defect.serial_nbr = item.serialNber;
                    defect.wks_id = item.wksId;
                    defect.create_date = DateTime.Now;
                    defect.defect_type_id = Convert.ToInt32(item.defectTypeId);
                    defect.remark = item.remark;
                    defect.defect_position = item.defectPosition;
                    defect.according_std = "";
                    defect.Operator = userName;
                    // These rows are tagged with process "MENDING" / 叠层 and colour "purple", which
                    // sets them apart from the full-inspection defects.
                    defect.process_code = "MENDING";
                    defect.process_code_desc = "叠层";
                    //写入扣留记录时添加不良电池片数量
                    defect.defect_cell_qty = string.IsNullOrEmpty(item.defectPosition) ? 0 : item.defectPosition.Split(",").Length; ;
                    defect.UniqueId = uni.uni; //qc_visit.uni
                    defect.Mark = "返修不良记录：fxdefectsIn";
                    defect.color = "purple";
                    _afterLaminationService.ClickDefect(defect);
                }
                _unitOfWork.CommitTran();
                return Success(true);
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                return Failure(e.Message);
            }
        }
        #endregion

        #region 释放

        /// <summary>
        /// 释放
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullInspection/serialNbrRelease")]
        public IActionResult SerialNbrRelease([FromBody] ReleaseRequest request)
        {
            
            // The packing check runs before the transaction is opened, so a packed module never
            // starts one.
            if (_fullInspectionService.SerialIsPAllet(request.serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", request.serialNber));
            }
            // The release and the pass-count read share one transaction. It is committed only when
            // both finish, and a non-empty release message or any exception rolls it back.
            _unitOfWork.BeginTran();
            try
            {
                string userName = UserName;
                string result = _fullInspectionService.ReleaseSer(request.serialNber, request.wksId, request.exGrade, request.elGrade, userName, request.wksType);
                if (!string.IsNullOrEmpty(result))
                {
                    _unitOfWork.RollBackTran();
                    return Failure(result);
                }
                // The pass count is read inside the transaction, before the commit.
                var passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                _unitOfWork.CommitTran();
                return Success(passNumber);
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError("全检释放:" + e.ToString());
                return Failure("全检释放失败");
            }
        }
        #endregion


        #region 防伪码
        /// <summary>
        /// Returns the security-code record for the serial as given. This overload and the one
        /// below share a name but sit on different routes.
        /// </summary>
        [HttpPost]
        [Route("api/fullInspection/getSecurityCode")]
        public IActionResult ContainersRule(string serialNo)
        {
            var entity = _fullInspectionService.GetSecurityCode(serialNo);
            return Success(entity);
        }
        [HttpPost]
        [Route("api/fullInspection/saveSecurityCode")]
        public IActionResult ContainersRule([FromBody] wks_SerialSecurityCode_Log item)
        {
            try
            {
                string userName = UserName;
                // Operator and create_date are set on the server and replace whatever the client
                // sent.
                item.Operator = userName;
                item.create_date = DateTime.Now;
                // Looks up an existing binding by serial and code. When the returned record
                // carries a serial number, the code counts as already bound and nothing is saved.
                var entity = _fullInspectionService.GetSecurityCodeByCode(item.serial_nbr, item.SecurityCode);
                if (!entity.serial_nbr.IsEmpty())
                {
                    return this.Failure("防伪码" + item.SecurityCode + "已绑定条码" + entity.serial_nbr);
                }
                var result = _fullInspectionService.SaveSecurityCode(item);
                return Success(result);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }
        #endregion

        #region 外观等级
        [HttpGet]
        [Route("api/fullInspection/GetSerialExterior")]
        public IActionResult GetExterior(string serial)
        {
            try
            {
                var userName = this.UserName;
                // Returns the serial's exterior grade as the service gives it. Errors come back as
                // their message.
                var exterior = _fullInspectionService.GetSerialExteriorGrade(serial);
                return Success(exterior);
            }
            catch (Exception ex)
            {

                return Failure(ex.Message);
            }
        }

        [HttpPost]
        [Route("api/fullInspection/setExteriorGrade")]
        public IActionResult UpdateSerialExteriorGrade([FromBody] ChangeExteriorGradeMode req)
        {
            string res = _fullInspectionService.SetExteriorGrade(req.serial, req.exterior_grade, req.wks_id, UserName);
            return String.IsNullOrEmpty(res) ? Success(true) : Failure(res);
        }

        #endregion

        #region 铭牌代码规则检查
        [HttpPost]
        [Route("api/fullInspection/getWorkorderruleCode")]
        public IActionResult GetWorkorderruleCode(string Label, string serialNo)
        {
            try
            {
                //校验铭牌代码
                string data = _fullInspectionService.GetWorkorderruleCode(serialNo);
                Grear gear = new Grear();
                // The Grear record's power_greade fills the "***" placeholder in the rule before
                // comparing.
                gear = ModelsInitializer.GetPower(serialNo);
                nameplatecodecheck_log checkLog = new nameplatecodecheck_log();
                checkLog.serial_nbr = serialNo;
                checkLog.create_date = DateTime.Now.Lucid();
                // A missing rule or a length mismatch returns before any log row is written. Only
                // actual code comparisons are logged.
                if (string.IsNullOrEmpty(data))
                {
                    return Failure(Lang.KH2(130638, "找不到工单铭牌代码规则"));
                }
                else if (data.Length != Label.Length)
                {
                    // Lengths are compared before placeholder substitution, so "***" counts as
                    // three characters. A rule "M***X" therefore accepts only five-character
                    // labels.
                    return Failure(Lang.KH2(130637, "铭牌代码长度不符合"));
                }
                else
                {
                    // With rule "M***X" and power_greade "540" the expected code becomes "M540X",
                    // and the scanned label must equal it exactly. If power_greade is empty, "***"
                    // stays in the rule and is compared literally.
                    if (data.Contains("***"))
                    {
                        if (!string.IsNullOrEmpty(gear.power_greade))
                            data = data.Replace("***", gear.power_greade);
                        if (data != Label)
                        {
                            checkLog.result = "NG";
                            checkLog.msg = "实时铭牌代码:" + data + "与扫入铭牌代码:" + Label + "不符";
                            // A failure to write the NG log replaces the mismatch message in the
                            // response.
                            var message = _fullInspectionService.insertnpcodechecklog(checkLog);
                            if (!string.IsNullOrEmpty(message))
                            {
                                return Failure(message);
                            }
                            return Failure("实时铭牌代码:" + data + "与扫入铭牌代码:" + Label + "不符");
                        }
                    }
                    else
                    {
                        // Without a placeholder, the rule text itself must equal the scanned
                        // label.
                        if (data != Label)
                        {
                            checkLog.result = "NG";
                            checkLog.msg = "实时铭牌代码:" + data + "与扫入铭牌代码:" + Label + "不符";
                            var message = _fullInspectionService.insertnpcodechecklog(checkLog);
                            if (!string.IsNullOrEmpty(message))
                            {
                                return Failure(message);
                            }
                            return Failure("实时铭牌代码:" + data + "与扫入铭牌代码:" + Label + "不符");
                        }
                    }
                    // Reaching this point means the codes matched, so an OK row is logged. An
                    // error while writing it still fails the request.
                    checkLog.result = "OK";
                    var msg = _fullInspectionService.insertnpcodechecklog(checkLog);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        return Failure(msg);
                    }
                    return Success("");
                }
            }
            catch (Exception e)
            {
                // Exceptions are returned as their message without logging.
                return Failure(e.Message);
            }
        }
        #endregion

        #region 电池片信息
        [HttpPost]
        [Route("api/fullInspection/GetCellInfo")]
        public IActionResult GetCellInfo(string serial)
        {
            try
            {
                // Returns the cell information from the service unchanged. Errors come back as
                // their message.
                var cellInfo = _fullInspectionService.GetCellInfo(serial);
                return Success(cellInfo);
            }
            catch (Exception ex)
            {

                return Failure(ex.Message);
            }
        }
        #endregion
    }
}
