/*
 * Exposes POST endpoints for final inspection of serial numbers: defect lookup, holding a serial,
 * confirming it as passed, showing its data, changing its exterior grade, and batch hold and
 * release. Most actions first run a FluentValidation validator on the request and return only the
 * first error message. Work is then handed to the injected services, which report problems as a
 * returned string: empty or null means success, and any other text is passed back to the client
 * through Failure. The user name recorded with each change comes from the base controller's
 * UserName.
 */
using System;
using Apewer;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.unitOfWork;
using CoreService = WebMes_L8.Application.Services.IService.IInspection;


namespace WebMes_L8.Controllers.Inspection
{
    [ApiController]
    public class FQCController : BaseController
    {
        /// <summary>
        /// In this class the unit of work is used only by GetSerialData, to run its checks inside
        /// InTran.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<FQCController> _logger;
        private readonly IFullInspectionService _fullInspectionService;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IPassingStationService _passingStationService;
        private readonly CoreService.IFQCService _fQCService;


        public FQCController(IUnitOfWork unitOfWork, ILogger<FQCController> logger
            , IFullInspectionService fullInspectionService, IAfterLaminationService afterLaminationService
            , IPassingStationService passingStationService
            , CoreService.IFQCService fQCService)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _fullInspectionService = fullInspectionService;
            _afterLaminationService = afterLaminationService;
            _passingStationService = passingStationService;
            _fQCService = fQCService;
        }

        /// <summary>
        /// 提供所有不良类型
        /// </summary>
        [HttpPost]
        [Route("api/fQC/defectTypesGet")]
        public IActionResult DefectTypesGet() {
            var res = _fQCService.QueryDefectTypes();
            return Success(res);
        }

        /// <summary>
        /// 返回指定条码的特殊处理动作
        /// </summary>
        [HttpPost]
        [Route("api/fQC/actionCode")]
        public IActionResult CodeAction(FQCbadListMode mode) {
            // Only the first validation error reaches the client, and the rest are dropped.
            var valid = new FQCbadListModeValidator().Validate(mode);
            if (!valid.IsValid) {
                return Failure(valid.Errors[0].ErrorMessage);
            }
            string user = UserName;
            // The scanned code is tried as an action code first. When nothing matches, it is tried
            // as a defect code, and that defect record is returned so the client can treat the
            // scan as a defect selection.
            var list = _fQCService.GetActionByCode(mode.code);
            if (list == null) {
                var dft = _fQCService.GetDefectByCode(mode.code);
                if (dft == null) {
                    return Failure("无效的输入");
                }
                else return Success(dft);
            }

            // Only the SAVE action leads on to the hold save below; any other recognised action
            // code is rejected with a message that names the code.
            if (list.action_desc != "SAVE")
            {
                return Failure("指令代码："+ mode.code + "无效！请重新扫描指令");
            }

            // A hold saved through an action code carries no defect description and no final
            // grade, and uses defect type 0. Convert.ToByte throws for a shift value that does not
            // fit in a byte.
            string str = _fQCService.SaveFQCHold(mode.serialNo, mode.wksId, user, mode.workorder, Convert.ToByte(mode.shiftType), null, null, 0);
            // An empty result means the hold was saved, so the empty string itself is the success
            // payload.
            if (string.IsNullOrEmpty(str)) {
                return Success(str);
            }
            else return Failure(str);
        }

        /// <summary>
        /// 保存器件到FQC Hold状态
        /// </summary>
        [HttpPost]
        [Route("api/fQC/serFQCHold")]
        public IActionResult FQCHold([FromBody] FQCbadListMode mode) {
            var valid = new FQCbadListModeValidator().Validate(mode);
            if (!valid.IsValid) {
                return Failure(valid.Errors[0].ErrorMessage);
            } 
            string user = UserName;
            int defectTypeid = 0;
            // If BadDes matches no defect code, the defect type id stays 0 and the hold is still
            // saved.
            var res = _fQCService.GetDefectByCode(mode.BadDes);
            if (!res.IsNull()) {
                defectTypeid = res.defect_type_id;
            }
            string str = _fQCService.SaveFQCHold(mode.serialNo, mode.wksId, user, mode.workorder, Convert.ToByte(mode.shiftType), mode.BadDes, mode.final_grade,defectTypeid);
            if (string.IsNullOrEmpty(str)) {
                return Success(str);
            }
            else return Failure(str);
        }

        /// <summary>
        /// fqc确认
        /// </summary>
        [HttpPost]
        [Route("api/fQC/serialNbrOK")]
        public IActionResult SerialNbrOK([FromBody] SerialNbrEnterRequest request) {
            var valid = new SerialNbrEnterRequestValidator().Validate(request);
            if (!valid.IsValid) {
                return Failure(valid.Errors[0].ErrorMessage);
            }

            // A quality-stamp request must carry a pass flag, so an empty string is refused before
            // anything is written.
            if (request.isQCmark && request.passFlag == "") {
                return Failure(Lang.KH2(130629, "质检章内容错误！！！"));
            }
            string user = UserName;
            // The inspection visit is recorded with status "P" before the stamp is touched. If the
            // visit fails, the action returns early and the pass flag is never updated.
            string str = _afterLaminationService.SpInspectionVisit(request.serialNber,request.wksId,"P",request.shiftType,user, request.wksType, request.ClassTime, request.exteriorGrade, request.SpecialType, request.ClassTypeName);
            if (!string.IsNullOrEmpty(str)) {
                return Failure(str);
            }
            if (request.isQCmark)
            { //是插入FQC质检章
                // Only a return value of 2 from UpdatePassFlag counts as a failure; every other
                // value lets the action carry on.
                if (_fullInspectionService.UpdatePassFlag(request.serialNber,request.passFlag, request.wksType) == 2)
                {
                    return Failure(Lang.KH2(130630, "质检章更新失败！！"));
                }
            }
            
            // The integer from GetPassWorkstationVisit, for this workstation, shift and class
            // time, is what the client receives. Convert.ToDateTime throws if ClassTime cannot be
            // parsed.
            int defectTypeid = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));

            return Success(defectTypeid);
        }

        /// <summary>
        /// 获取serial显示数据
        /// </summary>
        [HttpPost]
        [Route("api/fQC/getSerialData")]
        public IActionResult GetSerialData([FromBody] RequestMode req) {
            var valid = new RequestModeValidator().Validate(req);
            if (!valid.IsValid) {
                return Failure(valid.Errors[0].ErrorMessage);
            }
            // Inside the InTran delegate, errors are thrown as exceptions carrying the service's
            // message instead of being returned as Failure. The steps run in order: the serial
            // check in "Normal" mode, then the current-bin lookup, then the display data.
            return _unitOfWork.InTran(() => {
                var str = _fullInspectionService.CheckSerial(req.serialNo, "Normal");
                if (!string.IsNullOrEmpty(str)) {
                    throw new Exception(str);
                }
                var current = _fullInspectionService.CheckCurrent(req.serialNo);
                if (string.IsNullOrEmpty(current)) {
                    throw new Exception(req.serialNo + ": " + "无法找到电流档位信息");
                }
                var showData = _fullInspectionService.GetDataToShow(req.serialNo);
                // The current-bin text found above is placed into printData, so the display
                // payload also carries the value to print.
                showData.printData = current;
                return Success(showData);
            });
        }

        /// <summary>
        /// 更新serial的外观等级
        /// </summary>
        [HttpPost]
        [Route("api/fQC/setExteriorGrade")]
        public IActionResult UpdateSerialExteriorGrade([FromBody] ChangeExteriorGradeMode req) {
            string user = UserName;
            var s = _fullInspectionService.SetExteriorGrade(req.serial, req.exterior_grade, req.wks_id, user);
            // An empty result from SetExteriorGrade means the grade was stored, and the client
            // then receives true.
            if (string.IsNullOrEmpty(s)) {
                return Success(true);
            } else {
                return Failure(s);
            }

        }

        /// <summary>
        /// 按工单获取serial列表
        /// </summary>
        [HttpPost]
        [Route("api/batchHold/getSerialListByBatchNo")]
        public IActionResult getSerialListByBatchNo(string BatchNo) {
            // Without FromBody, the simple BatchNo parameter is bound from the query string.
            var res = _fQCService.getSerialListByBatchNo(BatchNo);
            return Success(res);
        }

        /// <summary>
        /// 按序列号获取serial列表
        /// </summary>
        [HttpPost]
        [Route("api/batchHold/getSerialListByNbrs")]
        public IActionResult getSerialListByNbrs([FromBody] SerialsModel model) {
            // Turns one serial per line into a single string for the service: "A1\r\nB2\n" is
            // trimmed to "A1\r\nB2", loses its "\r" to give "A1\nB2", and becomes "A1','B2".
            string nbrs = model.Serials.Trim().Replace("\r", "").Replace("\n", "','");
            var res = _fQCService.getSerialListByNbrs(nbrs);
            return Success(res);
        }

        /// <summary>
        /// 批量Hold
        /// </summary>
        [HttpPost]
        [Route("api/batchHold/hold")]
        public IActionResult BatchHold(BatchHoldModel model) {
            string user = UserName;
            // As with release, an empty result counts as success and the client receives an empty
            // string.
            string str = _fQCService.BatchHold(model, user);
            if (!string.IsNullOrEmpty(str)) {
                return Failure(str);
            }
            return Success("");
        }

        /// <summary>
        /// 批量Release
        /// </summary>
        [HttpPost]
        [Route("api/batchHold/release")]
        public IActionResult BatchRelease(BatchReleaseModel model) {
            string user = UserName;
            string str = _fQCService.BatchRelease(model, user);
            if (!string.IsNullOrEmpty(str)) {
                return Failure(str);
            }
            return Success("");
        }
    }
}
