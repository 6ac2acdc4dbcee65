/*
 * Handles check-in scans at pressure-test stations. It follows the passing-station flow but uses
 * IPressureService: WksVisitCheck also takes the shift and the user and reports an isTest flag
 * through an out parameter, and the pass call receives that flag, the next process and the class
 * type name. On success the controller adds the work order, the station's current count from
 * IPassingStationService, the equipment configuration and the first product record for the serial.
 * The BOM and lot endpoints mirror the passing-station ones but call the pressure service, and a
 * further endpoint returns the equipment configuration for a workstation.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.unitOfWork;
using Newtonsoft.Json;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class PressureController : BaseController
    {
        private readonly ILogger<PressureController> _logger;
        private readonly IPressureService  _pressureService;
        private readonly IPassingStationService _passingStationService;
        private readonly IUnitOfWork _unitOfWork;

        public PressureController(ILogger<PressureController> logger, IPressureService pressureService,IPassingStationService passingStationService, IUnitOfWork unitOfWork)
        {
            _logger = logger;
            _pressureService = pressureService;
            _passingStationService = passingStationService;
            _unitOfWork = unitOfWork;
        }


        //序列号回车
        [HttpPost, Route("api/pressure/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            // The serial is trimmed before validation, as in the passing-station scan; a null
            // SerialNo throws here.
            model.SerialNo = model.SerialNo.Trim();
            var validator = new PassingStationValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }
            var userName = UserName;
            // isTest is set by the check and passed unchanged to PasssStationLot below.
            var response = _pressureService.WksVisitCheck(model.SerialNo, model.WksId, model.ShiftType,userName,out bool isTest);
           
            if (response == null)
            {
                return Failure();
            }

            if (response.VErrorMsg != null)
            {
                return Failure(response.VErrorMsg);
            }

            if (response.VWo != null)
            {
                // nextProcess and isTest from the visit check are forwarded so the pass step
                // receives what the check determined.
                var lotInfo =
                    _pressureService.PasssStationLot(response.VWo, model.ProcessCode, model.WksId, model.SerialNo,
                        model.ShiftType, model.OperationInfo, model.ClassTime, userName, response.nextProcess,isTest,model.ClassTypeName);
                // The work order, the count (with ShiftType converted to a byte and ClassTime to a
                // DateTime, either of which can throw) and the equipment configuration are added
                // before returning.
                lotInfo.WorkOrder = response.VWo;
                //读取当前数量
                lotInfo.PassNum = _passingStationService.GetPassWorkstationVisit( model.WksId, Convert.ToByte(model.ShiftType),Convert.ToDateTime(model.ClassTime));
                // 托盘机配置
                lotInfo.EqpList = _pressureService.GetEqpConfig(model.WksId);
                // FirstOrDefault leaves ProductInfo null when GetInfoBySerial returns no rows for
                // the serial.
                lotInfo.ProductInfo = _passingStationService.GetInfoBySerial(model.SerialNo).FirstOrDefault();
                
                return Success(lotInfo);
            }

            // This is reached when the check returned neither an error nor a work order.
            return Failure();
        }

        //获取BOM列表
        [HttpPost, Route("api/pressure/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            var validator = new PassingStationValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }

            // This is validated with PassingStationValidator, but the BOM comes from the pressure
            // service rather than the passing-station one.
            var entity = _pressureService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(entity);
        }

        //批号回车
        [HttpPost, Route("api/pressure/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            var validator = new GetLotInfoByLotNbrValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                return Failure(result.Errors[0].ErrorMessage);
            }

            // A non-null ErrMsg means failure, as in the passing-station lot endpoint.
            var response= _pressureService.GetLotInfo(model);
            if (response.ErrMsg != null)
            {
                return Failure(response.ErrMsg);
            }
            return Success(response);
        }
        
        /// <summary>
        /// v_wks is a simple parameter on an ApiController, so it binds from the query string; it
        /// is passed to GetEqpConfig without validation.
        /// </summary>
        [HttpPost, Route("api/pressure/eqpConfig")]
        public IActionResult GetEqpConfig(string v_wks)
        {
            var entity=_pressureService.GetEqpConfig(v_wks);
            return Success(entity);
        }
    }
}
