/*
 * Handles check-in of scanned serial numbers at a workstation. The request is validated, the
 * service checks whether the serial may visit the station, and if a work order comes back,
 * PasssStationLot produces the lot information that is returned. The other endpoints support the
 * station page: the BOM list for a serial and process, lot lookup by lot number, the count for a
 * workstation, shift and class time, and user lookup by name. Requests are validated with
 * FluentValidation validators, and only the first error message is returned. Process codes N50 and
 * M45 add a color lookup, and N50 with isPrint also prints a label and returns records.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;


namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class PassingStationController : BaseController
    {
        private readonly ILogger<PassingStationController> _logger;
        private readonly IPassingStationService  _passingStationService;
        public PassingStationController(ILogger<PassingStationController> logger, IPassingStationService passingStationService)
        {
            _logger = logger;
            _passingStationService = passingStationService;
        }


        //序列号回车
        [HttpPost, Route("api/passingStation/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            // The serial is trimmed before validation so that surrounding whitespace does not
            // affect validation or lookups. A null SerialNo throws here, before the validator
            // runs.
            model.SerialNo = model.SerialNo.Trim();
            var validator = new PassingStationValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                // When several rules fail, only the first error message reaches the client.
                return Failure(result.Errors[0].ErrorMessage);
            }
            var userName = UserName;
            CheckResponse response = _passingStationService.WksVisitCheck(model.SerialNo, model.WksId);
            if (response == null)
            {
                return Failure();
            }
            // Only process codes N50 and M45 look up the serial's color; for other codes,
            // response.Color is left as WksVisitCheck set it.
            if (model.ProcessCode == "N50" || model.ProcessCode == "M45")
            {
                var color= _passingStationService.GetColor(model.SerialNo);
                response.Color = color;
            }

            // An error message from the visit check wins over any work order, so PasssStationLot
            // is not called.
            if (response.VErrorMsg != null)
            {
                return Failure(response.VErrorMsg);
            }

            if (response.VWo != null)
            {
                // When a work order is returned, PasssStationLot receives the order, process,
                // station, serial, shift, operation info, class time and current user, and its
                // result becomes the success payload.
                LotInfoResponse lotInfo =
                    _passingStationService.PasssStationLot(response.VWo, model.ProcessCode, model.WksId, model.SerialNo,
                        model.ShiftType, model.OperationInfo, model.ClassTime, userName);
                // The lot list for this station and order is attached only when the request has no
                // PreviousNo; otherwise LotList stays as PasssStationLot set it.
                if (model.PreviousNo == null)
                {
                    var lotList = _passingStationService.GetLotList(model.WksId, response.VWo);
                    lotInfo.LotList = lotList;
                } 
                
                // A label is printed only when isPrint is set and the process is N50, and the
                // serial's records are then loaded into RecordList.
                if (model.isPrint && model.ProcessCode == "N50")
                { 
                    _passingStationService.PrintBar(model.SerialNo); 
                    var recordList=_passingStationService.GetRecordBySerial(model.SerialNo);
                    lotInfo.RecordList = recordList;
                }

                return Success(lotInfo);
            }

            // This is reached when the check returned neither an error nor a work order.
            return Failure();
        }

        //获取BOM列表
        [HttpPost, Route("api/passingStation/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            // This uses the same PassingStationValidator as scanning, so the same fields must be
            // valid; the serial is not trimmed here.
            var validator = new PassingStationValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }

            var entity = _passingStationService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(entity);
        }

        //批号回车
        [HttpPost, Route("api/passingStation/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            var validator = new GetLotInfoByLotNbrValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }

            LotInfoResponse response= _passingStationService.GetLotInfo(model);
            // A non-null ErrMsg on the lot response means failure, and its text is returned as the
            // error.
            if (response.ErrMsg != null)
            {
                return Failure(response.ErrMsg);
            }
            return Success(response);
        }
        
        //读取当前数量
        [HttpPost, Route("api/passingStation/getPassNum")]
        public IActionResult GetNum(PassNumMode model)
        {
            var validator = new GetPassNumModeValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }
            // ShiftType must convert to a byte (0 to 255) and ClassTime to a DateTime. A value
            // that cannot be converted throws out of the action, because there is no try/catch.
            var entity= _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType),Convert.ToDateTime(model.ClassTime));
            return Success(entity);
        }
        
        //查询用户
        [HttpGet, Route("api/passingStation/getUser")]
        public IActionResult GetUserInfo(string userName)
        {
            // Blank or whitespace-only names are rejected before the service is queried.
            if (userName.ToTrim().IsEmpty())
            {
                return Failure(Lang.KH2(130669, "未指定要搜索的名称"));
            }

            var entity = _passingStationService.GetUserInfo(userName);
            // A null result from GetUserInfo means no user was found.
            if (entity == null)
            {
                return Failure(Lang.KH2(130670, "未查到用户"));
            }
            return Success(entity);
        }
    }
}
