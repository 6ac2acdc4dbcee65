/*
 * Handles the cleaning station's HTTP endpoints. A serial-number scan is trimmed and validated,
 * rejected if already packed, and checked against the workstation to get its work order. It is
 * then passed through the station, and the response is built from that lot result plus the lot
 * list, print text, QC data, past records, shift pass count and product info, each taken from a
 * separate service call. Other endpoints read a work-order BOM, check a lot number and record
 * defects, and each defect is linked to the serial's qc_visit record. Errors go back through
 * Failure with a message, and results go back through Success.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using FluentValidation;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class CleaningController : BaseController
    {
        #region 构造函数注入

        /// <summary>
        /// 构造函数注入
        /// </summary>
        private readonly ILogger<CleaningController> _logger;
        private readonly ICleaningService _cleaningService;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IPassingStationService _passingStationService;
        private readonly IPressureService _pressureService;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IQcVisitRepository _qcVisitRepository;
        public CleaningController(ILogger<CleaningController> logger,IAfterLaminationService afterLaminationService, ICleaningService cleaningService, IUnitOfWork unitOfWork, IPassingStationService passingStationService, IQcVisitRepository qcVisitRepository, IPressureService pressureService)
        {
            _logger = logger;
            _cleaningService = cleaningService;
            _unitOfWork = unitOfWork;
            _passingStationService = passingStationService;
            _pressureService = pressureService;
            _afterLaminationService =  afterLaminationService;
            _qcVisitRepository = qcVisitRepository;
        }
        #endregion

        /// <summary>
        /// 序列号回车
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/cleaning/serialEnter")]
        public IActionResult SerialNOEnter(PassingStationModel model)
        {
            // The value is trimmed before validation, so the validator and every later lookup use
            // the trimmed serial.
            model.SerialNo = model.SerialNo.Trim();
            var validator = new PassingStationValidator();
            var results = validator.Validate(model);
            if (!results.IsValid) return Failure(results.Errors[0].ErrorMessage);
            // A serial that SerialIsPAllet reports as packed is refused before any station check
            // or pass-through happens.
            if (_cleaningService.SerialIsPAllet(model.SerialNo))
            {
                return Failure(Lang.KH2(130245L, "该序列号【{0}】已包装", model.SerialNo));
            }
            string userName = UserName;
            var check = _cleaningService.WksVisitCheck(model.SerialNo, model.WksId);
            // WksVisitCheck must yield a work order and no error text. When check itself is null,
            // or only VWo is missing, the failure carries a null message.
            if (check == null || check.VErrorMsg != null || check.VWo == null)
            {
                return Failure(check?.VErrorMsg);
            }
            var lotInfo = _cleaningService.PasssStationLot(check.VWo, model.ProcessCode, model.WksId, model.SerialNo, model.ShiftType, model.OperationInfo, model.ClassTime, userName, model.ClassTypeName);
            // The lot list is reloaded when the client sends no PreviousNo, when PreviousNo
            // differs from the current work order (for example "WO1" against "WO2"), or when the
            // pass-through error text contains 材料不足. Otherwise LotList keeps whatever
            // PasssStationLot set.
            if (model.PreviousNo == null || model.PreviousNo != check.VWo || (lotInfo.ErrMsg != null && lotInfo.ErrMsg.Contains("材料不足")))
            {
                var lotList = _cleaningService.GetLotList(model.WksId, check.VWo);
                lotInfo.LotList = lotList;
            }
            // With isPrint set, PrintText becomes "serial,power_grade,current_grade". For example,
            // serial S1 with grades A and B gives "S1,A,B", printed with the SERIALNUMBER
            // template.
            if (model.isPrint)
            {
                var pri = _cleaningService.PrintBar(model.SerialNo);
                lotInfo.PrintText = model.SerialNo + "," + pri.power_grade + "," + pri.current_grade;
                lotInfo.TemplateCode = "SERIALNUMBER";
            }
            //添加QC数据
            lotInfo.EqpList = new System.Collections.Generic.List<object>();
            lotInfo.EqpList = _passingStationService.GetClearQc(model.SerialNo);

            var RecordList = _cleaningService.GetRecordBySerial(model.SerialNo);
            lotInfo.RecordList = RecordList;
            lotInfo.WorkOrder = check.VWo;
            // Convert.ToByte throws OverflowException when ShiftType is above 255, and
            // Convert.ToDateTime throws when ClassTime cannot be parsed. This action has no catch,
            // so either call ends the request with an exception.
            lotInfo.PassNum = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), Convert.ToDateTime(model.ClassTime));
            // The service result is cast to List<object>; any other runtime type throws
            // InvalidCastException. An empty list gives a null ProductInfo.
            object info = ((System.Collections.Generic.List<object>)_passingStationService.GetInfoBySerial(model.SerialNo)).FirstOrDefault<object>();
            lotInfo.ProductInfo = info;
            return Success(lotInfo);
        }

        /// <summary>
        /// 读取工单BOM
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost, Route("api/cleaning/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            var validator = new PassingStationValidator();
            var results = validator.Validate(model);
            if (!results.IsValid) return Failure(results.Errors[0].ErrorMessage);
            // This uses the same validator as the serial scan, so the SerialNo and ProcessCode
            // fields must pass the same checks.
            var lotInfo = _cleaningService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(lotInfo);
        }

        /// <summary>
        /// 检查LOT号
        /// </summary>
        /// <param name="model">lot号等参数</param>
        /// <returns></returns> 
        [HttpPost, Route("api/cleaning/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            var validator = new GetLotInfoByLotNbrValidator();
            var validatorResult = validator.Validate(model);
            if (!validatorResult.IsValid) return Failure(validatorResult.Errors[0].ErrorMessage);
            var result = _cleaningService.GetLotInfo(model);
            // GetLotInfo reports problems through ErrMsg rather than by throwing, and any non-null
            // ErrMsg turns into a failure.
            if (result.ErrMsg != null) return Failure(result.ErrMsg);
            return Success(result);
        }

        /// <summary>
        /// 不良录入
        /// </summary>
        [HttpPost, Route("api/cleaning/defectsIn")]
        public IActionResult BadDefectsInsert([FromBody]List<BadDefectsMode> req)
        {
            // Any exception raised in the loop, including a null request list, comes back as
            // Failure with the exception message.
            try
            {
                foreach (BadDefectsMode item in req)
                {
                    var validator = new BadDefectsModeValidator();
                    var validatorResult = validator.Validate(item);
                    // An invalid item returns at once and skips the remaining items. Items before
                    // it have already been passed to ClickDefect.
                    if (!validatorResult.IsValid) return Failure(validatorResult.Errors[0].ErrorMessage);
                    string userName = UserName;

                    // Each serial must already have a qc_visit record, because its uni value
                    // becomes the defect's UniqueId.
                    var qcVisit = _qcVisitRepository.GetUni(item.serialNber);
                    if(qcVisit == null)
                    {
                        _unitOfWork.RollBackTran();
                        return Failure("【序列号（"+item.serialNber+"）】没有在 qc_visit中没有扣留记录");
                    }
                    //插入新记录  
                    defects item1 = new defects();
                    item1.serial_nbr = item.serialNber;
                    item1.wks_id = item.wksId;
                    item1.create_date = DateTime.Now;
                    // A non-numeric defectTypeId makes Convert.ToInt32 throw FormatException,
                    // which the catch below turns into a failure.
                    item1.defect_type_id = Convert.ToInt32(item.defectTypeId);
                    item1.remark = item.remark;
                    item1.defect_position = item.defectPosition;
                    item1.according_std = "";
                    item1.Operator = userName;
                    // The process code and description are fixed to the cleaning process, N50,
                    // whatever the posted workstation is.
                    item1.process_code = "N50";
                    item1.process_code_desc = "清洗";
                    // The cell count is the number of comma-separated positions: "A1,A2,B3" gives
                    // 3, and "A1," gives 2. A null or empty position gives 0.
                    item1.defect_cell_qty = string.IsNullOrEmpty(item.defectPosition) ? 0 : item.defectPosition.Split(',').Length;

                    item1.UniqueId = qcVisit.uni;
                    item1.Mark = "清洗不良录入:Cleaning 240";
                    _afterLaminationService.ClickDefect(item1);
                }
                // An empty list reaches this point without writing anything and still returns
                // true.
                return Success(true);

            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }

    }
}
