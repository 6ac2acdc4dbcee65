/*
 * Serves the repair station's HTTP endpoints. It looks up a module by barcode, or a batch by lot
 * number, and gathers static data, pass history, defects, BOM and cell stations into one
 * DataInfoDetails reply. It also checks whether a replacement lot fits a requested quantity, and
 * records a repair as a single qc_visit row passed to the repair service, either with a lot swap
 * or with defects only. The controller holds no mutable state; every action works through the
 * injected services, and every failure reply carries a message string from a service or from
 * Lang.KH2.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers.Production
{
    [ApiController]
    public class RepairController : BaseController
    {
        private readonly ILogger<RepairController> _logger;
        private readonly IRepairService _repairService;
        private readonly IAfterLaminationService _afterLaminationService;
        private readonly IPassingStationService _passingStationService;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IELTestDataService _ielTestDataService;
        private readonly IComponentProductionReportService _componentProductionReportService;
        /// <summary>
        /// All dependencies arrive through constructor injection and are kept read-only for the
        /// controller's lifetime.
        /// </summary>
        public RepairController(ILogger<RepairController> logger,
                                IRepairService repairService,
                                IAfterLaminationService afterLaminationService,
                                IPassingStationService passingStationService,
                                IUnitOfWork unitOfWork, IELTestDataService eLTestDataService, IComponentProductionReportService componentProductionReportService)
        {
            _logger = logger;
            _repairService = repairService;
            _afterLaminationService = afterLaminationService;
            _passingStationService = passingStationService;
            _unitOfWork = unitOfWork;
            _ielTestDataService = eLTestDataService;
            _componentProductionReportService = componentProductionReportService;
        }
        /// <summary>
        /// 获取不良类型组
        /// </summary>
        /// <param name="desc"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/repair/getDefectGroup")]
        public IActionResult GetDefectGroupList(String desc)
        {
            // The description filter is passed through unchanged, and the service result is
            // wrapped in the base controller's Success response.
            var res = _repairService.GetDefectGroupList(desc);
            return Success(res);
        }
        /// <summary>
        /// 获取不良类型
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/repair/getDefectType")]
        public IActionResult GetDefectTypeList(string groupId)
        {
            var res = _repairService.GetDefectTypeList(groupId);
            return Success(res);
        }
        /// <summary>
        /// 录入组件条码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/repair/serialLotEnter")]
        public IActionResult SerialLotEnter([FromBody] SerialLotEnterRequest request)
        {
            // IsLot chooses the branch: false treats Barcode as a module serial, true treats it as
            // a lot number.
            var barcode = request.Barcode;
            var isLot = request.IsLot;
            //录入组件条码
            if (!isLot)
            {
                var responseInfo = new DataInfoDetails();
                responseInfo.DetailsInfo = _afterLaminationService.GetstaticInfo(barcode);
                // A null static record means the barcode is unknown, so the action stops before
                // running any of the heavier queries below.
                if (responseInfo.DetailsInfo == null)
                {
                    return Failure(Lang.KH2(130740, "【{0}】: 未找到此组件信息！", barcode));
                }

                #region 查询当前站点 大于返修站点的所有站点  小于返修站点
                List<dynamic> passInfo = _repairService.GetPassInfo(barcode);
                if (passInfo.Count > 0)
                {
                    // Only visit_type "P" rows are kept as the pass list shown to the client.
                    responseInfo.PassInfoList = passInfo.FindAll(s => s.visit_type == "P");//小于返修站点的信息

                    // The row with the highest aiid is taken as the latest visit. For example,
                    // rows with aiid 10, 25 and 17 yield the row with 25.
                    responseInfo.BadWorkstation = passInfo.OrderByDescending(s => s.aiid).FirstOrDefault(); //查询最大aiid，得到当前组件所在站点
                    // The first row with process_code "M10" supplies the repair station id. When
                    // no such row exists, the station, date and aiid fields keep the values
                    // GetstaticInfo returned.
                    var frequency = passInfo.Find(s => s.process_code == "M10");
                    if (frequency != null)
                    {
                        //wks_id 返修站点ID  当前站点ID
                        responseInfo.DetailsInfo.hjwksid = frequency.wks_id;
                        responseInfo.DetailsInfo.wks_id = responseInfo.BadWorkstation.wks_id;
                        DateTime visitDate = responseInfo.BadWorkstation.wks_visit_date;
                        responseInfo.DetailsInfo.wks_visit_date = visitDate.Lucid(true, true, true);
                        long aiid = responseInfo.BadWorkstation.aiid;
                        // DetailsInfo.aiid holds text, so the numeric id is converted before it is
                        // stored.
                        responseInfo.DetailsInfo.aiid = aiid.ToString();
                    }
                }
                #endregion

                responseInfo.ComponentLot = _repairService.GetComponentLot(barcode);
                responseInfo.QCvisit = _repairService.GetQCvisit(barcode);
                // The profile setting picks a site-specific defect query; both queries fill the
                // same BEDefects list.
                if (Config.Profile == "蠡县英利")
                {
                    responseInfo.BEDefects = _repairService.GetBEDefectsLX(barcode);
                }
                else
                {
                    responseInfo.BEDefects = _repairService.GetBEDefects(barcode);
                }

                // A null result is treated as a failed lookup, which is different from an empty
                // list handled below.
                if (responseInfo.BEDefects == null)
                {
                    return Failure(Lang.KH2(130738, "未获取到串叠不良"));
                }
                // Rows are converted to RepairNumBerMode, and only MENDING rows with a non-null
                // defect_cell_qty are kept and summed. For example, quantities 2, null and 3 give
                // RepairNum 5.
                var sumNumber = new BaseService<RepairNumBerMode>().ConvertDynamicToDto(responseInfo.BEDefects).FindAll(s => s.process_code == "MENDING" && s.defect_cell_qty != null).Sum(s => (int)s.defect_cell_qty);
                responseInfo.RepairNum = sumNumber;
                // An empty defect list means there is nothing to replace, so the reply is a
                // failure even though the earlier lookups succeeded.
                if (responseInfo.BEDefects.Count == 0)
                {
                    return Failure(Lang.KH2(130736, "无不良，无需换片！"));
                }

                // BOM and cell-station data are fetched only after defects are confirmed.
                responseInfo.GetBomList = _repairService.GetBomList(barcode);
                responseInfo.stationData = _repairService.GetCellStation(barcode);
                return Success(responseInfo);
            }
            else
            {
                var responseInfo = new DataInfoDetails();
                // The typed lot is first resolved to a record, and its Orig_Batch_Nbr, not the raw
                // input, drives the detail query.
                LotNbrModel lotNbr = _repairService.GetLotNbr(barcode);
                //这段是校验该批次号存不存在
                if (lotNbr == null || string.IsNullOrEmpty(lotNbr.Orig_Batch_Nbr))
                {
                    return Failure(Lang.KH2(130739, "输入的批号不存在！"));
                }
                responseInfo.BEDefectsLotList = _repairService.GetLotInfo(lotNbr.Orig_Batch_Nbr);
                return Success(responseInfo);
            }
        }

        /// <summary>
        /// 获取组件码详细信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/repair/getserialLotEnter")]
        public IActionResult GetSerialLotEnter([FromBody] SerialLotEnterRequest request)
        {
            var barcode = request.Barcode;
            var isLot = request.IsLot;
            // This action does the same barcode-or-lot lookup as SerialLotEnter, but the barcode
            // branch returns only the static record, without pass history or defects.
            var responseInfo = new DataInfoDetails();
            //录入组件条码
            if (!isLot)
            {
                responseInfo.DetailsInfo = _afterLaminationService.GetstaticInfo(barcode);
                if (responseInfo.DetailsInfo == null)
                {
                    return Failure(Lang.KH2(130740, "【{0}】: 未找到此组件信息！", barcode));
                }
                return Success(responseInfo);
            }
            else
            {
                LotNbrModel lotNbr = _repairService.GetLotNbr(barcode);
                //这段是校验该批次号存不存在
                if (lotNbr == null || string.IsNullOrEmpty(lotNbr.Orig_Batch_Nbr))
                {
                    return Failure(Lang.KH2(130739, "输入的批号不存在！"));
                }
                responseInfo.BEDefectsLotList = _repairService.GetLotInfo(lotNbr.Orig_Batch_Nbr);
                return Success(responseInfo);
            }
        }
        /// <summary>
        /// 检验批号是否可替换
        /// </summary>
        /// <param name="LotNbr"></param>
        /// <param name="Number"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/repair/lotEnter")]
        //搜索批次号
        public IActionResult LotNbrEnter(string LotNbr, int Number)
        {
            try
            {
                // The service returns an error message when the lot cannot be used for the
                // requested quantity, and an empty or null string when it can. No serial is passed
                // here, unlike the repair path.
                string str = _repairService.GetLotInfo(LotNbr, Number, null);
                if (!string.IsNullOrEmpty(str))
                {
                    return Failure(str);
                }
                return Success("该批次符合条件可以替换！");
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace and turned into a generic failure
                // instead of propagating.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure();
            }
        }
        /// <summary>
        /// 换片功能
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/repair/repairEnter")]
        public IActionResult RepairedEnter(RepairMode request)
        {
            ////组件码扣留信息  如果不扣留信息，提交不进去，无信息，返修后需要信息回补回去。
            List<dynamic> defectsUniqInfo = _repairService.getMendingDefectsUniq(request.SerialNbr);
            // At least one mending defect row is needed, because the first row's UniqueId is
            // copied onto the new visit record below.
            if (defectsUniqInfo == null || defectsUniqInfo.Count == 0)
            {
                return Failure(Lang.KH2(130737, "未找到不良表扣留信息"));
            }

            #region 返修换片
            // The lot is validated again here, this time with the serial number, so a repair
            // cannot rely only on an earlier LotNbrEnter check.
            if (!string.IsNullOrEmpty(request.LotNbr))
            {
                string str = _repairService.GetLotInfo(request.LotNbr,request.Number, request.SerialNbr);
                if (!string.IsNullOrEmpty(str))
                {
                    return Failure(str);
                }
            }
            #endregion
            // A single visit row records the repair with status "G", visit type "M" and station
            // "MEND".
            qc_visit request1 = new qc_visit();
            request1.create_date = DateTime.Now;
            request1.exterior_grade = "";
            request1.Mark = DateTime.Now.ToString("yyyy-MM-dd~hh:mm:ss~fff");
            // MendingOperator comes from the request, while Operator is the logged-in user from
            // the base controller.
            request1.MendingOperator = request.Operator;
            request1.Operator = UserName;
            request1.schedule_nbr = request.ScheduleNbr;
            request1.serial_nbr = request.SerialNbr;
            request1.serial_status = "G";
            request1.visit_type = "M";
            request1.wks_id = "MEND";
            // The replacement quantity and lot are stored on the visit, and the lot may be empty
            // when no cells are swapped.
            request1.changeNumber = request.Number;
            request1.changeLot = request.LotNbr;
            request1.Mark = "返修换片：229";
            request1.UniqueId = defectsUniqInfo[0].UniqueId;

            List<qc_visit> qcv = new List<qc_visit>();
            qcv.Add(request1);
            // With a lot, ChangeRepair handles the swap together with the visit row; without one,
            // ChangeDefects only updates defects. In both cases a non-empty returned string means
            // failure.
            if (!string.IsNullOrEmpty(request.LotNbr))
            {
                string str = _repairService.ChangeRepair(request.LotNbr, UserName, request.SerialNbr, qcv);
                if (!string.IsNullOrEmpty(str))
                {
                    return Failure(str);
                }
            }
            else
            {
                string str = _repairService.ChangeDefects(request.SerialNbr, qcv);
                if (!string.IsNullOrEmpty(str))
                {
                    return Failure(str);
                }
            }
            return Success(Lang.KH2(130742, "返修成功"));
        }

        /// <summary>
        /// 返修信息录入(返修站点录入信息)
        /// </summary>
        /// <param name="requset"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/repair/repairInputZR")]
        public IActionResult RepairInfoInputZR([FromBody] RepairInfoRequset requset)
        {
            // The service returns a message string; a non-empty one is passed back as the failure
            // text, and an empty one means success with an empty payload.
            string res = _repairService.RepairInfoInput(requset);
            if (!res.IsEmpty())
            {
                var b = Failure(res);
                return b;
            }
            return Success("");
        }
    }
}
