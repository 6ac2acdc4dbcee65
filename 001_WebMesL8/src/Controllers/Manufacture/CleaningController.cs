/*
 * Serves the cleaning station. A scanned serial number is trimmed and validated, then refused if
 * it is already packed onto a pallet. It is then checked against the workstation to find its work
 * order and passed through the station by the cleaning service. Before it is returned, that pass
 * response is filled in with lot lists, optional label print text, QC equipment data, history
 * records, the shift pass count and product details. Other endpoints return the work order BOM for
 * a process, look up a scanned material lot, and record a batch of defects, each linked to the
 * serial's qc_visit unique id. Errors are returned through the base controller's Failure helper.
 */
namespace WebMes_L8.Controllers.Manufacture
{
    using FluentValidation;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using WebMes_L8.Application.Services.IService;
    using WebMes_L8.Application.Services.IService.IInspection;
    using WebMes_L8.Application.Services.IService.IManufacture;
    using WebMes_L8.Domain.Validator;
    using WebMes_L8.Domain.ViewModel;
    using WebMes_L8.Infrastructure.Entity.L8;
    using WebMes_L8.Infrastructure.Interfaces.IProduce;
    using WebMes_L8.Infrastructure.unitOfWork;

    /// <summary>
    /// 清洗工序
    /// </summary>
    [ApiController]
    public class CleaningController : BaseController
    {
        #region Fields

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<CleaningController> _logger;

        /// <summary>
        /// The cleaning service
        /// </summary>
        private readonly ICleaningService _cleaningService;

        /// <summary>
        /// The unit of work
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The passing station service
        /// </summary>
        private readonly IPassingStationService _passingStationService;

        /// <summary>
        /// The pressure service
        /// </summary>
        private readonly IPressureService _pressureService;

        /// <summary>
        /// The after lamination service
        /// </summary>
        private readonly IAfterLaminationService _afterLaminationService;

        /// <summary>
        /// The qc visit repository
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CleaningController"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="afterLaminationService">The after lamination service.</param>
        /// <param name="cleaningService">The cleaning service.</param>
        /// <param name="unitOfWork">The unit of work.</param>
        /// <param name="passingStationService">The passing station service.</param>
        /// <param name="qcVisitRepository">The qc visit repository.</param>
        /// <param name="pressureService">The pressure service.</param>
        public CleaningController(ILogger<CleaningController> logger,
            IAfterLaminationService afterLaminationService,
            ICleaningService cleaningService,
            IUnitOfWork unitOfWork,
            IPassingStationService passingStationService,
            IQcVisitRepository qcVisitRepository,
            IPressureService pressureService)
        {
            _logger = logger;
            _cleaningService = cleaningService;
            _unitOfWork = unitOfWork;
            _passingStationService = passingStationService;
            _pressureService = pressureService;
            _afterLaminationService = afterLaminationService;
            _qcVisitRepository = qcVisitRepository;
        }

        #endregion Constructors

        /// <summary>
        /// 清洗工单录入序列号
        /// </summary>
        /// <param name="model">序列号</param>
        /// <returns>工单信息</returns>
        [HttpPost]
        [Route("api/cleaning/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            // Trimming comes before validation so stray whitespace from a scanner neither fails
            // the validator nor breaks later lookups; a null SerialNo throws here, before the
            // validator runs.
            model.SerialNo = model.SerialNo.Trim();
            var results = new PassingStationValidator().Validate(model);
            if (!results.IsValid)
            {
                // Only the first validation error is sent back, even when several rules fail.
                return Failure(results.Errors[0].ErrorMessage);
            }
            // A packed serial is refused before the workstation check, so no pass is recorded for
            // it.
            if (_cleaningService.SerialIsPAllet(model.SerialNo))
            {
                return Failure(Lang.KH2(130245, "该序列号【{0}】已包装", model.SerialNo));
            }
            var userName = UserName;
            var checkResult = _cleaningService.WksVisitCheck(model.SerialNo, model.WksId);
            // A null result, an error message or a missing work order each stops the scan; when
            // the result itself is null, the failure carries a null message.
            if (checkResult == null || checkResult.VErrorMsg != null || checkResult.VWo == null)
            {
                return Failure(checkResult?.VErrorMsg);
            }
            // Performs the station pass for the work order found above; the returned response
            // object is extended by the steps below rather than replaced.
            var response = _cleaningService.PasssStationLot(checkResult.VWo, model.ProcessCode, model.WksId, model.SerialNo, model.ShiftType, model.OperationInfo, model.ClassTime, userName, model.ClassTypeName);

            // The lot list is reloaded only when the client sends no previous work order, when the
            // work order changed since the last scan, or when the pass failed with an
            // insufficient-material message; for example, PreviousNo equal to VWo with no error
            // skips this query and the client keeps its current list.
            if (model.PreviousNo == null || model.PreviousNo != checkResult.VWo || (response.ErrMsg != null && response.ErrMsg.Contains("材料不足")))
            {
                var lotList = _cleaningService.GetLotList(model.WksId, checkResult.VWo);
                response.LotList = lotList;
            }

            if (model.isPrint)
            {
                //获取条码信息，用于标签打印
                var barceCode = _cleaningService.PrintBar(model.SerialNo);
                // The label text joins serial, power grade and current grade with commas; serial
                // S1 with grades G1 and C2 gives "S1,G1,C2".
                response.PrintText = model.SerialNo + "," + barceCode.power_grade + "," + barceCode.current_grade;
                response.TemplateCode = "SERIALNUMBER";
            }

            response.EqpList = new global::System.Collections.Generic.List<object>();
            response.EqpList = _passingStationService.GetClearQc(model.SerialNo);
            var recordList = _cleaningService.GetRecordBySerial(model.SerialNo);
            response.RecordList = recordList;
            response.WorkOrder = checkResult.VWo;
            // ShiftType and ClassTime are converted here, so a shift value outside the byte range
            // or an unparsable class time throws instead of returning a Failure.
            response.PassNum = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), Convert.ToDateTime(model.ClassTime));
            // Only the first product-info row is kept, or null when the serial has none.
            response.ProductInfo = _passingStationService.GetInfoBySerial(model.SerialNo).Cast<object>().FirstOrDefault();
            return Success(response);
        }

        /// <summary>
        /// 获取工单bom用料信息
        /// </summary>
        /// <param name="model">序列号、工序代码</param>
        /// <returns>bom用料信息</returns>
        [HttpPost]
        [Route("api/cleaning/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            // This endpoint reuses the pass-station validator; the BOM is then looked up by serial
            // and process code.
            var results = new PassingStationValidator().Validate(model);
            if (!results.IsValid)
            {
                return Failure(results.Errors[0].ErrorMessage);
            }

            var response = _cleaningService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(response);
        }

        /// <summary>
        /// 扫描材料获取材料信息
        /// </summary>
        /// <param name="model">材料查询模型</param>
        /// <returns>材料信息</returns>
        [HttpPost]
        [Route("api/cleaning/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            var results = new GetLotInfoByLotNbrValidator().Validate(model);
            if (!results.IsValid)
            {
                return Failure(results.Errors[0].ErrorMessage);
            }

            var response = _cleaningService.GetLotInfo(model);
            // Only a null ErrMsg counts as success, so even an empty message string is returned as
            // a failure.
            if (response.ErrMsg != null)
            {
                return Failure(response.ErrMsg);
            }

            return Success(response);
        }

        /// <summary>
        /// 批量录入不良
        /// </summary>
        /// <param name="req">BadDefectsMode列表</param>
        /// <returns>TRUE FALSE</returns>
        [HttpPost]
        [Route("api/cleaning/defectsIn")]
        public IActionResult BadDefectsInsert([FromBody] List<BadDefectsMode> req)
        {
            try
            {
                // Entries are validated and saved one at a time, so an invalid or unmatched entry
                // stops the loop after the earlier entries have already been handed to
                // ClickDefect.
                foreach (var model in req)
                {
                    var results = new BadDefectsModeValidator().Validate(model);
                    if (!results.IsValid)
                    {
                        return Failure(results.Errors[0].ErrorMessage);
                    }

                    var userName = UserName;
                    // Each defect must carry the unique id of the serial's qc_visit record; a
                    // serial without one ends the whole batch.
                    var uni = _qcVisitRepository.GetUni(model.serialNber);
                    if (uni == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Failure("【序列号（" + model.serialNber + "）】没有在 qc_visit中没有扣留记录");
                    }

                    // Cleaning defects are always stamped with process code N50 and the cleaning
                    // description. defect_type_id is converted to int, so a non-numeric type id
                    // throws and is caught below. defect_cell_qty counts the comma-separated
                    // positions: "A1,A2,B3" gives 3, and an empty or null position gives 0.
                    var defectEntity = new defects()
                    {
                        serial_nbr = model.serialNber,
                        wks_id = model.wksId,
                        create_date = DateTime.Now,
                        defect_type_id = Convert.ToInt32(model.defectTypeId),
                        remark = model.remark,
                        defect_position = model.defectPosition,
                        according_std = "",
                        Operator = userName,
                        UniqueId = uni.uni,
                        process_code = "N50", //工序代码
                        process_code_desc = "清洗", //工序描述
                        defect_cell_qty = string.IsNullOrEmpty(model.defectPosition) ? 0 : model.defectPosition.Split(",").Length,
                        Mark = "清洗不良录入:Cleaning" + $" 240",
                    };
                    _afterLaminationService.ClickDefect(defectEntity);
                }

                return Success(true);
            }
            catch (Exception e)
            {
                // Any exception, including conversion errors, is reported as a failure carrying
                // only its message.
                return Failure(e.Message);
            }
        }
    }
}
