/*
 * Exposes POST endpoints that list defect types, record holds on serial numbers, pass a serial
 * through an inspection workstation, load a serial's display data, change its exterior grade, and
 * hold or release serials in batches. Most actions first run a FluentValidation validator and
 * return only the first error message. They then take the current user name from the base
 * controller and hand the work to the injected services. Service methods that return a string mean
 * success when it is null or empty and carry the failure message otherwise. Only GetSerialData
 * opens an explicit transaction on the shared unit of work.
 */
using System;
using FluentValidation;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;

namespace WebMes_L8.Controllers.Inspection
{
    [ApiController]
    public class FQCController : BaseController
    {
        /// <summary>
        /// Used only by GetSerialData, to wrap its service calls in one transaction.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<FQCController> _logger;
        private readonly IFullInspectionService _fullInspectionService;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IPassingStationService _passingStationService;
        private readonly IFQCService _fQCService;

        /// <summary>
        /// All dependencies come from dependency injection, and the controller keeps no state
        /// between requests beyond these references.
        /// </summary>
        public FQCController(IUnitOfWork unitOfWork, ILogger<FQCController> logger,
            IFullInspectionService fullInspectionService, IAfterLaminationService afterLaminationService, 
            IPassingStationService passingStationService, IFQCService fQCService)

        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _fullInspectionService = fullInspectionService;
            _afterLaminationService = afterLaminationService;
            _passingStationService = passingStationService;
            _fQCService = fQCService;
        }

        [HttpPost]
        [Route("api/fQC/defectTypesGet")]
        public IActionResult DefectTypesGet()
        {
            var badtype = _fQCService.QueryDefectTypes();
            return Success(badtype);
        }

        /// <summary>
        /// The parameter has no binding attribute, so ApiController inference binds this complex
        /// type from the request body.
        /// </summary>
        [HttpPost]
        [Route("api/fQC/actionCode")]
        public IActionResult CodeAction(FQCbadListMode mode)
        {
            var validator = new FQCbadListModeValidator();
            var validationResult = validator.Validate(mode);
            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            string curUserName = UserName;
            // The scanned code is tried first as an action code; only when no action matches is it
            // looked up as a defect code, and that defect record is returned for the client to
            // use.
            var actionCode = _fQCService.GetActionByCode(mode.code);
            if(actionCode == null)
            {
                var defect = _fQCService.GetDefectByCode(mode.code);
                if(defect == null)
                {
                    return Failure("无效的输入");
                }
                return Success(defect);
            }
            // A matched action code other than SAVE is rejected, so only SAVE leads to a hold
            // being written here.
            if(actionCode.action_desc != "SAVE")
            {
                return Failure("指令代码："+ mode.code + "无效！请重新扫描指令");
            }
            // A plain SAVE hold stores no defect description, no final grade and defect type id 0.
            // Convert.ToByte throws for a shift type outside 0 to 255 or a non-numeric one, and
            // nothing here catches it.
            string res = _fQCService.SaveFQCHold(mode.serialNo, mode.wksId, curUserName, mode.workorder, Convert.ToByte(mode.shiftType), null, null, 0);
            if (String.IsNullOrEmpty(res))
            {
                return Success(res);
            }
            else
            {
                return Failure(res);
            }
        }

        [HttpPost]
        [Route("api/fQC/serFQCHold")]
        public IActionResult FQCHold([FromBody] FQCbadListMode mode)
        {
            var validator = new FQCbadListModeValidator();
            var validationResult = validator.Validate(mode);
            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            string curUserName = UserName;
            // Stays 0 when BadDes matches no defect, so the hold is still saved, just without a
            // defect type.
            int typeId = 0;
            var type = _fQCService.GetDefectByCode(mode.BadDes);
            if (!type.IsNull())
            {
                typeId = type.defect_type_id;
            }
            string res = _fQCService.SaveFQCHold(mode.serialNo, mode.wksId, curUserName, mode.workorder, Convert.ToByte(mode.shiftType), mode.BadDes, mode.final_grade, typeId);
            if (String.IsNullOrEmpty(res))
            {
                return Success(res);
            }
            else
            {
                return Failure(res);
            }
        }

        [HttpPost]
        [Route("api/fQC/serialNbrOK")]
        public IActionResult SerialNbrOK([FromBody] SerialNbrEnterRequest request)
        {
            var validator = new SerialNbrEnterRequestValidator();
            var validationResult = validator.Validate(request);
            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }

            // Asking for a QC mark with an empty pass flag is refused before any station visit is
            // written.
            if (request.isQCmark && request.passFlag == "")
            {
                return Failure(Lang.KH2(130629, "质检章内容错误！！！"));
            }

            try
            {
                string curUserName = UserName;

                // Records the pass visit with result code "P". Any non-empty message aborts before
                // the QC mark is touched.
                string res = _afterLaminationService.SpInspectionVisit(request.serialNber, request.wksId, "P", request.shiftType, curUserName, request.wksType, request.ClassTime, request.exteriorGrade,request.SpecialType, request.ClassTypeName);
                if (!String.IsNullOrEmpty(res))
                {
                    return Failure(res);
                }
                if (request.isQCmark)
                {
                    // A return of 2 from UpdatePassFlag is treated as failure; any other value
                    // lets the request continue. The visit written above stays in place either
                    // way.
                    if (_fullInspectionService.UpdatePassFlag(request.serialNber, request.passFlag, request.wksType) == 2)
                    {
                        return Failure(Lang.KH2(130630, "质检章更新失败！！"));
                    }
                }

                // On success the client receives the pass count for this workstation, shift and
                // class time, not the serial's data. An unparsable ClassTime throws here and ends
                // in the catch below.
                int passNumber = _passingStationService.GetPassWorkstationVisit(request.wksId, Convert.ToByte(request.shiftType), Convert.ToDateTime(request.ClassTime));
                return Success(passNumber);
            }
            catch (Exception ex)
            {
                _logger.LogError("层压后检验:" + ex.ToString());
                return Failure(Lang.KH2(130631, "过站失败"));
            }
        }

        [HttpPost]
        [Route("api/fQC/getSerialData")]
        public IActionResult GetSerialData([FromBody] RequestMode req)
        {
            var validator = new RequestModeValidator();
            var validationResult = validator.Validate(req);
            if (!validationResult.IsValid)
            {
                return Failure(validationResult.Errors[0].ErrorMessage);
            }
            // Every exit path either rolls back or commits, so the transaction never stays open
            // after the action returns.
            _unitOfWork.BeginTran();
            try
            {
                // Order matters: the serial check runs first, then the current-bin lookup, and
                // only then is the display data loaded.
                string serialRecipeMsg = _fullInspectionService.CheckSerial(req.serialNo, "Normal");
                if (!String.IsNullOrEmpty(serialRecipeMsg))
                {
                    _unitOfWork.RollBackTran();
                    return Failure(serialRecipeMsg);
                }
                string printData = _fullInspectionService.CheckCurrent(req.serialNo);
                if (String.IsNullOrEmpty(printData))
                {
                    _unitOfWork.RollBackTran();
                    return Failure(req.serialNo + ": 无法找到电流档位信息");
                }
                var data = _fullInspectionService.GetDataToShow(req.serialNo);
                // The current-bin text is attached to the display data so the client gets both in
                // one response.
                data.printData = printData;
                _unitOfWork.CommitTran();
                return Success(data);
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError("FQC:" + ex.ToString());
                return Failure("FQC失败");
            }
        }

        [HttpPost]
        [Route("api/fQC/setExteriorGrade")]
        public IActionResult UpdateSerialExteriorGrade([FromBody] ChangeExteriorGradeMode req)
        {
            // No validator runs here; the request fields go to SetExteriorGrade unchanged, and an
            // empty result counts as success.
            string curUserName = UserName;
            string res = _fullInspectionService.SetExteriorGrade(req.serial, req.exterior_grade, req.wks_id, curUserName);
            if (String.IsNullOrEmpty(res))
            {
                return Success(true);
            }
            else
            {
                return Failure(res);
            }
        }

        #region 批量Hold－Release
        [HttpPost]
        [Route("api/batchHold/getSerialListByBatchNo")]
        public IActionResult getSerialListByBatchNo(string BatchNo)
        {
            try
            {
                var resData = _fQCService.getSerialListByBatchNo(BatchNo);
                return Success(resData);
            }
            catch (Exception)
            {
                return Failure("获取数据失败");
            }
        }

        [HttpPost]
        [Route("api/batchHold/getSerialListByNbrs")]
        public IActionResult getSerialListByNbrs([FromBody] SerialsModel model)
        {
            try
            {
                // Turns a newline-separated list into one quoted-list body by doubling single
                // quotes and joining lines with ','. For example, "A1\r\nB2" becomes A1','B2.
                string Serials = model.Serials.Trim().Replace("\r", "").Replace("'", "''").Replace("\n", "','");

                var resData = _fQCService.getSerialListByNbrs(Serials);
                return Success(resData);
            }
            catch (Exception)
            {
                return Failure("获取数据失败");
            }
        }


        [HttpPost]
        [Route("api/batchHold/hold")]
        public IActionResult BatchHold(BatchHoldModel model)
        {
            string curUserName = UserName;
            // The whole model goes to BatchHold, which returns a message only on failure; success
            // answers with an empty string.
            string res = _fQCService.BatchHold(model, curUserName);
            if (!String.IsNullOrEmpty(res))
            {
                return Failure(res);
            }
            return Success("");
        }

        [HttpPost]
        [Route("api/batchHold/release")]
        public IActionResult BatchRelease(BatchReleaseModel model)
        {
            string curUserName = UserName;
            // Release follows the same pattern as hold: a non-empty service message becomes a
            // failure, otherwise the client gets an empty string.
            string res = _fQCService.BatchRelease(model, curUserName);
            if (!String.IsNullOrEmpty(res))
            {
                return Failure(res);
            }
            return Success("");
        }
        #endregion
    }
}
