/*
 * Receives automatic pass-station requests from machines and PACK corner-protector data.
 * GetCrossStationAuto validates both ids, looks up the workstation, and routes the serial number
 * to the weld, lamination or framing service by the first record's process code. It then writes an
 * AutoVisit record with the outcome, which GetAutoVisitLog reads back through the test-data
 * service. SearchPackController passes serial number and line to the pack service and maps its
 * string reply onto a success or failure response.
 */
using Apewer;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.System;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;

namespace WebMes_L8.Controllers
{
    public partial class ELTestDataController : BaseController
    {
        /// <summary>
        /// EL自动调用过站方法
        /// </summary>
        [HttpGet]
        [Route("api/mes/GetCrossStationAuto")]
        public IActionResult GetCrossStationAuto(string serialNbr, string wksId)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",自动过站请求开始,序列号:" + serialNbr + ";机台号:" + wksId);
            // The machine id is checked before the serial number, so a request missing both gets
            // only the machine-id error.
            if (string.IsNullOrEmpty(wksId))
            {
                return Failure(Lang.First2(20991L, "机台号不能为空"));
            }
            if (string.IsNullOrEmpty(serialNbr))
            {
                return Failure(Lang.First2(20415L, "条码不能为空"));
            }
            string message = "";
            List<config_workstation> workstationList = _ielTestDataService.GetWorkstationByWksId(wksId);
            // Only the first matching workstation is used below; an empty result stops here
            // without writing an AutoVisit record.
            if (workstationList.Count == 0)
            {
                message = Lang.First2(21284L, "机台号{0}在MES中没有维护,请先维护;", new string[] { wksId });
                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + serialNbr + "焊接自动过站异常:" + message);
                return Failure(message, "");
            }
            // The code after the switch treats an empty string from these calls as success and any
            // other text as the failure reason.
            switch (workstationList.First().process_code)
            {

                case "M10":
                    // WeldVisitZX receives the serial number as both of its first two arguments.
                    message = _laminationService.WeldVisitZX(serialNbr, serialNbr, wksId);
                    break;

                case "M15":
                    message = _laminationService.LaminationVisit(serialNbr, wksId);
                    break;

                case "M45":
                    message = _framingService.FramingVisit(serialNbr, wksId);
                    break;

                // Any other process code, e.g. M20, fails here before an AutoVisit record is
                // written.
                default:
                    _logger.LogInformation(DateTime.Now.ToString() + "站点类型" + workstationList.First().process_code + "当前不支持自动过站");
                    return Failure(Lang.First2(21285L, "站点类型{0}当前不支持自动过站", new string[] { workstationList.First().process_code }));
            }
            DateTime now = DateTime.Now;
            Infrastructure.Entity.MesMain.AutoVisit mv = new Infrastructure.Entity.MesMain.AutoVisit();
            mv.sn = serialNbr;
            mv.wks_id = wksId;
            mv.stamp = now.Stamp();
            mv.lucid = now.Lucid();
            mv.process_code = workstationList.First().process_code;
            // Failure example: the framing call returns "X", so msg becomes the prefixed text
            // followed by "X", success is 0, and that same text is returned in the failure
            // response.
            if (!string.IsNullOrEmpty(message))
            {
                message = Lang.First2(21286L, "条码{0}站点{1}自动过站异常:", new string[] { serialNbr, workstationList.First().process_code }) + message;
                _logger.LogInformation(DateTime.Now.ToString() + "," + message);
                mv.msg = message;
                mv.success = 0;
                _autoVisitRepository.Insert(mv);
                return Failure(message, "");
            }

            _logger.LogInformation(DateTime.Now.ToString() + ",条码" + serialNbr + "站点" + workstationList.First().process_code + "自动过站成功;");
            mv.msg = Lang.First2(21287L, "条码{0}站点{1}自动过站成功;", new string[] { serialNbr, workstationList.First().process_code });
            mv.success = 1;
            _autoVisitRepository.Insert(mv);
            return Success("", Lang.First2(21287L, "条码{0}站点{1}自动过站成功;", new string[] { serialNbr, workstationList.First().process_code }));
        }

        [HttpGet]
        [Route("api/mes/GetAutoVisitLog")]
        public IActionResult GetAutoVisitLog(string wksId, int afterId, int beforeId)
        {
            // wksId and both id bounds are passed unchanged; filtering by them is left to
            // QueryAutoVisit.
            Infrastructure.Entity.MesMain.AutoVisit[] autoVisits = _ielTestDataService.QueryAutoVisit(wksId, afterId, beforeId);
            return Success(autoVisits);
        }
    }

    /// <summary>
    /// Separate API controller whose only dependency is the pack service injected through the
    /// constructor.
    /// </summary>
    [ApiController]
    public class SearchPackController : BaseController
    {
        private ILogger<SearchPackController> _logger;
        private readonly ISerchPackService _serchPackService;

        public SearchPackController(ILogger<SearchPackController> logger, ISerchPackService serchPackService)
        {
            _logger = logger;
            _serchPackService = serchPackService;
        }

        /// <summary>
        /// PACK护角机
        /// </summary>
        /// <param name="request"></param>
        [HttpPost]
        [Route("mes/machine/wrapping")]
        public IActionResult LotDispatch(SearchPackMainModel request)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",包护角机接入的数据:" + JsonConvert.SerializeObject(request));
            try
            {
                // The reply "1" maps to Success(true), "0" maps to Success(false), and any other
                // text becomes the failure message.
                string res = _serchPackService.SetBarcodeInfo(request.SerialNum, request.Line);
                _logger.LogInformation(DateTime.Now.ToString() + ",包护角机返回的数据:" + res);
                if (res == "1")
                {
                    return Success(true);
                }
                else if (res == "0")
                {
                    return Success(false);
                }
                else
                {
                    return Failure(res);
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged and end in a parameterless Failure, so the caller gets no
                // exception detail.
                _logger.LogError(ex, ex.Message);
            }
            return Failure();
        }
    }
}
