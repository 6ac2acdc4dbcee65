/*
 * Handles framing-station requests over HTTP. A serial-number scan is validated, checked against
 * the workstation and passed through the station. The result is a LotInfoResponse enriched with
 * the lot list, pass count, product info and history. The scan runs inside StringLocker.InLock
 * with a key built from the workstation id. The BOM and lot-entry endpoints validate their models
 * with FluentValidation validators and report only the first error. Lot entry also queues a
 * material-bind log when the configured profile contains a specific name.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using WebMes_L8.Application.ProcessManage;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.unitOfWork;
using FluentValidation;
using WebMes_L8.Domain.Validator;
using Newtonsoft.Json;
using Apewer;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class FramingController : BaseController
    {
        private readonly ILogger<FramingController> _logger;

        private IFramingService _framingService;
        private IPassingStationService _passingStationService;
        private IUnitOfWork _unitOfWork;
        private IMaterialBindLogService _materialBindLogService;

        public FramingController(ILogger<FramingController> logger,
            IFramingService framingService,
            IPassingStationService passingStationService,
            IUnitOfWork unitOfWork,
            IMaterialBindLogService materialBindLogService)
        {
            _logger = logger;
            _framingService = framingService;
            _unitOfWork = unitOfWork;
            _passingStationService = passingStationService;
            _materialBindLogService= materialBindLogService;
        }

        [HttpPost]
        [Route("api/framing/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            // An empty workstation id is rejected before the lock is taken, so the lock key always
            // contains a non-empty id.
            if (model.WksId.IsEmpty())
            {
                return Failure("未获取到机台信息");
            }

            // 加锁
            return StringLocker.InLock($"FramingController.SerialNOEnter : {model.WksId}", () =>
            {
                // 去掉扫描枪可能引入的前后空白字符
                model.SerialNo = model.SerialNo?.Trim();
                // The model is logged after trimming, so the logged serial matches the one that is
                // validated and checked.
                _logger.LogInformation(DateTime.Now.ToString() + ",装框过站记录数据:" + JsonConvert.SerializeObject(model));
                PassingStationValidator framVali = new PassingStationValidator();
                var validateRes = framVali.Validate(model);
                if (!validateRes.IsValid)
                {
                    // Only the first validation error is reported, even when several rules fail.
                    return Failure(validateRes.Errors[0].ErrorMessage);
                }
                String userName = UserName;
                var checkResp = _framingService.WksVisitCheck(model.SerialNo, model.WksId);
                LotInfoResponse response = new LotInfoResponse();
                // A null check result, an error message or a missing work order each stop the
                // scan; when the check result is null, the failure carries a null message.
                if (checkResp == null || checkResp.VErrorMsg != null || checkResp.VWo == null)
                {
                    return Failure(checkResp?.VErrorMsg);
                }
                response = _framingService.PasssStationLot(checkResp.VWo, model.ProcessCode, model.WksId, model.SerialNo, model.ShiftType, model.OperationInfo, model.ClassTime, userName, checkResp.nextProcess, model.ClassTypeName);
                response.WorkOrder = checkResp.VWo;
                // The lot list is reloaded only when the client sends no previous work order, when
                // the work order differs from the previous one, or when the pass returned an error
                // containing 材料不足. For example, a PreviousNo equal to the current order with no
                // error skips the query.
                if (model.PreviousNo == null || model.PreviousNo != checkResp.VWo || (response.ErrMsg != null && response.ErrMsg.Contains("材料不足")))
                {
                    var lotList = _framingService.GetLotList(model.WksId, checkResp.VWo);
                    response.LotList = lotList;
                }
                // ShiftType and ClassTime go through Convert.ToByte and Convert.ToDateTime; a
                // value they cannot convert throws inside the locked block.
                response.PassNum = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), Convert.ToDateTime(model.ClassTime));
                // FirstOrDefault leaves ProductInfo null when the serial has no product record.
                response.ProductInfo = _passingStationService.GetInfoBySerial(model.SerialNo).FirstOrDefault();
                response.RecordList = _passingStationService.GetRecordBySerial(model.SerialNo);
                response.passTime = System.DateTime.Now.Lucid(true, true, true, true);
                return Success(response);
            });
        }

        /// <summary>
        /// 产品BOM
        /// /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/framing/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            PassingStationValidator sputtering = new PassingStationValidator();
            var validateRes = sputtering.Validate(model);
            if (!validateRes.IsValid)
            {
                return Failure(validateRes.Errors[0].ErrorMessage);
            }
            var response = _framingService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(response);
        }

        /// <summary>
        /// 子批次过站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/framing/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            GetLotInfoByLotNbrValidator lot = new GetLotInfoByLotNbrValidator();
            var validateRes = lot.Validate(model);
            if (!validateRes.IsValid)
            {
                return Failure(validateRes.Errors[0].ErrorMessage);
            }
            var response = _framingService.GetLotInfo(model);
            if (response.ErrMsg != null)
            {
                return Failure(response.ErrMsg);
            }

            // The bind log is queued only after the lot lookup has succeeded and only when
            // Config.Profile contains the given name; its fields are copied from the request
            // model, not from the response.
            if (Config.Profile.Contains("dormedex"))
            {
                _materialBindLogService.HandleMaterialBindLogTask(new MaterialBindLogModel()
                {
                    WorkOrder = model.v_wo,
                    LotNbr = model.v_lot_nbr,
                    ProcessCode = model.process_code,
                    ShiftType = model.shift_type,
                    WksId = model.v_wks
                });
            }
            return Success(response);
        }
    }
}
