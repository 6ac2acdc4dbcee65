/*
 * Exposes the after-lamination inspection actions for a module serial number: color change,
 * bad-item list, scan-in with optional pass, re-inspection, OK pass, hold, release, defect entry,
 * defect click and results posted by automated inspection. Request bodies are checked by
 * FluentValidation validators, and only the first error is returned. Service methods that return a
 * string report success with null or empty text and failure with the message to show. The defect
 * entry, release and defect-click actions run their writes inside _unitOfWork.InTran and signal
 * failure by throwing, while the other actions return Failure directly. Several actions end by
 * reading the station's pass count for the shift.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application;

using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Inspection
{
    /// <summary>
    /// 层压后检验
    /// </summary>
    public class AfterLaminationController : BaseController
    {
        /// <summary>
        /// Used only through InTran, which receives the bodies of the defect entry, release and
        /// defect-click actions.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<AfterLaminationController> _logger;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IPassingStationService _passingStationService;
        /// <summary>
        /// Source of the uni value stored as UniqueId on every defect this controller creates.
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;

        public AfterLaminationController(
            IUnitOfWork unitOfWork,
            ILogger<AfterLaminationController> logger,
            IAfterLaminationService afterLaminationService,
            IPassingStationService passingStationService,
            IBarCodeService barCodeService, IQcVisitRepository qcVisitRepository)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _afterLaminationService = afterLaminationService;
            _passingStationService = passingStationService;

            _qcVisitRepository = qcVisitRepository;
        }

        /// <summary>
        /// Color is checked before the serial, so a request missing both reports the color first. A
        /// false from the service and any exception give the same failure text, and the exception
        /// is also logged.
        /// </summary>
        [HttpPost]
        [Route("api/afterLamination/changeColor")]
        public IActionResult ChangeColor(string color, string serialNer)
        {
            try
            {
                if (string.IsNullOrEmpty(color))
                {
                    return Failure(Lang.KH2(130621, "请选择颜色！！"));
                }
                if (string.IsNullOrEmpty(serialNer))
                {
                    return Failure(Lang.KH2(130620, "请选择条码！！"));
                }
                if (!_afterLaminationService.ChangeColor(serialNer, color))
                {
                    return Failure(Lang.KH2(130615, "颜色修改失败"));
                }
                return Success(Lang.KH2(130614, "颜色修改成功"));
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex);
                return Failure(Lang.KH2(130615, "颜色修改失败"));
            }
        }

        /// <summary>
        /// 加载区域不良项
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/badItemLoading")]
        public IActionResult LoadBadItem(string groupName)
        {
            try
            {
                // The posted groupName is replaced before the lookup, so every call returns the
                // same fixed group.
                groupName = "外观不良";
                var areaBadItem = _afterLaminationService.LoadBadItemShow(groupName);
                return Success(areaBadItem);
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex);
                return Failure("加载不良项失败");
            }
        }

        /// <summary>
        /// 录入序列号
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/serialNbrEnter")]
        public IActionResult SerialNbrEnter([FromBody] SerialNbrEnterRequest request)
        {
            // Only the first validation error is returned, and it is returned before any service
            // call.
            var validator = new SerialNbrEnterRequestValidator();
            var validationResult = validator.Validate(request);

            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }

            // The trimmed serial drives the existence and packing checks, and a packed serial is
            // refused before any color or visit change.
            var serialNber = request.serialNber.Trim() ?? "";
            if (serialNber.IsEmpty())
            {
                return Failure(Lang.KH2(130017, "未输入组件序列号"));
            }

            if (_afterLaminationService.SerialExists(serialNber) == false)
            {
                return Failure("组件序列号（" + serialNber + "）不存在。");
            }

            if (_afterLaminationService.SerialIsPAllet(serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", serialNber));
            }

            string account = UserName;
            DataResponse rs = new DataResponse();
            // The color is changed only when one is posted, and a failed change stops the request
            // before the pass.
            if (!string.IsNullOrEmpty(request.color))
            {
                if (!_afterLaminationService.ChangeColor(request.serialNber, request.color))
                {
                    return Failure(Lang.KH2(21059, "{0}修改组件颜色{1}失败！！", request.serialNber, request.color));
                }
            }

            //"1、检验过站       
            if (request.isPass)
            {
                // With isPass set, the visit is written as type "P" before anything is read, and a
                // non-empty message ends the request. Without isPass the action only reads.
                string msg = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId,
                    "P",//过站类型，正常还是扣留
                    request.shiftType,//过站班次
                    account, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType,
                    request.ClassTypeName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
            }

            //"2、返回测试站信息        
            rs.upperLeftinfo = _afterLaminationService.GetWorkInfo(request.serialNber);
            // These reads run only after any pass call has returned. The lamination position is
            // stored on the object that GetWorkInfo returned.
            rs.upperLeftinfo.LaminationPosition = _afterLaminationService.GetLaminationPosition(request.serialNber);

            //"3、主页面 列出本次过站信息
            rs.listEntWksVisit = _afterLaminationService.PassStationInfo(request.serialNber);

            //"4、主页面 列出本次不良信息
            rs.listEntDefects = _afterLaminationService.DefectsInfo(request.serialNber);

            //"5、主页面 列出扣留信息
            rs.listEntQCVisit = _afterLaminationService.QCVisitInfo(request.serialNber);
            // The count is keyed by station, shift and class time; for example, shiftType "3"
            // becomes byte 3 through Convert.ToByte. No try/catch surrounds this action, so a
            // conversion error stays an exception.
            rs.passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId,
              Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));

            return Success(rs);
        }

        /// <summary>
        /// "复检过站
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/serialNbrR")]
        public IActionResult SerialNbrR([FromBody] SerialNbrEnterRequest request)
        {
            // Re-inspection reuses the scan-in validator but skips the existence and packing
            // checks.
            var validator = new SerialNbrEnterRequestValidator();
            var validationResult = validator.Validate(request);

            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            try
            {
                string account = UserName;


                // SpInspectionReVisit takes ClassTime as its last argument and has no SpecialType,
                // unlike SpInspectionVisit.
                string msg = _afterLaminationService.SpInspectionReVisit(request.serialNber, request.wksId,
                    "R",//过站类型，正常还是扣留
                    request.shiftType,//过站班次
                    account, request.wksType, request.exteriorGrade, request.ClassTypeName, request.ClassTime);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                // An empty string is the success payload, so no pass count is returned after
                // re-inspection.
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex);
                return Failure(Lang.KH2(40038, "过站失败"));
            }
        }

        /// <summary>
        /// "OK过站
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/serialNbrOK")]
        public IActionResult SerialNbrOK([FromBody] SerialNbrEnterRequest request)
        {
            // Writes the same "P" visit as SerialNbrEnter with isPass set, but skips the
            // existence, packing and color steps.
            var validator = new SerialNbrEnterRequestValidator();
            var validationResult = validator.Validate(request);

            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            try
            {
                string account = UserName;


                string msg = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId,
                    "P",//过站类型，正常还是扣留
                    request.shiftType,//过站班次
                    account, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType,
                    request.ClassTypeName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                // The count starts from midnight of the current day instead of request.ClassTime;
                // a call at 14:35 formats to that day with 00:00:00 and converts back to midnight.
                int passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType),
                    Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00")));
                return Success(passNumber);
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex);
                return Failure(Lang.KH2(40038, "过站失败"));
            }
        }

        /// <summary>
        /// 不良录入
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/defectsIn")]
        public IActionResult BadDefectsInsert([FromBody] List<BadDefectsMode> req)
        {
            // InTran receives the whole loop. An invalid item or a missing qc_visit record throws
            // with its message, which leaves the lambda before Success(true) is reached.
            return _unitOfWork.InTran(() =>
            {
                // An empty list skips the loop and goes straight to Success(true).
                foreach (var item in req)
                {
                    var validator = new BadDefectsModeValidator();
                    var validationResult = validator.Validate(item);

                    if (!validationResult.IsValid)
                    {
                        throw new Exception(validationResult.Errors[0].ErrorMessage);
                    }

                    string account = UserName;
                    // GetUni returns a dynamic object whose uni member is copied into UniqueId
                    // below.
                    dynamic qcVisit = _qcVisitRepository.GetUni(item.serialNber);
                    if (qcVisit == null)
                    {
                        throw new Exception("【序列号（" + item.serialNber + "）】在 qc_visit中没有扣留记录");
                    }
                    defects defect = new defects();
                    defect.serial_nbr = item.serialNber;
                    defect.wks_id = item.wksId;
                    defect.create_date = DateTime.Now;
                    defect.defect_type_id = Convert.ToInt32(item.defectTypeId);
                    defect.remark = item.remark;
                    defect.defect_position = item.defectPosition;
                    defect.according_std = "";
                    defect.Operator = account;
                    defect.process_code = "N40";
                    defect.process_code_desc = "层压后检验";
                    // Counts comma-separated positions: "A1,A2,B3" gives 3, "A1,A2," also gives 3
                    // because Split keeps the empty piece, and null or empty gives 0.
                    defect.defect_cell_qty = string.IsNullOrEmpty(item.defectPosition) ? 0 : item.defectPosition.Split(',').Length;//不良电池数
                    defect.UniqueId = qcVisit.uni;
                    defect.Mark = "层压后检验不良录入:AfterLamination 235";
                    // Rows are passed to ClickDefect one at a time, and processing stops at the
                    // first item that throws.
                    _afterLaminationService.ClickDefect(defect);
                }
                // Reached only when every item in the list has been handed to ClickDefect.
                return Success(true);
            });
        }

        /// <summary>
        /// 扣留
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/serialNbrNG")]
        public IActionResult SerialNbrNG([FromBody] SerialNbrEnterRequest request)
        {
            // Holds the serial with a visit, then optionally releases it. No transaction spans the
            // two calls in this action.
            var validator = new SerialNbrEnterRequestValidator();
            var validationResult = validator.Validate(request);

            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }

            try
            {
                string account = UserName;
                // The visit type comes from request.visitType, so the client chooses the visit
                // code for the hold.
                string msg = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId,
                    request.visitType,//过站类型，正常还是扣留
                    request.shiftType,//过站班次
                    account, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType,
                    request.ClassTypeName);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }

                //非特批扣留（且有外观等级）
                if (!string.IsNullOrEmpty(request.exteriorGrade) &&
                    request.SpecialType!= "SpecialStatus")
                {
                    // Runs only when an exterior grade is given and SpecialType is not
                    // "SpecialStatus". For example, grade "A" with an empty SpecialType reaches
                    // ReleaseSer, while the same grade with "SpecialStatus" does not.
                    string relRs = _afterLaminationService.ReleaseSer(request.serialNber, request.wksId,
                        request.exteriorGrade, account, request.wksType);
                    // A release error is returned even though the visit call above already
                    // succeeded.
                    if (!string.IsNullOrEmpty(relRs))
                    {
                        return Failure(relRs);
                    }
                }

                // The count uses request.ClassTime, the same as SerialNbrEnter.
                int passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId,
                    Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));

                return Success(passNumber);
            }
            catch (Exception ex)
            {
                _logger.LogError("扣留:" + ex);
                return Failure(Lang.KH2(40038, "过站失败"));
            }
        }

        /// <summary>
        /// 放行
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/serialNbrRelease")]
        public IActionResult SerialNbrRelease([FromBody] ReleaseRequest request)
        {
            // Validation happens outside InTran, so an invalid request returns before the
            // transactional body runs.
            var validator = new ReleaseRequestValidator();
            var validationResult = validator.Validate(request);

            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }

            // The release and the count run inside InTran, and a message from ReleaseSer is turned
            // into a thrown exception.
            return _unitOfWork.InTran(() =>
            {
                string account = UserName;

                string msg = _afterLaminationService.ReleaseSer(request.serialNber, request.wksId,
                    request.exGrade, account, request.wksType);
                if (!string.IsNullOrEmpty(msg))
                {
                    throw new Exception(msg);
                }

                // The count is read inside the same InTran call, so it runs only after a
                // successful release.
                int passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId,
                    Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));

                return Success(passNumber);
            });
        }

        /// <summary>
        /// 不良项点击
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/defectClick")]
        public IActionResult DefectSelectedClick([FromBody] DefectClickMode req)
        {
            // Records one clicked defect, holds the serial and returns the pass count, all within
            // one InTran call.
            var validator = new DefectClickModeValidator();
            var validationResult = validator.Validate(req);

            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }

            // The defect insert, the hold and the count share one InTran call, and each failure
            // throws its message out of the lambda.
            return _unitOfWork.InTran(() =>
            {
                string account = UserName;
                // Without a qc_visit record no UniqueId is available, so the lambda throws before
                // any write.
                dynamic qcVisit = _qcVisitRepository.GetUni(req.serialNber);
                if (qcVisit == null)
                {
                    throw new Exception("【序列号（" + req.serialNber + "）】没有在 qc_visit中没有扣留记录");
                }
                defects defect = new defects();
                dynamic v = _qcVisitRepository.GetUni(req.serialNber);
                if (v == null)
                {
                    throw new Exception("【序列号（" + req.serialNber + "）】没有在 qc_visit中没有扣留记录");
                }
                defect.serial_nbr = req.serialNber;
                defect.wks_id = req.wksId;
                defect.create_date = DateTime.Now;
                defect.defect_type_id = Convert.ToInt32(req.defectTypeId);
                defect.remark = "";
                defect.defect_position = "";
                defect.according_std = "";
                defect.Operator = account;
                defect.process_code = "N40";
                defect.process_code_desc = "层压后检验";
                // A click carries no position or remark, so those fields are empty and the cell
                // count stays null.
                defect.defect_cell_qty = null; //不良电池数
                defect.UniqueId = qcVisit.uni;
                defect.Mark = "层压后检验，不良项点击：AfterLamination 376";
                // A false from ClickDefect throws, so the hold below is never attempted.
                if (!_afterLaminationService.ClickDefect(defect))
                {
                    throw new Exception("小不良表插入失败!!");
                }

                // The hold is placed only after the defect row was accepted.
                string holdRs = _afterLaminationService.SerialHold(req.serialNber, account,
                    req.workorder, req.wksId);
                if (!string.IsNullOrEmpty(holdRs))
                {
                    throw new Exception(holdRs);
                }

                // The count is read last, after the defect insert and the hold have both
                // succeeded.
                int passNumber = _passingStationService.GetPassWorkstationVisit(req.wksId,
                    Convert.ToByte(req.shiftType), Convert.ToDateTime(req.ClassTime));
                return Success(passNumber);
            });
        }


        /// <summary>
        /// 扣留不良录入
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/lotDefects")]
        public IActionResult lotafterLaminationDefect([FromBody] SerialNbrRequestModel request)
        {
            // Every call is logged on arrival with its serialized body and status "0"; status "1"
            // is written only on success.
            ApiLog.Received("api/afterLamination/lotDefects", "获取到参数" + Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", "");
            var validator = new SerialNbrRequestValidator();
            var validationResult = validator.Validate(request);

            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }

            // The account named in request.userName is looked up, and its shift_code becomes the
            // shift for the visit instead of a value from the request.
            var userInfo = _afterLaminationService.getuserdata(request.userName);
            if (userInfo == null)
            {
                return Failure("账号不存在");
            }
            // Both an empty string and a null shift code are refused.
            if (userInfo.shift_code == "" || userInfo.shift_code.IsNull())
            {
                return Failure("请配置该账号班次");
            }

            // These checks match SerialNbrEnter's, and their failures return without an ApiLog
            // entry.
            var serialNber = request.serialNber.Trim() ?? "";
            if (serialNber.IsEmpty())
            {
                return Failure(Lang.KH2(130017, "未输入组件序列号"));
            }

            if (_afterLaminationService.SerialExists(serialNber) == false)
            {
                return Failure("组件序列号（" + serialNber + "）不存在。");
            }

            if (_afterLaminationService.SerialIsPAllet(serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", serialNber));
            }
            // Config.CyhjHold picks the visit type: false posts "P" and true posts "H". Both
            // branches pass process code N40 with the posted defects and result.
            if (Config.CyhjHold == false)
            {
                string msg = _afterLaminationService.AiSpInspectionVisit(request.serialNber, request.wksId,
                    "P",//过站类型，正常还是扣留
                    userInfo.shift_code,//过站班次
                    request.userName, "N40", request.deFects, request.result);
                if (!string.IsNullOrEmpty(msg))
                {
                    // A service failure is logged with status "0" and its message before it is
                    // returned.
                    ApiLog.Received("api/afterLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", msg);
                    return Failure(msg);
                }
            }
            else
            {
                string msg = _afterLaminationService.AiSpInspectionVisit(request.serialNber, request.wksId,
                    "H",//过站类型，正常还是扣留
                    userInfo.shift_code,//过站班次
                    request.userName, "N40", request.deFects, request.result);
                if (!string.IsNullOrEmpty(msg))
                {
                    ApiLog.Received("api/afterLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", msg);
                    return Failure(msg);
                }
            }
            

            // Success is logged with status "1" before the fixed success text is returned.
            ApiLog.Received("api/afterLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "1", "层压后检验信息录入成功");
            return Success("层压后检验信息录入成功");
        }

        /// <summary>
        /// 全检扣留不良录入
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fullLamination/lotDefects")]
        public IActionResult lotfullLaminationDefect([FromBody] SerialNbrRequestModel request)
        {
            // Follows the same flow as lotafterLaminationDefect for the full inspection, but here
            // every failure before the serial checks is also written to ApiLog.
            ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", "开始进行全检AI接口对接");
            var validator = new SerialNbrRequestValidator();
            var validationResult = validator.Validate(request);

            if (!validationResult.IsValid)
            {
                // A validation failure is logged with its first error before it is returned.
                ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", validationResult.Errors[0].ErrorMessage);
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            var userInfo = _afterLaminationService.getuserdata(request.userName);
            if (userInfo == null)
            {
                ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", "账号不存在");
                return Failure("账号不存在");
            }
            if (userInfo.shift_code == "" || userInfo.shift_code.IsNull())
            {
                ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", "请配置该账号班次");
                return Failure("请配置该账号班次");
            }

            var serialNber = request.serialNber.Trim() ?? "";
            if (serialNber.IsEmpty())
            {
                return Failure(Lang.KH2(130017, "未输入组件序列号"));
            }

            if (_afterLaminationService.SerialExists(serialNber) == false)
            {
                return Failure("组件序列号（" + serialNber + "）不存在。");
            }

            if (_afterLaminationService.SerialIsPAllet(serialNber))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", serialNber));
            }

            // Config.QjHold selects "P" or "H", and the visit goes through AifullSpInspectionVisit
            // with process code N60.
            if (Config.QjHold == false)
            {
                string msg = _afterLaminationService.AifullSpInspectionVisit(request.serialNber, request.wksId,
                "P",//过站类型，正常还是扣留
                userInfo.shift_code,//过站班次
                request.userName, "N60", request.deFects, request.result);
                if (!string.IsNullOrEmpty(msg))
                {
                    ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", msg);
                    return Failure(msg);
                }
            }
            else
            {
                string msg = _afterLaminationService.AifullSpInspectionVisit(request.serialNber, request.wksId,
                   "H",//过站类型，正常还是扣留
                   userInfo.shift_code,//过站班次
                   request.userName, "N60", request.deFects, request.result);
                if (!string.IsNullOrEmpty(msg))
                {
                    ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", msg);
                    return Failure(msg);
                }
            }

            // Success is logged with status "1" and the full-inspection success text.
            ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "1", "全检信息录入成功");
            return Success("全检信息录入成功");
        }

        /// <summary>
        /// 获取最近两小时最常见的不良项
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/afterLamination/getRecentlyDefects")]
        public IActionResult getRecentlyDefects()
        {
            // No try/catch surrounds this call, so a service exception leaves the action unhandled
            // here.
            var areaBadItem = _afterLaminationService.getRecentlyDefects();
            return Success(areaBadItem);
        }
    }
}
