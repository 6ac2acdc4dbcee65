/*
 * Exposes three GET endpoints on the partial ELTestDataController: one lists work order codes, one
 * records an automatic station pass for a serial number, and one returns the pass log.
 * GetCrossStationAuto looks up the workstation by wksId and switches on the first match's
 * process_code to pick the welding, lamination or framing service. An empty string from that
 * service counts as success. Each attempt that reaches a supported process code is inserted
 * through _autoVisitRepository as an AutoVisit row, with success set to 1 or 0. GetAutoVisitLog
 * passes wksId and two id bounds straight to QueryAutoVisit.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.MesMain;
using System.Linq;
using Apewer.Internals;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Application.Services.IService.IManufacture;
namespace WebMes_L8.Controllers
{
    public partial class ELTestDataController : BaseController
    {

        /// <summary>
        /// 获取工单列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/open/listWorkorderCode")]
        public IActionResult listWorkorderCode()
        {
            _logger.LogInformation(DateTime.Now.ToString() + "获取所有工单请求开始：");
            // Any exception from the service is logged and turned into a Failure response instead
            // of propagating.
            try
            {
                //获取所有工单
                List<string> res = _ielTestDataService.ListWorkorderCode();
                // The whole list is serialized into the log, so the log line grows with the number
                // of work orders returned.
                _logger.LogInformation(DateTime.Now.ToString() + "，获取所有工单请求结束：" + JsonConvert.SerializeObject(res));
                return Success(res);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 自动过站
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="wksId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/mes/GetCrossStationAuto")]
        public IActionResult GetCrossStationAuto(string serialNbr,string wksId)
        {
            _logger.LogInformation(DateTime.Now.ToString()+",自动过站请求开始,序列号:"+ serialNbr+";机台号:"+wksId);
            // wksId is checked before serialNbr, so when both are empty the reply names the
            // missing machine number.
            if(string.IsNullOrEmpty(wksId)) return Failure(Lang.First2(20991, "机台号不能为空"));
            if(string.IsNullOrEmpty(serialNbr)) return Failure(Lang.First2(20415, "条码不能为空"));
            string errMsg = "";

            // Only the count and the first entry of this list are used below, so any extra matches
            // for the same wksId are ignored.
            var wksInfos= _ielTestDataService.GetWorkstationByWksId(wksId);
            // An unknown machine number ends the request before any station service runs and
            // without writing an AutoVisit record.
            if (wksInfos.Count==0) {
                errMsg = Lang.First2(21284, "机台号{0}在MES中没有维护,请先维护;",wksId);
                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + serialNbr + "焊接自动过站异常:" + errMsg);
                return Failure(errMsg, "");
            }



            var vResult = string.Empty;
            // Per the case comments, M10 is welding, M15 is lamination lock and M45 is framing;
            // each service's string result is stored in vResult, where an empty value means
            // success.
            switch (wksInfos.First().process_code)
            {
                case "M10":
                    //焊接
                    vResult = _laminationService.WeldVisitZX(serialNbr, serialNbr, wksId);
                    break;
                case "M15":
                    //层压锁付
                    vResult = _laminationService.LaminationVisit(serialNbr, wksId);
                    break;
                case "M45":
                    //边框
                    vResult = _framingService.FramingVisit(serialNbr, wksId);
                    break;
                // Unsupported process codes return before the AutoVisit record is built, so they
                // leave no log row.
                default:
                    _logger.LogInformation(DateTime.Now.ToString() + "站点类型" + wksInfos.First().process_code + "当前不支持自动过站");
                    return Failure(Lang.First2(21285, "站点类型{0}当前不支持自动过站", wksInfos.First().process_code));
            }
            // One captured time feeds both stamp and lucid, so the two fields describe the same
            // moment.
            var dtnow = DateTime.Now;
            AutoVisit visitInfo =
                        new AutoVisit()
                        {
                            sn = serialNbr,
                            wks_id = wksId,
                            stamp = dtnow.Stamp(),
                            lucid = dtnow.Lucid(),
                            process_code = wksInfos.First().process_code

                        };
            // A non-empty service result marks failure; the stored message puts the serial number
            // and process code in front of the service's own text.
            if (!string.IsNullOrEmpty(vResult))
            {
                errMsg = Lang.First2(21286, "条码{0}站点{1}自动过站异常:", serialNbr, wksInfos.First().process_code) + vResult;
                _logger.LogInformation(DateTime.Now.ToString() + "," + errMsg);


                visitInfo.msg = errMsg;
                visitInfo.success = 0;
                // The failure row is inserted before the response is returned, so failed attempts
                // are recorded as well as successful ones.
                _autoVisitRepository.Insert(visitInfo);
                return Failure(errMsg, "");

            }
            _logger.LogInformation(DateTime.Now.ToString() + ",条码" + serialNbr + "站点" + wksInfos.First().process_code + "自动过站成功;");

            // The success message is built twice with the same arguments, once for the stored row
            // and once for the response body.
            visitInfo.msg = Lang.First2(21287, "条码{0}站点{1}自动过站成功;", serialNbr, wksInfos.First().process_code);
            visitInfo.success = 1;
            _autoVisitRepository.Insert(visitInfo);


            return Success("", Lang.First2(21287, "条码{0}站点{1}自动过站成功;", serialNbr, wksInfos.First().process_code));
        }

        /// <summary>
        /// 获取过站日志
        /// </summary>
        /// <param name="wksId"></param>
        /// <param name="afterId"></param>
        /// <param name="beforeId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/mes/GetAutoVisitLog")]
        public IActionResult GetAutoVisitLog(string wksId,int afterId,int beforeId)
        {
            // afterId and beforeId are ints bound from the query string, so omitted values arrive
            // as 0 and the service decides what 0 means.
            var autoVisits = _ielTestDataService.QueryAutoVisit(wksId, afterId, beforeId);
            return Success(autoVisits);
        }
  
    }
}
