/*
 * Passes equipment requests to an injected test-data service and wraps each outcome in a Success
 * or Failure response. The requests cover grading-machine bin selection, stacking-welder defect
 * and virtual-ID uploads, RFID burn results, serial distribution, power/current grade lookup,
 * nameplate checks, layout-machine string unbinding and work-order lists. Most actions log the
 * request, call one service method, and treat an empty error string or the absence of an exception
 * as success. GetGradingInfoAll also rotates the chosen bin past the caller's last bin and stores
 * a request log and a separator log. GetPBJString can go on to an automatic weld pass through the
 * lamination service when the global switch and the workstation's area flag both allow it.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain;
using WebMes_L8.Domain.M5;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Application.Services.IService.IEL;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.ViewModel;
using Newtonsoft.Json;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Application.Services.IService.IManufacture;
using System.Net.Http;
using WebMes_L8.Application.Services.IService.IQuality;
using WebMes_L8.Domain.General;
using WebMes_L8.Domain.M3;
using Microsoft.AspNetCore.Http;
using WebMes_L8.Core;
using System.IO.Compression;
using Microsoft.AspNetCore.Authorization;
using MediatR;
using WebMes_L8.Application.Features.MediatR.Queries;
using WebMes_L8.Infrastructure;
using WebMes_L8.Application.Services.IService.IMaterial;
using NPOI.SS.Formula.Functions;
using Newtonsoft.Json.Linq;
using System.Collections.Immutable;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using NPOI.XWPF.UserModel;
using WebMes_L8.Application.Services.IService.ISystemModule;
using Microsoft.AspNetCore.Hosting;
using static System.Net.Mime.MediaTypeNames;
using NPOI.HSSF.Record;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Caching.Memory;
using WebMes_L8.Application.Services.IService.ISql;
using NPOI.OpenXmlFormats.Dml;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// EL系统对接模块
    /// </summary>
    public partial class ELTestDataController : BaseController
    {
        /// <summary>
        /// 获取分档机参数全段
        /// </summary>
        /// <param name="request">用料机台，条码，尾部全段进入</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/getGradingInfoAll")]
        public IActionResult GetGradingInfoAll(GradingRequest request)
        {
            // The payload is logged before any work, so requests that later throw still leave
            // their input in the log.
            _logger.LogInformation(DateTime.Now.ToString() + ",接收分档机参数:" + JsonConvert.SerializeObject(request));

            // rule_string and msg are filled by the service through ref parameters; rule_string
            // later goes into the request log.
            string rule_string = string.Empty;
            string msg = string.Empty;
            // result starts as a fresh object, so the catch block can still set err and fallback
            // positions if the service throws before returning.
            PackDetailResult result = new PackDetailResult();

            try
            {
                // The service returns the candidate positions in sep_pos_list and any error text
                // in err; msg from the ref parameter is copied onto the result.
                result = _ielTestDataService.GetSeparatorPosAll(request.serialNbr, request.useLine, request.fullPosition, ref rule_string, ref msg);
                result.msg = msg;
                _logger.LogInformation(DateTime.Now.ToString() + ",分档机执行完成:" + JsonConvert.SerializeObject(result));

                // A single bin is picked from the list only when the service reported no error;
                // otherwise sep_pos keeps whatever the service set.
                if (string.IsNullOrEmpty(result.err) == true)
                {
                    // lastPosition is the bin the caller used last time; zero or a negative value
                    // means there is none, so the first candidate is taken.
                    if (request.lastPosition > 0)
                    {
                        // The list holds positions as text, so the numeric last position is
                        // compared in its string form.
                        if (result.sep_pos_list.Contains(request.lastPosition.ToString()))
                        {
                            // This works as a round-robin. With the list ["3","5","7"],
                            // lastPosition 5 gives idx 1 and sep_pos "7". lastPosition 7 gives idx
                            // 2, and since 2+1 equals the count of 3, it wraps to "3".
                            int idx = result.sep_pos_list.IndexOf(request.lastPosition.ToString());

                            if ((idx + 1) == Extensions.Count(result.sep_pos_list))
                            {
                                result.sep_pos = result.sep_pos_list?.FirstOrDefault();
                            }
                            else
                            {
                                // If the element after the last bin is null, the first candidate
                                // is used instead.
                                result.sep_pos = result.sep_pos_list[idx + 1] ?? result.sep_pos_list?.FirstOrDefault();
                            }
                        }
                        else
                        {
                            // The previous bin is no longer among the candidates, so selection
                            // restarts from the first one.
                            result.sep_pos = result.sep_pos_list?.FirstOrDefault();
                        }
                    }
                    else
                    {
                        // With no previous bin, the first candidate is chosen.
                        result.sep_pos = result.sep_pos_list?.FirstOrDefault();
                    }
                }

                // 写入日志
                separator_request_log log = new separator_request_log
                {
                    serial_nbr = request.serialNbr,
                    line_id = request.useLine,
                    return_value = string.Join(",", result.sep_pos_list ?? new List<string>()) + "|" + result.sep_pos,
                    rule_string = rule_string,
                    request_time = DateTime.Now.Lucid(true, true, true, false),
                    error_msg = result.err,
                    request_body = JsonConvert.SerializeObject(request)

                };

                // The request log is stored before the outcome branch, so both error and success
                // calls are recorded. return_value joins the candidates with commas and appends
                // "|" and the chosen bin, for example "3,5,7|7".
                _ielTestDataService.AddSeparatorRequsetAll(log);

                //正常情况下，有档位传出的情况下，可以返回正常数据
                if (string.IsNullOrEmpty(result.err))
                {
                    // ApiLog status "1" marks a successful call and "0" a failed one; the other
                    // actions use the same codes.
                    ApiLog.Received("api/mes/getGradingInfoAll", JsonConvert.SerializeObject(request), "1", JsonConvert.SerializeObject(result));

                    // The separator log is written with identical arguments on both branches; only
                    // the ApiLog status and the response helper differ.
                    _ielTestDataService.AddSeparatorLogAll(result, request.serialNbr, request.useLine, rule_string, request.fullPosition, result.err);

                    return Success(result);
                }
                //有错误的情况下，也可以将已传出来的数据返回去
                else
                {
                    // On this branch only the error text is recorded as the ApiLog result, not the
                    // whole result object.
                    ApiLog.Received("api/mes/getGradingInfoAll", JsonConvert.SerializeObject(request), "0", JsonConvert.SerializeObject(result.err));

                    _ielTestDataService.AddSeparatorLogAll(result, request.serialNbr, request.useLine, rule_string, request.fullPosition, result.err);

                    // The whole result is still returned, so the caller receives any positions the
                    // service produced alongside err.
                    return Failure(result);
                }


            }
            catch (Exception ex)
            {
                // Exceptions are recorded with status "0" and the exception message as the result.
                ApiLog.Received("api/mes/getGradingInfoAll", JsonConvert.SerializeObject(request), "0", ex.Message);

                result.err = ex.Message;

                //#如果规则未执行期间程序中断则返回最后一段
                if (Extensions.IsEmpty(result.sep_pos))
                {
                    // If no bin was chosen before the exception, the last entry of fullPosition is
                    // used; an empty fullPosition yields null through the default argument.
                    result.sep_pos = Extensions.Last(request.fullPosition, null)?.position;
                }

                //如果报错，让Sep_pos_list里面至少有一个档位，返回去给HMI，让HMI好判断怎么操作，那么此时Sep_pos_list必然会是空的，所以需要做以下判断
                if (Extensions.Count(result.sep_pos_list) == 0)
                { 
                    // The list is given at least one entry, the same last-position fallback, so
                    // the caller always sees a bin to act on.
                    result.sep_pos_list.Add(Extensions.Last(request.fullPosition, null)?.position); 
                }

                //如果没有报错，将已匹配出来档位返回去给HMI，如果报错了将已匹配出来档位返回去给HMI会导致其关闭下料
                if  (!Extensions.IsEmpty(result.sep_pos))    
                {
                    // A fallback bin makes the response a Success even though err is set; Failure
                    // is returned only when no position could be found at all.
                    return Success(result);
                }
                //如果根本没有匹配出来档位，则按照原来的走
                else
                {
                    return Failure(result);
                }
            }
        }

        /// <summary>
        /// 叠焊数据入库
        /// </summary>
        /// <param name="request">串不良数据</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/importDhDefects")]
        public IActionResult importDhDesects(DhDectsRequest request)
        {
            // A missing body is rejected before anything is logged or stored.
            if(request.IsNull())
            {
                return Failure("请先传递不良数据");
            }

            // A receipt entry with status "0" and an empty result is written first; a second entry
            // with the real outcome follows after the service call.
            ApiLog.Received("api/mes/importDhDefects", "叠焊机不良参数:" + JsonConvert.SerializeObject(request), "0", "");

            // The service returns an empty string when the import succeeded and error text
            // otherwise.
            string msg = _ielTestDataService.ImportDhDefects(request);

            //没有执行异常时
            if (string.IsNullOrEmpty(msg) == true)
            {
                // The success entry and the response both name the virtual ID that was written.
                ApiLog.Received("api/mes/importDhDefects", "叠焊机不良参数:" + JsonConvert.SerializeObject(request), "1", "虚拟id" + request.virtualid + "的叠焊机不良数据写入成功");
                return Success("虚拟id:" + request.virtualid + "的叠焊机不良数据写入成功");
            }
            //执行异常时
            else
            {
                ApiLog.Received("api/mes/importDhDefects", "叠焊机不良参数:" + JsonConvert.SerializeObject(request), "0", msg);

                return Failure(msg);
            }
        }

        /// <summary>
        /// 插入叠焊机抓取到的虚拟ID
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/importNowDHJVid")]
        public IActionResult importNowDHJVid(NowDHJVid request)
        {
            // The checks run in order: body, then virtual ID, then workstation. The first failing
            // check decides the message.
            if (request.IsNull())
            {
                return Failure("请先传递虚拟ID");
            }

            if (request.virtualid.IsEmpty())
            {
                return Failure("虚拟ID是空值，插入失败");
            }

            if (request.wks_id.IsEmpty())
            {
                return Failure("机台获取失败，插入失败");
            }

            // An empty return means the virtual ID and workstation were stored; any text is
            // returned to the caller as the failure reason.
            string msg = _ielTestDataService.ImportNowDHJVid(request);

            //没有执行异常时
            if (string.IsNullOrEmpty(msg) == true)
            {
                ApiLog.Received("api/mes/importNowDHJVid", "接收到的虚拟ID和机台：" + JsonConvert.SerializeObject(request), "1", "虚拟ID" + request.virtualid + "写入vid_sel_request_log日志表成功");
                return Success("虚拟ID" + request.virtualid + "写入vid_sel_request_log日志表成功");
            }
            //执行异常时
            else
            {
                ApiLog.Received("api/mes/importNowDHJVid", "接收到的虚拟ID和机台：" + JsonConvert.SerializeObject(request), "0", msg);

                return Failure(msg);
            }
        }




        /// <summary>
        /// RFID烧录数据反写MES
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/rfidBurnLog")]
        public IActionResult RfidBurnLog(RfidBurnLog rfid_burn_log)
        {
            // The RFID payload is logged on entry, before the service call.
            _logger.LogInformation(DateTime.Now.ToString() + ",RFID烧录数据反写MES:" + JsonConvert.SerializeObject(rfid_burn_log));
            try
            {              
                string msg = _ielTestDataService.RfidBurnLog(rfid_burn_log);
                // Non-empty text from the service is an error; on success msg is empty, so Success
                // carries an empty string.
                if (!msg.IsEmpty())
                {
                    _logger.LogError(msg);
                    return Failure(msg);
                }

                return Success(msg);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                // Exceptions are logged with their stack and returned through Failure rather than
                // rethrown.
                return Failure(ex);
            }
        }

        /// <summary>
        /// Serial信息实时抓取
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/SerialDistribute")]
        public IActionResult SerialDistributeLog(SerialRequest request)
        {
            #region 处理逻辑
            // The whole body runs as a delegate passed to StringLocker.InLock with the fixed key
            // "SerialDistribute", and the IActionResult it produces is what the action returns.
            return StringLocker.InLock("SerialDistribute", () =>
            {
                // Timing starts inside the delegate, so the logged seconds cover the service call
                // and logging within it.
                DateTime startTime = DateTime.Now;
                try
                {


                    _logger.LogInformation(DateTime.Now.ToString() + ",Serial信息实时抓取接收:" + JsonConvert.SerializeObject(request));
                    SerialResponse msg = _ielTestDataService.SerialDistributeLog(request);
                    DateTime endTime = DateTime.Now;  // 计时结束
                    // The elapsed time is written at error level on both the success and the
                    // exception paths.
                    _logger.LogError(DateTime.Now.ToString() + ("【执行时间01】:" + (endTime - startTime).TotalSeconds + "秒"));
                    return Success(msg);
                }
                catch (Exception ex)
                {
                    DateTime endTime = DateTime.Now;  // 计时结束
                    _logger.LogError(DateTime.Now.ToString() + ("【执行异常时间01】:" + (endTime - startTime).TotalSeconds + "秒"));
                    _logger.LogError(DateTime.Now.ToString() + ",Serial信息实时抓取接收异常:" + ex.ToString());
                    return Failure(ex);
                }
            });
            #endregion

        }

        /// <summary>
        /// 条码获取功率电流档
        /// </summary>
        /// <param name="serial_nbr">条码</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/mes/getPowerGrade")]
        public IActionResult GetPowerGrade(string serial_nbr)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",条码获取功率电流档开始，条码：" + serial_nbr);
            try
            {
                Grear msg = new Grear();
                // The initial empty Grear is replaced by the result of ModelsInitializer.GetPower,
                // called with the barcode and three fixed arguments.
                msg = ModelsInitializer.GetPower(serial_nbr, "workorder", "NormalPowerGear", "NormalCurrentGear");
                _logger.LogInformation(DateTime.Now.ToString() + ",条码获取功率电流档结束" + JsonConvert.SerializeObject(msg));

                // The gear object is returned unchanged; a missing barcode reaches GetPower as
                // null.
                return Success(msg);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 铭牌/能效标签校验
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/getNameplateCheck")]
        public IActionResult GetNameplateCheck(NamplatecheckRequest request)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",铭牌/能效标签校验参数开始：" + JsonConvert.SerializeObject(request));
            try
            {
                // The service's check result is returned as-is; only an exception leads to
                // Failure.
                var msg = _ielTestDataService.GetNamplatecheck(request);
                _logger.LogInformation(DateTime.Now.ToString() + ",铭牌/能效标签校验参数结束" + JsonConvert.SerializeObject(msg));
                return Success(msg);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 获取叠焊机不良数据数据
        /// </summary>
        /// <param name="request">串不良数据</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/GetDhDefects")]
        public IActionResult GetDhDesects(ELDhRequest request)
        {
            if (request.IsNull())
            {
                return Failure("请先传递条码");
            }

            // As with the import action, a receipt entry with status "0" is written before the
            // lookup.
            ApiLog.Received("api/mes/GetDhDefects", "EL获取叠焊机不良参数:" + JsonConvert.SerializeObject(request), "0", "");

            try
            {
                // The lookup uses only serial_nbr. If it throws, the exception goes to the logger
                // and no further ApiLog entry is made beyond the receipt.
                var msg = _ielTestDataService.GetDhDects(request.serial_nbr);
                ApiLog.Received("api/mes/GetDhDefects", "EL获取叠焊机不良参数:" + JsonConvert.SerializeObject(request), "1", "条码" + request.serial_nbr + "的叠焊机不良数据获取成功" + JsonConvert.SerializeObject(msg));
                return Success(msg);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }

        }

        /// <summary>
        /// 排版机串解绑
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/GetPBJString")]
        public IActionResult GetPBJString(PBJRequest request)
        {
            // AutoTraceMode changes only the log wording here; below, it also drops the string ID
            // requirement.
            if (Config.AutoTraceMode)
            {
                _logger.LogInformation(DateTime.Now.ToString() + ",焊接自动过站（排版机串ID）对接请求开始:" + JsonConvert.SerializeObject(request));
            }
            else
            {
                _logger.LogInformation(DateTime.Now.ToString() + ",排版机串ID对接请求开始:" + JsonConvert.SerializeObject(request));
            }

            try
            {
                // The checks run in order: workstation, then string ID (skipped under
                // AutoTraceMode), then barcode. Each returns Failure with an empty second
                // argument.
                if (string.IsNullOrEmpty(request.WksId))
                {
                    return Failure("机台号不能为空", "");
                }
                //焊接下料启用AutoTraceMode时，EL的请求会将串ID设置为空
                if (string.IsNullOrEmpty(request.StringId) && !Config.AutoTraceMode)
                {
                    return Failure("串ID不能为空", "");
                }
                if (string.IsNullOrEmpty(request.Barcode))
                {
                    return Failure("条码不能为空", "");
                }

                string msg = "";
                // An empty reply means the layout record was saved. A reply containing the
                // already-exists text follows the same auto-pass path. Any other reply is a save
                // failure.
                string _msg = _ielTestDataService.GetPBJString(request);
                // WeldAutoConsume is the global switch. When it is off, the action returns Success
                // without attempting a weld pass.
                bool _auto_trace = Config.WeldAutoConsume;   //控制是否走自动过站在Config文件内配置

                if (_msg.IsEmpty())
                {
                    if (_auto_trace)
                    {
                        _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站开始:");

                        // The workstation's areas are looked up, and only the first entry is
                        // consulted afterward.
                        List<df_areas> _df_Areas = _ielTestDataService.GetAreaByWksId(request.WksId);//根据机台获取车间信息
                        //产线和工序等信息是非必填
                        if (_df_Areas.Count == 0)
                        {

                            // An unknown workstation ends the request with Failure, even though
                            // the layout record was already handled by the service.
                            msg = "机台号" + request.WksId + "在MES中没有维护,请先维护;";
                            _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站异常:" + msg);
                            return Failure(msg, "");
                        }
                        // The area flag must equal "yes" exactly; any other value, including null,
                        // skips the pass but still returns Success.
                        if (_df_Areas.FirstOrDefault().weld_auto_consume == "yes")
                        {
                            string r = string.Empty;
                            // Under a profile containing "cysadex" the machine ID is not passed
                            // to WeldVisitZX; other profiles pass WksId.
                            if (Config.Profile.Contains("cysadex"))
                            {
                                // WeldVisitZX is given the barcode for both of its first two
                                // parameters.
                                r = _laminationService.WeldVisitZX(request.Barcode, request.Barcode, "");
                            }
                            else
                            {
                                r = _laminationService.WeldVisitZX(request.Barcode, request.Barcode, request.WksId);
                            }

                            // Non-empty text from WeldVisitZX means the weld pass failed; it is
                            // prefixed with the barcode and returned as Failure.
                            if (!string.IsNullOrEmpty(r))
                            {
                                msg = "【条码" + request.Barcode + "焊接过站异常】:" + r;
                                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站异常:" + msg);
                                return Failure(msg, "");
                            }
                            //自动过站成功的日志按对接模式单独判断和打印，便于现场实施人员排查
                            if (Config.AutoTraceMode)
                            {
                                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站成功,焊接自动过站（排版机串ID）对接请求结束");
                            }
                            else
                            {
                                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站成功,排版机串ID对接请求结束");
                            }
                            // Success here means both the layout step and the automatic weld pass
                            // completed.
                            return Success(request.Barcode + "焊接自动过站成功");
                        }
                        _logger.LogInformation(DateTime.Now.ToString() + "车间" + _df_Areas.FirstOrDefault().descriptions + "配置【weld-auto-consume】不是【yes】，未进行自动过站");
                        // Success names the area's description so the caller can see which area
                        // setting blocked the pass.
                        return Success("车间" + _df_Areas.FirstOrDefault().descriptions + "【weld-auto-consume】不是【yes】，未进行自动过站");
                    }
                    _logger.LogInformation(DateTime.Now.ToString() + "MES配置【weld-auto-consume】不是【yes】，未进行自动过站");
                    return Success("MES配置【weld-auto-consume】不是【yes】，未进行自动过站");

                }
                else if (_msg.Contains("排版机记录已存在"))
                {
                    // This block repeats the empty-reply branch step for step, so a change to the
                    // auto-pass flow has to be made in both places.
                    if (_auto_trace)
                    {
                        _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站开始:");

                        List<df_areas> _df_Areas = _ielTestDataService.GetAreaByWksId(request.WksId);//根据机台获取车间信息
                        //产线和工序等信息是非必填
                        if (_df_Areas.Count == 0)
                        {

                            msg = "机台号" + request.WksId + "在MES中没有维护,请先维护;";
                            _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站异常:" + msg);
                            return Failure(msg, "");
                        }
                        if (_df_Areas.FirstOrDefault().weld_auto_consume == "yes")
                        {
                            string r = string.Empty;
                            // Profile selection of the machine ID argument works the same way as
                            // in the empty-reply branch.
                            if (Config.Profile.Contains("cysadex"))
                            {
                                r = _laminationService.WeldVisitZX(request.Barcode, request.Barcode, "");
                            }
                            else
                            {
                                r = _laminationService.WeldVisitZX(request.Barcode, request.Barcode, request.WksId);
                            }

                            // As above, non-empty text from the weld pass turns the call into a
                            // Failure.
                            if (!string.IsNullOrEmpty(r))
                            {
                                msg = "【条码" + request.Barcode + "焊接过站异常】:" + r;
                                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站异常:" + msg);
                                return Failure(msg, "");
                            }
                            //自动过站成功的日志按对接模式单独判断和打印，便于现场实施人员排查
                            if (Config.AutoTraceMode)
                            {
                                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站成功,焊接自动过站（排版机串ID）对接请求结束");
                            }
                            else
                            {
                                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站成功,排版机串ID对接请求结束");
                            }
                            return Success(request.Barcode + "焊接自动过站成功");
                        }
                        _logger.LogInformation(DateTime.Now.ToString() + "车间" + _df_Areas.FirstOrDefault().descriptions + "配置【weld-auto-consume】不是【yes】，未进行自动过站");
                        return Success("车间" + _df_Areas.FirstOrDefault().descriptions + "【weld-auto-consume】不是【yes】，未进行自动过站");
                    }
                    _logger.LogInformation(DateTime.Now.ToString() + "MES配置【weld-auto-consume】不是【yes】，未进行自动过站");
                    return Success("MES配置【weld-auto-consume】不是【yes】，未进行自动过站");
                }
                else
                {
                    // Any reply other than empty or already-exists is passed back to the caller as
                    // the failure message.
                    _logger.LogInformation(DateTime.Now.ToString() + ",保存排版机信息异常:" + _msg);
                    return Failure(_msg, "");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                // Unexpected exceptions use the same two-argument Failure form as the validation
                // errors in this action.
                return Failure(ex, "");
            }
        }

        /// <summary>
        /// 获取工单信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/mes/GetWorkOrderList")]
        public IActionResult GetWorkOrderList(string AreaCode)
        {
            // The area code is not logged; only the start and end of the request are.
            _logger.LogInformation(DateTime.Now.ToString() + ",获取工单信息请求开始:");
            try
            {
                // AreaCode is passed to the service unchanged and is null if the query string
                // omits it.
                List<WorkOrderResponse> msg = _ielTestDataService.GetWorkOrderList(AreaCode);
                _logger.LogInformation(DateTime.Now.ToString() + ",获取工单信息请求结束:" + JsonConvert.SerializeObject(msg));

                return Success(msg);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        /// <summary>
        /// 获取所有的工单数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/open/listWorkorderCode")]
        public IActionResult listWorkorderCode()
        {
            _logger.LogInformation(DateTime.Now.ToString() + "获取所有工单请求开始：");
            try
            {
                // No filter is applied; the full list of work-order codes is returned and written
                // to the log.
                List<string> msg = _ielTestDataService.ListWorkorderCode();
                _logger.LogInformation(DateTime.Now.ToString() + "，获取所有工单请求结束：" + JsonConvert.SerializeObject(msg));

                return Success(msg);
            }
            catch (Exception ex)
            {
                // Errors are logged with their stack and returned through Failure, as in the other
                // actions.
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }

        }

    }
}
