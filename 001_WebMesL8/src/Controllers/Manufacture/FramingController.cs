/*
 * Serves the framing station. A scanned serial is validated, checked against the workstation to
 * find its work order and next process, and passed through the station. The response is then
 * filled with the lot list, shift pass count, product details, history records and a pass time.
 * Each scan runs inside StringLocker.InLock under a key built from the workstation id. Other
 * endpoints return the work order BOM and look up a scanned material lot; for one configuration
 * profile, the lot lookup also triggers material bind logging.
 */
namespace WebMes_L8.Controllers.Manufacture
{
    using FluentValidation;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using global::System;
    using global::System.Linq;
    using WebMes_L8.Application.Services.IService;
    using WebMes_L8.Application.Services.IService.IInspection;
    using WebMes_L8.Application.Services.IService.IManufacture;
    using WebMes_L8.Domain.ViewModel;
    using WebMes_L8.Domain.Validator;
    using WebMes_L8.Infrastructure.unitOfWork;
    using WebMes_L8.Application.Services.IService.IMaterial;

    /// <summary>
    /// 装框机台
    /// </summary>
    [ApiController]
    public class FramingController : BaseController
    {
        #region Fields

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<FramingController> _logger;

        /// <summary>
        /// The framing service
        /// </summary>
        private readonly IFramingService _framingService;

        /// <summary>
        /// The passing station service
        /// </summary>
        private readonly IPassingStationService _passingStationService;

        /// <summary>
        /// The unit of work
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The material bind log service
        /// </summary>
        private readonly IMaterialBindLogService _materialBindLogService;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FramingController"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="framingService">The framing service.</param>
        /// <param name="passingStationService">The passing station service.</param>
        /// <param name="unitOfWork">The unit of work.</param>
        /// <param name="materialBindLogService">The material bind log service.</param>
        public FramingController(ILogger<FramingController> logger,
            IFramingService framingService,
            IPassingStationService passingStationService,
            IUnitOfWork unitOfWork,
            IMaterialBindLogService materialBindLogService)
        {
            _logger = logger;
            _framingService = framingService;
            _passingStationService = passingStationService;
            _unitOfWork = unitOfWork;
            _materialBindLogService = materialBindLogService;
        }

        #endregion Constructors

        /// <summary>
        /// 装框工单录入序列号
        /// </summary>
        /// <param name="model">序列号</param>
        /// <returns>工单信息</returns>
        [HttpPost]
        [Route("api/framing/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            // The workstation id is checked before the lock because it forms part of the lock key.
            if (model.WksId.IsEmpty())
            {
                return Failure("未获取到机台信息");
            }

            // The key embeds WksId, for example "FramingController.SerialNOEnter : W01", so scans
            // on one workstation share a key and different workstations use different keys; the
            // IActionResult produced inside the lambda is returned as the method's result.
            return StringLocker.InLock($"FramingController.SerialNOEnter : {model.WksId}", () =>
            {
                model.SerialNo = model.SerialNo.Trim();
                // The whole request model is logged as JSON before validation, so rejected scans
                // are recorded as well.
                _logger.LogInformation(DateTime.Now.ToString() + ",装框过站记录数据:" + JsonConvert.SerializeObject(model));
                var results = new PassingStationValidator().Validate(model);
                if (!results.IsValid)
                {
                    return Failure(results.Errors[0].ErrorMessage);
                }
                var userName = UserName;
                var checkResult = _framingService.WksVisitCheck(model.SerialNo, model.WksId);
                WebMes_L8.Domain.ViewModel.LotInfoResponse response = new LotInfoResponse();
                if (checkResult == null || checkResult.VErrorMsg != null || checkResult.VWo == null)
                {
                    return Failure(checkResult?.VErrorMsg);
                }

                // The next process returned by the workstation check is forwarded into the pass,
                // together with the scan's shift, class time and operator name.
                response = _framingService.PasssStationLot(checkResult.VWo, model.ProcessCode, model.WksId, model.SerialNo, model.ShiftType, model.OperationInfo, model.ClassTime, userName, checkResult.nextProcess, model.ClassTypeName);
                response.WorkOrder = checkResult.VWo;

                // Lots are reloaded only when there is no previous work order, when it differs
                // from the current one, or when the pass failed with an insufficient-material
                // message; a repeat scan on the same work order with no error keeps the client's
                // existing list.
                if (model.PreviousNo == null || model.PreviousNo != checkResult.VWo || (response.ErrMsg != null && response.ErrMsg.Contains("材料不足")) )
                {
                    var lotList = _framingService.GetLotList(model.WksId, checkResult.VWo);
                    response.LotList = lotList;
                }
                // ShiftType must fit in a byte and ClassTime must parse as a date, otherwise the
                // conversion throws inside the locked section.
                response.PassNum = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), Convert.ToDateTime(model.ClassTime));
                response.ProductInfo = _passingStationService.GetInfoBySerial(model.SerialNo).Cast<object>().FirstOrDefault();

                response.RecordList = _passingStationService.GetRecordBySerial(model.SerialNo);
                // The pass time is taken after all lookups, once the response is otherwise
                // complete.
                response.passTime = DateTime.Now.Lucid(true);
                return Success(response);
            });
        }

        /// <summary>
        /// 获取工单bom用料信息
        /// </summary>
        /// <param name="model">序列号、工序代码</param>
        /// <returns>bom用料信息</returns>
        [HttpPost]
        [Route("api/framing/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            var results = new PassingStationValidator().Validate(model);
            if (!results.IsValid)
            {
                return Failure(results.Errors[0].ErrorMessage);
            }

            // The serial is not trimmed on this path; the raw value is validated and used for the
            // BOM lookup.
            var response = _framingService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(response);
        }

        /// <summary>
        /// 扫描材料获取材料信息
        /// </summary>
        /// <param name="model">材料查询模型</param>
        /// <returns>材料信息</returns>
        [HttpPost]
        [Route("api/framing/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            var results = new GetLotInfoByLotNbrValidator().Validate(model);
            if (!results.IsValid)
            {
                return Failure(results.Errors[0].ErrorMessage);
            }

            // Only a null ErrMsg lets the lookup continue; any message ends the request before the
            // binding step below.
            var response = _framingService.GetLotInfo(model);
            if (response.ErrMsg != null)
            {
                return Failure(response.ErrMsg);
            }

            //独有逻辑，校验当前BOM使用的物料和默认物料绑定。
            if (Config.Profile.Contains("dormedex"))
            {
                // Runs only when the configured profile contains the given marker, and only after
                // a successful lot lookup. The bind log is built from the request's work order,
                // lot number, process code, shift and workstation. Its outcome never changes the
                // lot response.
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
