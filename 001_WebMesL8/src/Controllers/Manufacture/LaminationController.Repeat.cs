/*
 * Handles lamination-station scans, lot entry and workstation-attribute endpoints, handing data
 * work to ILaminationService and IPassingStationService. A serial scan follows a check, pass and
 * enrich sequence. Every scan takes the same lock key, whatever the workstation. Under a specific
 * configured profile, the scan may rewrite the output quantity for special work orders and queues
 * a material-bind log. The lot endpoints differ in which service call they make and whether they
 * queue that log. Some actions catch exceptions and return the message as Failure; the rest let
 * exceptions propagate.
 */
using Apewer;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.ProcessManage;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Dal.L8;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class LaminationController : BaseController
    {
        private readonly ILogger<LaminationController> _logger;

        private ILaminationService _laminationService;
        private IPassingStationService _passingStationService;
        private IUnitOfWork _unitOfWork;
        private IMaterialBindLogService _materialBindLogService;

        public LaminationController(ILogger<LaminationController> logger,
            ILaminationService laminationService,
            IPassingStationService passingStationService,
            IUnitOfWork unitOfWork,
            IMaterialBindLogService materialBindLogService)
        {
            _logger = logger;
            _laminationService = laminationService;
            _unitOfWork = unitOfWork;
            _passingStationService = passingStationService;
            _materialBindLogService=materialBindLogService;
        }

        [HttpPost]
        [Route("api/lamination/serialEnter")]
        public IActionResult SerialEnterM15(PassingStationModel model)
        {
            // The empty check runs outside the lock, so rejected requests never wait on it.
            if (model.WksId.IsEmpty())
            {
                return Failure("未获取到机台号");
            }

            // The key is a constant, so all lamination serial scans share one lock across every
            // workstation instead of one lock per workstation.
            return StringLocker.InLock("VisitM15", () =>
            {

                PassingStationValidator m15 = new PassingStationValidator();
                var validateRes = m15.Validate(model);
                if (!validateRes.IsValid)
                {
                    return Failure(validateRes.Errors[0].ErrorMessage);
                }
                String userName = UserName;
                // The check is given the process code as well as the serial and workstation.
                var checkResp = _laminationService.WksVisitCheck(model.SerialNo, model.WksId, model.ProcessCode);
                LotInfoResponse response = new LotInfoResponse();
                if (checkResp == null || checkResp.VErrorMsg != null || checkResp.VWo == null)
                {
                    return Failure(checkResp?.VErrorMsg);
                }
                response = _laminationService.PasssStationLot(checkResp.VWo, model.ProcessCode, model.WksId, model.SerialNo, model.ShiftType, model.OperationInfo, model.ClassTime, userName, checkResp.nextProcess, model.ClassTypeName);
                // Under the matching profile, the work order is loaded so that special orders can
                // get a recomputed output quantity.
                if (Config.Profile.Contains("dormedex"))
                {
                    var thiswork =_laminationService.GetOrderById(checkResp.VWo);
                    // Only an order whose order_type equals 特殊工单 and whose response carries Data
                    // is adjusted; Data must then be a LaminationVisitInfoModel, or the cast
                    // throws.
                    if ( thiswork != null && thiswork.order_type == "特殊工单" &&  response.Data!=null)
                    {
                        var laminationVisit = (LaminationVisitInfoModel)response.Data;
                        // The quantity counts the current visit: for visit_count 2, outful_qty
                        // becomes (2 + 1) * 120 = 360.
                        laminationVisit.outful_qty = (laminationVisit.visit_count+1) * 120;
                        response.Data = laminationVisit;

                    }
                    // Under this profile the bind log is queued whether or not the pass call
                    // returned an ErrMsg, and it takes LotNbr from the response rather than from
                    // the request.
                    _materialBindLogService.HandleMaterialBindLogTask(new MaterialBindLogModel()
                    {
                        WorkOrder = checkResp.VWo,
                        LotNbr = response.LotNbr,
                        ProcessCode = model.ProcessCode,
                        ShiftType = model.ShiftType,
                        WksId = model.WksId
                    });
                }
                response.WorkOrder = checkResp.VWo;
                // The lot list is queried only when there is no previous work order, when the
                // order changed, or when the error text contains 材料不足.
                if (model.PreviousNo == null || model.PreviousNo != checkResp.VWo || (response.ErrMsg != null && response.ErrMsg.Contains("材料不足")))
                {
                    var lotList = _laminationService.GetLotList(model.WksId, checkResp.VWo);
                    response.LotList = lotList;
                }
                // The shift and class time are converted here, and a value that cannot be
                // converted throws inside the locked block.
                response.PassNum = _passingStationService.GetPassWorkstationVisit(model.WksId, Convert.ToByte(model.ShiftType), Convert.ToDateTime(model.ClassTime));
                // ProductInfo stays null when the serial has no product record.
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
        [Route("api/lamination/GetBom")]
        public IActionResult GetBomByCode(PassingStationModel model)
        {
            PassingStationValidator lamination = new PassingStationValidator();
            var validateRes = lamination.Validate(model);
            if (!validateRes.IsValid)
            {
                return Failure(validateRes.Errors[0].ErrorMessage);
            }
            var response = _laminationService.GetWoBom(model.SerialNo, model.ProcessCode);
            return Success(response);
        }

        /// <summary>
        /// 子批次过站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/lotEnter")]
        public IActionResult GetLotInfoByLotNbr(LotInfoMode model)
        {
            GetLotInfoByLotNbrValidator lot = new GetLotInfoByLotNbrValidator();
            var validateRes = lot.Validate(model);
            if (!validateRes.IsValid)
            {
                return Failure(validateRes.Errors[0].ErrorMessage);
            }
            var response = _laminationService.GetLotInfo(model);
            if (response.ErrMsg != null)
            {
                return Failure(response.ErrMsg);
            }
            // Here the bind log is queued only after GetLotInfo has succeeded, with all values
            // taken from the request.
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

        [HttpPost]
        [Route("api/lamination/lotEnterOK")]
        public IActionResult GetLotInfoByLotNbrOK(LotInfoMode model)
        {
            GetLotInfoByLotNbrValidator lot = new GetLotInfoByLotNbrValidator();
            var validateRes = lot.Validate(model);
            if (!validateRes.IsValid)
            {
                return Failure(validateRes.Errors[0].ErrorMessage);
            }
            // This variant calls GetLotDataByLot instead of GetLotInfo and never queues a bind
            // log.
            var response = _laminationService.GetLotDataByLot(model);
            if (response.ErrMsg != null)
            {
                return Failure(response.ErrMsg);
            }
            return Success(response);
        }

        /// <summary>
        /// 子批次过站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/lotEnterauto")]
        public IActionResult GetLotInfoByLotNbrAuto(LotInfoMode model)
        {
            GetLotInfoByLotNbrValidator lot = new GetLotInfoByLotNbrValidator();
            var validateRes = lot.Validate(model);
            if (!validateRes.IsValid)
            {
                return Failure(validateRes.Errors[0].ErrorMessage);
            }
            // This uses the same service call and checks as lotEnter, but no material-bind log is
            // queued under any profile.
            var response = _laminationService.GetLotInfo(model);
            if (response.ErrMsg != null)
            {
                return Failure(response.ErrMsg);
            }
            return Success(response);
        }

        /// <summary>
        /// 变更子批之后的子批次数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/lotChange")]
        public IActionResult GetLotInfoAfterChnage(LotInfoMode model)
        {
            GetLotInfoByLotNbrValidator lot = new GetLotInfoByLotNbrValidator();
            var validateRes = lot.Validate(model);
            if (!validateRes.IsValid)
            {
                return Failure(validateRes.Errors[0].ErrorMessage);
            }
            // No ErrMsg check is made here; whatever the service returns is wrapped in Success.
            var response = _laminationService.getLotInfoAfterDelete(model.v_wks, model.v_wo, model.v_lot_nbr);
            return Success(response);
        }

        /// <summary>
        /// 工位检视工位属性
        /// </summary>
        /// <param name="WksId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/getwksattr")]
        public IActionResult ContainersRule(string WksId,string AttrName)
        {
            // Both parameters are simple types, so under ApiController they bind from the query
            // string rather than the body, and the lookup result is returned without a null check.
            var response = _laminationService.GetWksAttr(WksId, AttrName) ;
            return Success(response);
        }

        /// <summary>
        /// 设置工位属性
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/setwksattr")]
        public IActionResult ContainersRule(List<config_workstation_attribute> list)
        {
            try
            {
                // Attributes are written one at a time. If one throws, those before it have
                // already gone to SetWksAttr, the loop stops, and the exception message is
                // returned as Failure.
                foreach (var item in list)
                {
                    _laminationService.SetWksAttr(item);
                }
                return Success(true);
            }
            catch (Exception ex)
            {
                return Failure(ex.Message);
            }
        }


        /// <summary>
        /// 叠瓦工位过站
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/wksvisit")]
        public IActionResult LaminationVisit(string Sn, string WksId)
        {
            try
            {
                var EntryWorkStationMsg = "";
                // A false return means the visit was refused, and the out message becomes the
                // Failure text; a thrown exception is written to Logger under the LaminationVisit
                // tag.
                if (!_laminationService.LaminationVisit(Sn, WksId, out EntryWorkStationMsg))
                {
                    return Failure(EntryWorkStationMsg);
                }
                // On success the response carries null data.
                return Success(null);
            }
            catch (Exception ex)
            {
                Logger.Write("LaminationVisit", ex.Message);
                return Failure(ex.Message);
            }
        }

        /// <summary>
        /// 叠瓦工位查询日志
        /// </summary>
        /// <param name="requet"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/wksvisitlog")]
        public IActionResult LaminationVisitLog(visitlogRequet requet)
        {
            try
            {
                // Logs are filtered by the area, line and workstation from the request body;
                // errors are written under the same LaminationVisit tag as the visit endpoint.
                var result = _laminationService.GetLoggerInfo(requet.area_code,requet.line_id,requet.wks_id);
                return Success(result);
            }
            catch (Exception ex) {
                Logger.Write("LaminationVisit", ex.Message);
                return Failure(ex.Message);
            }
        }


        /// <summary>
        /// 叠瓦工位
        /// </summary>
        /// <param name="requet"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/lamination/GetLotData")]
        public IActionResult changeLot(visitlogRequet requet)
        {
            var ss = _laminationService.GetWoBomNew(requet.lotNo);
            // An empty BOM list stops here, which also ensures ss.FirstOrDefault() is non-null in
            // the lines below.
            if (ss.Count == 0)
            {
                return Failure( WebMes_L8.Language.Lang.KH2(130665, "未获取到子批次工单BOM信息"));
            }
            // The lot list is fetched for the work order of the first BOM row, and b is the first
            // lot's wks_id, or null when that list is empty.
            List<LotListModel> a = _laminationService.GetLotList(ss.FirstOrDefault().workorder);
            String b = a.FirstOrDefault()?.wks_id;
            var d= ss.FirstOrDefault()?.workorder;
            // The anonymous object serializes with the property names ss, a, b and d.
            return Success(new { ss, a, b, d });
        }

    }
}
