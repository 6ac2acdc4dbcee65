/*
 * Handles the pressure station's version of serial entry, BOM lookup and lot entry through
 * IPressureService. It also borrows IPassingStationService for pass counts and product info.
 * Serial entry validates the trimmed serial, then calls WksVisitCheck with the shift and user. The
 * out flag isMatchBom and res.nextProcess from that call go straight into PasssStationLot. The
 * response is then filled with the work order, the pass count, the workstation's equipment config
 * and the first product record for the serial.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.Base;
using WebMes_L8.Infrastructure.Entity.L5;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using System.Linq;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class PressureController : BaseController
    {
        private readonly ILogger _logger;
        private readonly IPressureService _pressureService;
        private readonly IPassingStationService _passingStationService;
        private readonly IUnitOfWork _unitOfWork;

        public PressureController(ILogger<PressureController> logger, IPressureService pressureService, IPassingStationService passingStationService, IUnitOfWork unitOfWork)
        {
            _logger = logger;
            _pressureService = pressureService;
            _passingStationService = passingStationService;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// 工作站返回输入信息
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/pressure/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            // A null SerialNo throws here, before the validator runs.
            model.SerialNo = model.SerialNo.Trim();
            var validator = new PassingStationValidator();
            var validResult = validator.Validate(model);
            if (!validResult.IsValid)
                return Failure(validResult.Errors[0].ErrorMessage);
            string userName = UserName;
            //工作台进站返回信息
            var res = _pressureService.WksVisitCheck(model.SerialNo, model.WksId, model.ShiftType, userName, out bool isMatchBom);
            // A null result gives a failure with no message.
            if (res == null)
                return Failure();
            if (res.VErrorMsg != null)
            {
                return Failure(res.VErrorMsg);
            }
            else
            {
                if (res.VWo != null)
                {
                    // Unlike the passing-station version, this call also takes the next process,
                    // the BOM-match flag and the class type name.
                    var resp = _pressureService.PasssStationLot(res.VWo, model.ProcessCode, model.WksId, model.SerialNo, model.ShiftType, model.OperationInfo, model.ClassTime, userName, res.nextProcess, isMatchBom, model.ClassTypeName);
                    resp.WorkOrder = res.VWo;
                    // Counts passes for the same workstation, shift and class time. ShiftType must
                    // convert to a byte and ClassTime to a date, or an uncaught exception is
                    // thrown.
                    resp.PassNum = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), Convert.ToDateTime(model.ClassTime));
                    resp.EqpList = _pressureService.GetEqpConfig(model.WksId);
                    // The explicit cast requires GetInfoBySerial to return a List<object>; an
                    // empty list leaves ProductInfo null through FirstOrDefault.
                    resp.ProductInfo = ((List<object>)_passingStationService.GetInfoBySerial(model.SerialNo)).FirstOrDefault();
                    return Success(resp);
                }
                // No error text and no work order: a failure with no message.
                return Failure();
            }
        }

        /// <summary>
        /// 查询工单Bom
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/pressure/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            var validator = new PassingStationValidator();
            var validResult = validator.Validate(model);
            if (!validResult.IsValid)
                return Failure(validResult.Errors[0].ErrorMessage);
            var result = _pressureService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(result);
        }



        /// <summary>
        /// 过站栏位进站完成返回
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("api/pressure/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            var validator = new GetLotInfoByLotNbrValidator();
            var validResult = validator.Validate(model);
            if (!validResult.IsValid)
                return Failure(validResult.Errors[0].ErrorMessage);
            var result = _pressureService.GetLotInfo(model);
            // The service reports problems through ErrMsg, so a non-null value turns into the
            // failure reply.
            if (result.ErrMsg!=null)
            {
                return Failure(result.ErrMsg);
            }
            return Success(result);
        }


        /// <summary>
        /// 设备信息
        /// </summary>
        /// <param name="v_wks">工作站ID</param>
        /// <returns></returns>
        [HttpPost, Route("api/pressure/eqpConfig")]
        public IActionResult GetEqpConfig(string v_wks)
        {
            // Under [ApiController] rules, the plain string v_wks binds from the query string or
            // route, not the body, even though this is a POST.
            var result = _pressureService.GetEqpConfig(v_wks);
            return Success(result);
        }

    }
}
