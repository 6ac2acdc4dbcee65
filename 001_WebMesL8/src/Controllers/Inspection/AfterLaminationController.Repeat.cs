/*
 * Serves the after-lamination inspection endpoints for one module serial number: color change,
 * bad-item list, scan-in, pass, re-inspection, hold, release, defect entry and results posted by
 * automated inspection. Most actions check their body with a FluentValidation validator and answer
 * with only the first error. They then call IAfterLaminationService, whose string-returning
 * methods mean success when the string is null or empty; otherwise the string is the message sent
 * back. The three actions that write several records open a unit-of-work transaction, roll back on
 * every early exit and commit last. Several actions end by reading the station's pass count from
 * IPassingStationService.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace WebMes_L8.Controllers.Inspection
{
    /// <summary>
    /// 层压
    /// </summary>
    public class AfterLaminationController : BaseController
    {
        /// <summary>
        /// Transaction boundary that BadDefectsInsert, SerialNbrRelease and DefectSelectedClick
        /// open explicitly; the other actions call the services without opening a transaction here.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<AfterLaminationController> _logger;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IPassingStationService _passingStationService;
        /// <summary>
        /// Supplies the qc_visit lookup whose uni value becomes the UniqueId of every defect row
        /// this controller builds; a null lookup result stops the defect write.
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;

        public AfterLaminationController(IUnitOfWork unitOfWork, ILogger<AfterLaminationController> logger, IAfterLaminationService afterLaminationService,
            IPassingStationService passingStationService, IBarCodeService barCodeService, IQcVisitRepository qcVisitRepository)
        {
            this._unitOfWork = unitOfWork;
            this._logger = logger;
            this._afterLaminationService = afterLaminationService;
            this._passingStationService = passingStationService;
            this._qcVisitRepository = qcVisitRepository;
        }


        /// <summary>
        /// 修改颜色
        /// </summary>
        [HttpPost]
        [Route("api/afterLamination/changeColor")]
        public IActionResult ChangeColor(string color, string serialNer)
        {
            // Checks run in a fixed order, so a request missing both values reports the missing
            // color first. A false from the service and any thrown exception both end in the same
            // failure text; the exception is logged first.
            try
            {
                if (string.IsNullOrEmpty(color))
                {
                    return Failure(Lang.KH2(130621, "请选择颜色！！"), null);
                }
                if (string.IsNullOrEmpty(serialNer))
                {
                    return Failure(Lang.KH2(130620, "请选择条码！！"), null);
                }
                if (!_afterLaminationService.ChangeColor(serialNer, color))
                {
                    return Failure(Lang.KH2(130615, "颜色修改失败"), null);
                }
                return Success(Lang.KH2(130614, "颜色修改成功"));
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex.ToString());
                return Failure(Lang.KH2(130615, "颜色修改失败"), null);
            }
        }


        /// <summary>
        /// 加载组件不良
        /// </summary>
        [HttpPost]
        [Route("api/afterLamination/badItemLoading")]
        public IActionResult LoadBadItem(string groupName)
        {
            try
            {
                // The posted groupName is overwritten here, so every call loads the same fixed
                // group whatever the caller sends.
                groupName = "外观不良";
                List<object> list = _afterLaminationService.LoadBadItemShow(groupName);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex.ToString());
                return Failure("加载不良项失败");
            }
        }


        /// <summary>
        /// 组件输入验证
        /// </summary>
        /// <param name="request">序列号、颜色等</param>
        [HttpPost]
        [Route("api/afterLamination/serialNbrEnter")]
        public IActionResult SerialNbrEnter([FromBody] SerialNbrEnterRequest request)
        {
            // Validation runs before anything else and only Errors[0] is returned, so a request
            // with several problems reports them one at a time.
            SerialNbrEnterRequestValidator validator = new SerialNbrEnterRequestValidator();
            ValidationResult results = validator.Validate(request);
            if (!results.IsValid)//判断是否验证成功
            {
                return Failure(results.Errors[0].ErrorMessage, null);//返回第一个错误信息
            }
            var serialNer = request.serialNber.Trim() ?? "";
            if (serialNer.IsEmpty())
            {
                return Failure(Lang.KH2(130017, "未输入组件序列号"), null);
            }
            // Existence is checked before packing status, and a serial that is already packed is
            // refused before its color or visit records are touched.
            if (!_afterLaminationService.SerialExists(serialNer))
            {
                return Failure("组件序列号（" + serialNer + "）不存在。", null);
            }
            if (_afterLaminationService.SerialIsPAllet(serialNer))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", serialNer), null);
            }



            string empName = UserName;
            DataResponse response = new DataResponse();
            // The color change runs only when a color is supplied, and it runs before the pass, so
            // a failed change returns without any visit being written.
            if (!string.IsNullOrEmpty(request.color) && !_afterLaminationService.ChangeColor(request.serialNber, request.color))
            {
                return Failure(Lang.KH2(21059, "{0}修改组件颜色{1}失败！！", request.serialNber, request.color), null);
            }

            // With isPass false the action only reads: no visit is written and the response below
            // is built from the current records.
            if (request.isPass == true)
            {
                //检验过站
                string vals = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId, "P", request.shiftType,
                    empName, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType, request.ClassTypeName);
                // Any non-empty text from the visit call is the error shown to the operator, and
                // the information reads below are skipped.
                if (!string.IsNullOrEmpty(vals))
                {
                    return Failure(vals, null);
                }
            }
            // The response is filled from five service reads that run only after the pass call has
            // returned. LaminationPosition is stored on the object that GetWorkInfo returned.
            response.upperLeftinfo = _afterLaminationService.GetWorkInfo(request.serialNber);
            response.upperLeftinfo.LaminationPosition = _afterLaminationService.GetLaminationPosition(request.serialNber);
            response.listEntWksVisit = _afterLaminationService.PassStationInfo(request.serialNber);
            response.listEntDefects = _afterLaminationService.DefectsInfo(request.serialNber);
            response.listEntQCVisit = _afterLaminationService.QCVisitInfo(request.serialNber);
            // The pass count is keyed by station, shift and class time. For example, shiftType "2"
            // becomes byte 2 through Convert.ToByte, and ClassTime goes through
            // Convert.ToDateTime. This action has no try/catch, so a conversion error leaves it as
            // an exception rather than a Failure.
            response.passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
            return Success(response);
        }

        /// <summary>
        /// 组件重检验证
        /// </summary>
        /// <param name="request">序列号、颜色等</param>
        [HttpPost]
        [Route("api/afterLamination/serialNbrR")]
        public IActionResult SerialNbrR([FromBody] SerialNbrEnterRequest request)
        {
            // Re-inspection reuses the scan-in validator but skips the existence and packing
            // checks. It calls SpInspectionReVisit with visit type "R", whose argument order
            // differs from SpInspectionVisit: ClassTime comes last and there is no SpecialType.
            SerialNbrEnterRequestValidator validator = new SerialNbrEnterRequestValidator();
            ValidationResult results = validator.Validate(request);
            if (!results.IsValid)//判断是否验证成功
            {
                return Failure(results.Errors[0].ErrorMessage, null);//返回第一个错误信息
            }
            try
            {
                //检验过站
                string empName = UserName;
                string vals = _afterLaminationService.SpInspectionReVisit(request.serialNber, request.wksId, "R", request.shiftType, empName, request.wksType,
                    request.exteriorGrade, request.ClassTypeName, request.ClassTime);
                if (!string.IsNullOrEmpty(vals))
                {
                    return Failure(vals, null);
                }
                // Success carries an empty string, so the client gets no pass count back from a
                // re-inspection.
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex.ToString());
                return Failure(Lang.KH2(40038, "过站失败"), null);//过站失败
            }
        }

        /// <summary>
        /// 完工过站
        /// </summary>
        /// <param name="request">序列号、颜色等</param>
        [HttpPost]
        [Route("api/afterLamination/serialNbrOK")]
        public IActionResult SerialNbrOK([FromBody] SerialNbrEnterRequest request)
        {
            // Performs the same pass as SerialNbrEnter with isPass set, but without the existence,
            // packing or color steps, and answers with only the pass count.
            SerialNbrEnterRequestValidator validator = new SerialNbrEnterRequestValidator();
            ValidationResult results = validator.Validate(request);
            if (!results.IsValid)//判断是否验证成功
            {
                return Failure(results.Errors[0].ErrorMessage, null);//返回第一个错误信息
            }
            try
            {
                //检验过站
                string empName = UserName;
                string vals = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId, "P", request.shiftType,
                    empName, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType, request.ClassTypeName);
                if (!string.IsNullOrEmpty(vals))
                {
                    return Failure(vals, null);
                }
                // Unlike the other counts, this one uses the start of the current day instead of
                // request.ClassTime. A call at 14:35 formats to that day's date with 00:00:00,
                // which converts back to midnight.
                int number = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00")));
                return Success(number);
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex.ToString());
                return Failure(Lang.KH2(40038, "过站失败"), null);//过站失败
            }
        }

        /// <summary>
        /// 组件录入不良
        /// </summary>
        [HttpPost]
        [Route("api/afterLamination/defectsIn")]
        public IActionResult BadDefectsInsert([FromBody] List<BadDefectsMode> req)
        {
            // The transaction starts before the loop so all posted defects are written together.
            // Every exit from the loop calls RollBackTran first, and CommitTran runs only after
            // the last item.
            _unitOfWork.BeginTran();
            try
            {
                // An empty list skips the loop, commits and still returns true.
                foreach (var item in req)
                {
                    BadDefectsModeValidator validator = new BadDefectsModeValidator();
                    // Each item is validated inside the loop, so an invalid item that follows
                    // valid ones also rolls back the rows already passed to ClickDefect.
                    ValidationResult results = validator.Validate(item);
                    if (!results.IsValid)//判断是否验证成功
                    {
                        _unitOfWork.RollBackTran();
                        return Failure(results.Errors[0].ErrorMessage, null);//返回第一个错误信息
                    }
                    string empName = UserName;
                    // GetUni returns a dynamic object whose uni member becomes UniqueId. A serial
                    // with no qc_visit record aborts the whole batch.
                    dynamic uni = _qcVisitRepository.GetUni(item.serialNber);
                    if (uni == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Failure("【序列号（" + item.serialNber + "）】在 qc_visit中没有扣留记录", null);//返回第一个错误信息
                    }

                    #region 插defects表数据
                    // defect_cell_qty counts the comma-separated entries in defectPosition:
                    // "A1,A2,B3" gives 3, "A1,A2," also gives 3 because Split keeps the empty
                    // piece, and null or empty gives 0. Process code N40 and its description are
                    // fixed for this station.
                    defects dt = new defects
                    {
                        serial_nbr = item.serialNber,
                        wks_id = item.wksId,
                        create_date = DateTime.Now,
                        defect_type_id = global::System.Convert.ToInt32(item.defectTypeId),
                        remark = item.remark,
                        defect_position = item.defectPosition,
                        according_std = "",
                        Operator = empName,
                        process_code = "N40",
                        process_code_desc = "层压后检验",
                        defect_cell_qty = string.IsNullOrEmpty(item.defectPosition) ? 0 : item.defectPosition.Split(",").Length,
                        UniqueId = uni.uni,
                        Mark = "层压后检验不良录入:AfterLamination 235"
                    };
                    _afterLaminationService.ClickDefect(dt);
                    #endregion
                }
                // Commit is reached only after every item was inserted, so a true response means
                // the whole list went through.
                _unitOfWork.CommitTran();
                return Success(true);
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks, this one does not log the exception; it returns
                // its raw Message to the client after the rollback.
                _unitOfWork.RollBackTran();
                return Failure(ex.Message);
            }
        }



        /// <summary>
        /// 扣留
        /// </summary>
        /// <param name="request">序列号、颜色等</param>
        [HttpPost]
        [Route("api/afterLamination/serialNbrNG")]
        public IActionResult SerialNbrNG([FromBody] SerialNbrEnterRequest request)
        {
            // The hold takes its visit type from request.visitType instead of a fixed code, so the
            // client decides which kind of visit is written.
            SerialNbrEnterRequestValidator validator = new SerialNbrEnterRequestValidator();
            ValidationResult results = validator.Validate(request);
            if (!results.IsValid)//判断是否验证成功
            {
                return Failure(results.Errors[0].ErrorMessage, null);//返回第一个错误信息
            }
            try
            {
                //检验过站
                string empName = UserName;
                string vals = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId, request.visitType, request.shiftType,
                    empName, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType, request.ClassTypeName);
                if (!string.IsNullOrEmpty(vals))
                {
                    return Failure(vals, null);
                }

                // A release follows only when an exterior grade is given and SpecialType is not
                // "SpecialStatus". For example, grade "A" with an empty SpecialType goes on to
                // ReleaseSer, while the same grade with "SpecialStatus" skips it. No transaction
                // spans the two service calls in this action.
                if (!string.IsNullOrEmpty(request.exteriorGrade) && request.SpecialType != "SpecialStatus")
                {
                    string resVal = _afterLaminationService.ReleaseSer(request.serialNber, request.wksId, request.exteriorGrade, empName, request.wksType);
                    // A release error is returned even though the visit call above already
                    // succeeded.
                    if (!string.IsNullOrEmpty(resVal))
                    {
                        return Failure(resVal, null);
                    }
                }

                //获取过站数
                int number = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                return Success(number);
            }
            catch (Exception ex)
            {
                // Logged under its own prefix, separate from the other inspection actions.
                _logger.LogError("扣留:" + ex.ToString());
                return Failure(Lang.KH2(40038, "过站失败"), null);//过站失败
            }
        }

        /// <summary>
        /// 放行功能处理
        /// </summary>
        /// <param name="request">序列号、等级等</param>
        [HttpPost]
        [Route("api/afterLamination/serialNbrRelease")]
        public IActionResult SerialNbrRelease([FromBody] ReleaseRequest request)
        {
            // Validation happens before BeginTran, so an invalid request never opens a
            // transaction.
            ReleaseRequestValidator validator = new ReleaseRequestValidator();
            ValidationResult results = validator.Validate(request);
            if (!results.IsValid)//判断是否验证成功
            {
                return Failure(results.Errors[0].ErrorMessage, null);//返回第一个错误信息
            }
            _unitOfWork.BeginTran();
            try
            {
                string empName = UserName;

                //放行操作 包含过站操作
                string resVal = _afterLaminationService.ReleaseSer(request.serialNber, request.wksId, request.exGrade, empName, request.wksType);
                // A message from ReleaseSer rolls the transaction back and becomes the failure
                // text.
                if (!string.IsNullOrEmpty(resVal))
                {
                    _unitOfWork.RollBackTran();
                    return Failure(resVal, null);
                }

                //获取过站数
                int number = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                // Commit is reached only after both the release and the pass count read succeeded
                // inside the transaction.
                _unitOfWork.CommitTran();
                return Success(number);
            }
            catch (Exception ex)
            {
                // Any exception, including a failed shift or date conversion, rolls back and is
                // logged before the generic failure is returned.
                _unitOfWork.RollBackTran();
                _logger.LogError("层压后检验:" + ex.ToString());
                return Failure(Lang.KH2(40038, "过站失败"), null);//过站失败
            }
        }

        /// <summary>
        /// 组件区点击不良项
        /// </summary>
        [HttpPost]
        [Route("api/afterLamination/defectClick")]
        public IActionResult DefectSelectedClick([FromBody] DefectClickMode req)
        {
            // Records one clicked defect and then holds the serial, all inside one transaction,
            // and answers with the station's pass count.
            DefectClickModeValidator validator = new DefectClickModeValidator();
            ValidationResult results = validator.Validate(req);
            if (!results.IsValid)
            {
                return Failure(results.Errors[0].ErrorMessage, null);//返回第一个错误信息
            }

            _unitOfWork.BeginTran();
            try
            {
                string empName = UserName;
                // Without a qc_visit record no UniqueId can be set, so the transaction is rolled
                // back before any write.
                dynamic uni = _qcVisitRepository.GetUni(req.serialNber);
                if (uni == null)
                {
                    _unitOfWork.RollBackTran();
                    return Failure("【序列号（" + req.serialNber + "）】没有在 qc_visit中没有扣留记录", null);//返回第一个错误信息
                }

                #region 组件引用过站和小不良
                defects defects = new defects();
                _qcVisitRepository.GetUni(req.serialNber);
                if (uni == null)
                {
                    _unitOfWork.RollBackTran();
                    return Failure("【序列号（" + req.serialNber + "）】没有在 qc_visit中没有扣留记录", null);//返回第一个错误信息
                }
                defects.serial_nbr = req.serialNber;
                defects.wks_id = req.wksId;
                defects.create_date = DateTime.Now;
                defects.defect_type_id = global::System.Convert.ToInt32(req.defectTypeId);   //组件不良号
                defects.remark = "";   //备注
                defects.defect_position = "";   //不良位置
                defects.according_std = "";   //依据标准
                defects.Operator = empName;   //操作工
                defects.process_code = "N40";   //工序号
                defects.process_code_desc = "层压后检验"; //工序名称
                // A click carries no position or remark, so those fields are empty and the cell
                // count is left null instead of computed.
                defects.defect_cell_qty = null;
                defects.UniqueId = uni.uni;
                defects.Mark = "层压后检验，不良项点击：AfterLamination 376";
                // Here the bool from ClickDefect is checked, and false rolls the transaction back
                // before the hold is attempted.
                if (_afterLaminationService.ClickDefect(defects) == false)
                {
                    _unitOfWork.RollBackTran();
                    return Failure("小不良表插入失败!!", null);
                }

                // The hold is placed only after the defect row was accepted, and a hold error
                // rolls back the defect as well.
                string resVal = _afterLaminationService.SerialHold(req.serialNber, empName, req.workorder, req.wksId);
                if (!string.IsNullOrEmpty(resVal))
                {
                    _unitOfWork.RollBackTran();
                    return Failure(resVal, null);
                }
                //获取过站数
                int number = _passingStationService.GetPassWorkstationVisit(req.wksId, Convert.ToByte(req.shiftType), Convert.ToDateTime(req.ClassTime));
                // Commit is reached only when the defect insert, the hold and the count read have
                // all succeeded.
                _unitOfWork.CommitTran();
                return Success(number);
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception rolls back, is logged and is reported with the generic pass
                // failure text.
                _unitOfWork.RollBackTran();
                _logger.LogError("层压后检验:" + ex.ToString());
                return Failure(Lang.KH2(40038, "过站失败"), null);//过站失败
            }
        }


        /// <summary>
        /// 调用ai检验数据录入接口进行数据录入
        /// </summary>
        [HttpPost]
        [Route("api/afterLamination/lotDefects")]
        public IActionResult lotafterLaminationDefect([FromBody] SerialNbrRequestModel request)
        {
            // Every call is logged on arrival with its serialized body and status "0"; the only
            // entry on this route with status "1" is written on success.
            ApiLog.Received("api/afterLamination/lotDefects", "获取到参数" + Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", "");
            SerialNbrRequestValidator validator = new SerialNbrRequestValidator();
            ValidationResult results = validator.Validate(request);
            if (!results.IsValid)
            {
                return Failure(results.Errors[0].ErrorMessage, null);
            }
            // The posting account is looked up by request.userName, and its shift_code, not a
            // value from the request, becomes the shift for the visit.
            var Emp = _afterLaminationService.getuserdata(request.userName);
            if (Emp == null)
            {
                return Failure("账号不存在", null);
            }
            // Both an empty string and a null shift code are refused.
            if (Emp.shift_code == "" || Emp.shift_code.IsNull())
            {
                return Failure("请配置该账号班次", null);
            }
            // These serial checks match SerialNbrEnter's, and their failures return without an
            // ApiLog entry.
            var serialNer = request.serialNber.Trim() ?? "";
            if (serialNer.IsEmpty()) { return Failure(Lang.KH2(130017, "未输入组件序列号"), null); }
            if (!_afterLaminationService.SerialExists(serialNer)) { return Failure("组件序列号（" + serialNer + "）不存在。", null); }
            if (_afterLaminationService.SerialIsPAllet(serialNer)) { return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", serialNer), null); }
            //进行不合格数据录入
            if (Config.CyhjHold == false)
            {
                // Config.CyhjHold picks the visit type: false posts "P" and true posts "H". Both
                // branches pass process code N40 together with the defects and result from the
                // request.
                string vals = _afterLaminationService.AiSpInspectionVisit(request.serialNber, request.wksId, "P", Emp.shift_code,
                    request.userName, "N40", request.deFects,request.result);
                if (!string.IsNullOrEmpty(vals))
                {
                    // A service failure is logged with status "0" and its message before it is
                    // returned.
                    ApiLog.Received("api/afterLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", vals);
                    return Failure(vals, null);
                }
            }
            else
            {
                string vals = _afterLaminationService.AiSpInspectionVisit(request.serialNber, request.wksId, "H", Emp.shift_code,
                    request.userName, "N40", request.deFects, request.result);
                if (!string.IsNullOrEmpty(vals))
                {
                    ApiLog.Received("api/afterLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", vals);
                    return Failure(vals, null);
                }
            }
            // Success is logged with status "1" before the fixed success text is returned.
            ApiLog.Received("api/afterLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "1", "层压后检验信息录入成功");
            return Success("层压后检验信息录入成功");
        }

        /// <summary>
        /// 调用ai检验数据录入接口进行数据录入
        /// </summary>
        [HttpPost]
        [Route("api/fullLamination/lotDefects")]
        public IActionResult lotfullLaminationDefect([FromBody] SerialNbrRequestModel request)
        {
            // Follows the same flow as lotafterLaminationDefect but for the full inspection. Every
            // failure before the serial checks is written to ApiLog, and the visit goes through
            // AifullSpInspectionVisit.
            ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", "开始进行全检AI接口对接");
            SerialNbrRequestValidator validator = new SerialNbrRequestValidator();
            ValidationResult results = validator.Validate(request);
            if (!results.IsValid)
            {
                ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", results.Errors[0].ErrorMessage);
                return Failure(results.Errors[0].ErrorMessage, null);
            }
            var Emp = _afterLaminationService.getuserdata(request.userName);
            if (Emp == null)
            {
                ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", "账号不存在");
                return Failure("账号不存在", null);
            }
            if (Emp.shift_code == "" || Emp.shift_code.IsNull())
            {
                ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", "请配置该账号班次");
                return Failure("请配置该账号班次", null);
            }
            var serialNer = request.serialNber.Trim() ?? "";
            if (serialNer.IsEmpty()) { return Failure(Lang.KH2(130017, "未输入组件序列号"), null); }
            if (!_afterLaminationService.SerialExists(serialNer)) { return Failure("组件序列号（" + serialNer + "）不存在。", null); }
            if (_afterLaminationService.SerialIsPAllet(serialNer)) { return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", serialNer), null); }
            //进行不合格数据录入
            if (Config.QjHold == false)
            {
                // Config.QjHold selects "P" or "H" here, and the process code is N60 instead of
                // N40.
                string vals = _afterLaminationService.AifullSpInspectionVisit(request.serialNber, request.wksId, "P", Emp.shift_code,
                    request.userName, "N60", request.deFects, request.result);
                if (!string.IsNullOrEmpty(vals))
                {
                    ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", vals);
                    return Failure(vals, null);
                }
            }
            else
            {
                string vals = _afterLaminationService.AifullSpInspectionVisit(request.serialNber, request.wksId, "H", Emp.shift_code,
                    request.userName, "N60", request.deFects, request.result);
                if (!string.IsNullOrEmpty(vals))
                {
                    ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", vals);
                    return Failure(vals, null);
                }
            }
            // Success is logged with status "1" and the full-inspection success text.
            ApiLog.Received("api/aifullLamination/lotDefects", Newtonsoft.Json.JsonConvert.SerializeObject(request), "1", "全检信息录入成功");
            return Success("全检信息录入成功");
        }

        /// <summary>
        /// 调用检验数据录入接口进行数据录入-获取常见不良
        /// </summary>
        [HttpPost]
        [Route("api/afterLamination/getRecentlyDefects")]
        public IActionResult getRecentlyDefects()
        {
            // Any exception is logged and replaced by a generic failure message.
            try
            {
                List<RecentlyDefectsResponse> List = _afterLaminationService.getRecentlyDefects();
                return Success(List);
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验不良获取:" + ex.ToString());
                return Failure(Lang.KH2(130666, "执行异常"), null);
            }
        }
    }
}
