/*
 * Handles station replenishment for a semi-finished target serial by copying a station visit
 * recorded for a reference (source) serial. The action runs an ordered chain of checks and returns
 * the first failure. The checks cover both serials existing, a conditional download check, a
 * normal-state check, a matching work order, the station belonging to the target, the station
 * being exactly the target's next step, and the station code's first letter. It then builds an
 * SPWksAndComponentRequest from the source's first visit and the target serial and calls
 * ComponentReplenish. The result counts as success only if it equals the exact success text.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Application.Services.IService.IPreparation;

namespace WebMes_L8.Controllers.WorkOrder
{
    [ApiController]
    public class ComponentsCrossStationController : BaseController
    {
        private readonly ILogger<OrderDataController> _logger;
        private readonly IOrderDataService _orderDataService;

        private readonly ICreateBarCodeService _createBarCodeService;
        public ComponentsCrossStationController(ILogger<OrderDataController> logger, IOrderDataService orderDataService, ICreateBarCodeService createBarCodeService)
        {
            _logger = logger;
            _orderDataService = orderDataService;
            _createBarCodeService = createBarCodeService;
        }
        /// <summary>
        /// 半成品补站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/component/replenish")]
        public IActionResult ComponentReplenish(ReplenishRequest model)
        {
            try
            {
                var process = model.Process;//站点
                var user = UserName;
                // An empty status list means the source serial was not found. The later
                // FirstOrDefault calls rely on this check and the one for the target.
                var sourceStatusList = _createBarCodeService.GetAssemblyStatusList(model.SerialSource);

                if (sourceStatusList.Count == 0)
                {
                    return Failure(Lang.KH2(130775, "找不到源序列号，请检查"));
                }

                var destStatusList = _createBarCodeService.GetAssemblyStatusList(model.SerialDest);
                if (destStatusList.Count == 0)
                {
                    return Failure(Lang.KH2(130776, "找不到目标序列号，请检查"));
                }

                // The target must have a download count of at least 1 only when the source's
                // use-download count is positive; otherwise this check is skipped.
                if (
                    _createBarCodeService.GetBarIsUseDownload(model.SerialSource) > 0
                    &&
                    _createBarCodeService.GetBarIsDownload(model.SerialDest) < 1
                    )
                {
                    return Failure(Lang.KH2(300722, "条码{0}未下发", model.SerialDest));

                }
                if (!_createBarCodeService.CheckBarcodeNormal(model.SerialSource, model.SerialDest))
                {
                    return Failure("请检查条码是否正常状态");
                }

                // Both lists were shown non-empty above, so these first rows are never null. Only
                // their work orders are compared.
                var sourceStatus = sourceStatusList.FirstOrDefault();
                var destStatus = destStatusList.FirstOrDefault();
                if (sourceStatus.workorder != destStatus.workorder)
                {
                    return Failure(Lang.KH2(130772, "工单不一致"));
                }
                // Looks up the target's row for the requested station; no match means the station
                // is not part of this component.
                var destProcessStatus = destStatusList.Where(item => item.process_code == model.Process).FirstOrDefault();
                if (destProcessStatus == null)
                {
                    return Failure(Lang.KH2(130774, "所选站点不属于此组件，请检查"));
                }

                // A missing index counts as 0 in both values.
                int serialProcessIdx = (destProcessStatus.serial_process_idx.HasValue ? destProcessStatus.serial_process_idx.Value : 0);    
                int woProcessIdx = (destProcessStatus.wo_process_idx.HasValue ? destProcessStatus.wo_process_idx.Value : 0);

                //若站点工艺顺序 大于或等于 条码工艺顺序报错
                if (serialProcessIdx + 1 > woProcessIdx)
                {
                    return Failure(Lang.KH2(130773, "当前站点已过站，请不要重复过站"));
                }
                // Together with the previous check, this allows only serialProcessIdx + 1 ==
                // woProcessIdx. With the serial at step 3, station 4 passes, station 3 or lower
                // counts as already passed, and station 5 or higher would skip a step.
                if (serialProcessIdx + 1 < woProcessIdx)
                {
                    return Failure(Lang.KH2(130770, "不可跳跃过站，请检查"));
                }
                // 判断输入的字码 是否是生码站点
                if (process.Substring(0, 1) != "M" && process.Substring(0, 1) != "N")
                {
                    // An empty or null process makes Substring throw here; the catch below turns
                    // that into the generic operation-error message.
                    return Failure(Lang.KH2(130777, "站点选择不正确，请检查"));
                }
                // Visits of the source serial at this station; the first one supplies the
                // schedule, workstation, shift and operator for the target.
                var visits = _createBarCodeService.GetWorkstationVisitlist(process, model.SerialSource);
                var visit = visits.FirstOrDefault();
                if (visit == null)
                {
                    return Failure(Lang.KH2(130771, "参照序列号尚未经过此站点!!!"));
                }

                var para = new SPWksAndComponentRequest();
                para.v_serial = model.SerialDest;
                para.v_schedule = visit.schedule_nbr;
                para.v_wks = visit.wks_id;
                para.v_process_code = process;
                para.v_ser_status = "P";// 服务端枚举
                para.v_shift_type = visit.shift_type.ToString();// 班组
                para.v_operator = visit.operators;// 服务端需要重复为工号
                // The full visits list travels with the request alongside the fields taken from
                // its first entry.
                para.info = visits;
                para.username = user;

                // Only the exact string "1" turns deduction on; any other value, including null,
                // leaves it off.
                bool deductequipmentquantity = model.Deduct == "1";//是否扣除设备数量

                string result = _createBarCodeService.ComponentReplenish(para, process, deductequipmentquantity);
                // Any text other than the exact success string, including null, is returned as the
                // failure message.
                if (result != "补站成功")
                {
                    return Failure(result);
                }
                return Success(result);


            }
            catch (Exception e)
            {
                // The exception is logged with its stack trace, and control falls through to the
                // generic failure below.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            // Reached only after an exception, since every path inside the try returns.
            return Failure(Lang.KH2(130735, "操作异常"));
        }

    }
}
