/*
 * Handles the welding-station HTTP requests by passing them to the injected services and turning
 * each outcome into a Success or Failure response from the base controller. Most actions follow
 * one pattern: trim or read the request, take the current user from UserName, and call a
 * welding-service method that returns an error string and often an out result. The action answers
 * Failure when that string is non-empty and Success otherwise. Inside a try block, an exception is
 * logged and replaced by a generic localized failure; actions without a try let exceptions
 * propagate. The class keeps no state between requests beyond the injected services, and the
 * phonePass action chains two lamination-service calls, feeding the virtual id from the first into
 * the second.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Manufacture
{
    /// <summary>
    /// 焊接控制器
    /// </summary>
    [ApiController]
    public class WeldingController : BaseController
    {
        /// <summary>
        /// Error paths and debug traces write here; the phonePass action logs through Apewer.Logger
        /// instead.
        /// </summary>
        private readonly ILogger<WeldingController> _logger;
        /// <summary>
        /// Backs almost every action; the controller treats any non-empty string returned by its
        /// methods as a failure message.
        /// </summary>
        private readonly IWeldingService _weldingService;
        /// <summary>
        /// Used only by the phonePass action, for the area lookup, the virtual-id fetch and the
        /// weld visit.
        /// </summary>
        private readonly ILaminationService _laminationService;
        /// <summary>
        /// Used only by getCodeList, to split each end of a barcode range into the FixedValue,
        /// WaterCode, Suffix and BadMsg parts read there.
        /// </summary>
        private readonly IBarCodeService _barCodeService;
        /// <summary>
        /// Used only after a successful material binding, and only when the configured profile
        /// matches.
        /// </summary>
        private readonly IMaterialBindLogService _materialBindLogService;

        /// <summary>
        /// All dependencies come from the DI container; the parameter order differs from the field
        /// order, but each value is assigned by name, so nothing depends on that order.
        /// </summary>
        public WeldingController(ILogger<WeldingController> logger, IWeldingService weldingService, IBarCodeService barCodeService, ILaminationService laminationService, IMaterialBindLogService materialBindLogService)
        {
            _logger = logger;
            _weldingService = weldingService;
            _laminationService = laminationService;

            _barCodeService = barCodeService;
            _materialBindLogService = materialBindLogService;
        }

        /// <summary>
        /// 获取用户绑定工站
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/weld/getStationByUser")]
        public IActionResult GetStationByUser()
        {
            // Passes the current user's name to GetAutoCompleteModel; any exception is logged with
            // its stack trace and becomes the generic failure below, so it never reaches the
            // client.
            try
            {
                var userName = this.UserName;
                
                var data = _weldingService.GetAutoCompleteModel(userName);

                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // Reached only when the try block threw, because every path that does not throw
            // returns inside it.
            return Failure(Lang.Line2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 获取工站列表
        /// </summary>
        /// <param name="areaCode">所属工序</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/storeIn/getStation")]
        public IActionResult GetStation(string areaCode)
        {
            // areaCode is a simple type under [ApiController], so it is bound from the query
            // string; the service call uses only the area code, not the user read here.
            try
            {
                var user = this.UserName;
                var data = _weldingService.GetStationByUser(areaCode);

                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 获取条码列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/getCodeList")]
        public IActionResult GetWeldAll(WeldModel model)
        {
            // Both serials are trimmed first so that scanned or pasted whitespace cannot make
            // equal codes compare unequal or disturb the prefix and suffix split; a null serial
            // makes Trim throw, and this action has no try block.
            model.FirstSerial = model.FirstSerial.Trim();
            model.LastSerial = model.LastSerial.Trim();
            

            // Identical start and end means a range of one: the serial is returned as a
            // one-element list whose element has a single property t, without touching the barcode
            // service.
            if (model.FirstSerial == model.LastSerial)
            {
                var t = new
                {
                    t = model.FirstSerial
                };

                var list1 = new List<object>();
                list1.Add(t);

                return Success(list1);
            }

            // Each end of the range is parsed separately; a null result from either side fails the
            // whole request.
            var fcheck = _barCodeService.GetBarCodeSbuString(model.FirstSerial);
            var lcheck = _barCodeService.GetBarCodeSbuString(model.LastSerial);
            if (fcheck == null || lcheck == null)
            {
                return Failure(Lang.KH2(130695L, "输入的条码异常", Array.Empty<string>()));
            }

            // Any parse complaint stops the batch; the message names each offending serial
            // followed by its reason, first serial first, separated by spaces.
            if (!string.IsNullOrEmpty(fcheck.BadMsg) || !string.IsNullOrEmpty(lcheck.BadMsg))
            {
                var badmsg = string.Empty;
                if (fcheck.BadMsg != null)
                {
                    badmsg = model.FirstSerial + ":" + fcheck.BadMsg + "   ";
                }

                if (lcheck.BadMsg != null)
                {
                    badmsg = badmsg + model.LastSerial + ":" + lcheck.BadMsg;
                }

                return Failure(badmsg);
            }

            // A range is accepted only when both ends share the same FixedValue and Suffix, so
            // they differ only in WaterCode; otherwise the HTML-formatted message shows both
            // prefixes and both suffixes, with the last serial's parts in blue.
            if (fcheck.FixedValue != lcheck.FixedValue || fcheck.Suffix != lcheck.Suffix)
            {
                return Failure(@"条码" + model.FirstSerial + " 和<span style='color:blue'>" + model.LastSerial + @"</span> 前缀：" + fcheck.FixedValue + @" /<span style='color:blue'>" + lcheck.FixedValue + @"</span> 后缀：" + fcheck.Suffix + @" /<span style='color:blue'>" + lcheck.Suffix + @"</span> 不一致,不能批量过站");
            }

            // GetList receives the shared prefix and suffix plus both water codes as the range
            // bounds; the ! only silences the nullable warning, so a suffix that is null on both
            // ends still passes through.
            var list = _weldingService.GetList(fcheck.FixedValue, fcheck.Suffix!, fcheck.WaterCode, lcheck.WaterCode);
            // string.Join writes every returned code, so this debug line grows with the size of
            // the range.
            _logger.LogDebug("从起始条码：" + model.FirstSerial + "~" + model.LastSerial + "获取到条码："+string.Join(",",list));

            return Success(list);
        }

        /// <summary>
        /// 批量处理条码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/weld")]
        public IActionResult Weld(WeldModel model)
        {
            // Unlike passWeldSingle, a non-empty message does not become Failure: it is copied
            // into data.Message and the response is still Success, so callers must read Message to
            // detect a batch problem.
            try
            {
				// The serials are trimmed here, but this action does not repeat getCodeList's
				// prefix and suffix checks before calling the service.
				model.FirstSerial = model.FirstSerial.Trim();
				model.LastSerial = model.LastSerial.Trim();

				var userName = this.UserName;
                var msg = _weldingService.Weld(model, userName,out var data);

                if (!string.IsNullOrEmpty(msg))
                {
                    data.Message = msg;
                }

                return Success(data);


            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            // Reached only after an exception was logged.
            return Failure(Lang.Line2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 过站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/passWeldSingle")]
        public IActionResult PassWeld(WeldModel model)
        {
            // Handles a single serial: only FirstSerial is trimmed and logged, and LastSerial is
            // passed on exactly as received.
            try
            {
                model.FirstSerial = model.FirstSerial.Trim();

                var userName = this.UserName;

                _logger.LogDebug("处理条码："+ model.FirstSerial);

                var msg = _weldingService.PassWeldSingle(model, userName,out var data);

                if (!string.IsNullOrEmpty(msg))
                {
                    data.Message = msg;
                    // The outcome is logged at debug level on both branches, with the serial and
                    // the message, before Failure or Success is chosen.
                    _logger.LogDebug(Lang.KH2(130697L, "处理条码：【{0}】结果：【{1}】", new string[]
                    {
                        model.FirstSerial,
                        data.Message
                    }));
                    // On failure the whole data object is returned as the Failure payload with
                    // Message set, not just the text.
                    return Failure(data);
                }else
                {
                    _logger.LogDebug(Lang.KH2(130697L, "处理条码：【{0}】结果：【{1}】", new string[]
                    {
                        model.FirstSerial,
                        data.Message
                    }));
                    // On success data.Message holds whatever the service put there.
                    return Success(data);
                }                
            }
            catch (Exception ex)
            {            
                // Exceptions here are logged only at debug level, with the exception message and
                // no stack trace, unlike the other actions.
                _logger.LogDebug(Lang.KH2(130697L, "处理条码：【{0}】结果：【{1}】", new string[]
                {
                    model.FirstSerial,
                    ex.Message
                }));
            }
            return Failure(Lang.Line2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 极片绑定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/materialBinding")]
        public IActionResult MaterialBinding(BindingModel model)
        {
            // The bind-log task runs only after a successful binding (empty msg) and only when
            // Config.Profile contains the shown marker; its model copies the work order, lot,
            // process, shift and station from the request.
            try
            {
                var msg = _weldingService.MaterialBinding(model, out var data);    
                
                if(string.IsNullOrEmpty(msg) && Config.Profile.Contains("dormedex"))
                {
                    _materialBindLogService.HandleMaterialBindLogTask(new MaterialBindLogModel
                    {
                        WorkOrder = model.WorkOrder,
                        LotNbr = model.LotNbr,
                        ProcessCode = model.ProcessCode,
                        ShiftType = model.ShiftType,
                        WksId = model.WksId,                        
                    });
                }

                // A non-empty message wins even when data was filled.
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 物料解绑
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/materialDelete")]
        public IActionResult MaterialDelete(DeleteModel model)
        {
            // The service yields only an error text, so success carries an empty-string payload.
            try
            {
                
                var msg = _weldingService.MaterialDelete(model);

                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 根据工序获取IP
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/getPlcIp")]
        public IActionResult GetPlcIp(string wksId)
        {
            // wksId is bound from the query string although the verb is POST.
            try
            {
                var ipModel = _weldingService.GetPlcIp(wksId);

                // Both plc_ip and scanner_ip must be present for Success; a missing model or
                // either empty address gives a failure that names the station id.
                if (ipModel == null || ipModel.plc_ip.IsEmpty() || ipModel.scanner_ip.IsEmpty())
                {
                    var msg = Lang.KH2(130668L, "获取数据异常", Array.Empty<string>());
                    _logger.LogError("获取PLC和扫描仪IP失败，工作站ID: " + wksId);

                    return Failure("获取PLC和扫描仪IP失败，工作站ID: " + wksId);
                }

                return Success(ipModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 焊接回滚
        /// </summary>
        /// <param name="processCode">工序code</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/weldRollback")]
        public IActionResult WeldRollback([FromQuery] string firstSerial, [FromQuery] string lastSerial,
            [FromQuery] string processCode)
        {
            // There is no try block here, so an exception from the service propagates to the
            // framework pipeline instead of becoming the generic failure message.
            var userName = this.UserName;
            var msg = _weldingService.WeldRollback(firstSerial, lastSerial, processCode, userName, out var data);

            if (!string.IsNullOrEmpty(msg)) return Failure(msg);

            return Success(data);
        }

        /// <summary>
        /// 录入序列号
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="line"></param>
        /// <param name="repeatTime"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/inputSerial")]
        public IActionResult InputSerial([FromQuery] string serialNbr, [FromQuery] string line, [FromQuery] int repeatTime = 1)
        {
            // repeatTime defaults to 1 when the query omits it, and it is passed to the service
            // unchanged.
            try
            {
                var msg = _weldingService.InputSerial(serialNbr, line, repeatTime, out var data);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("获取数据异常");
        }

        [HttpPost]
        [Route("api/weld/inputSerialyl")]
        public IActionResult InputSerialyl(BarcodeCheck model)
        {
            try
            {
                // Takes the serial, station and result from the bound model; the service returns
                // only an error text, so success carries an empty string.
                var msg = _weldingService.InputSerialyl(model.serialnbr, model.wks_id, model.result);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("获取数据异常");

        }

        /// <summary>
        /// 包边条码检验
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <param name="borderCode"></param>
        /// <param name="repeatTime"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/borderCodeCheck")]
        public IActionResult BorderCodeCheck([FromQuery] string serialNbr, [FromQuery] string borderCode, [FromQuery] int repeatTime = 1)
        {
            try
            {
                var userName = this.UserName;
                // Same shape as inputSerial, but it also passes the current user and hands the
                // service the border code together with the serial.
                var msg = _weldingService.BorderCodeCheck(serialNbr, borderCode, repeatTime, userName, out var data);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("获取数据异常");
        }

        [HttpPost]
        [Route("api/weld/nameplateCodeCheck")]
        public IActionResult NameplateCodeCheck(NameplateCheckModel model)
        {
            try
            {
                // The whole bound model goes to the service, and any data it fills is returned on
                // success.
                var msg = _weldingService.NameplateCodeCheck(model, out var data);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        [HttpPost]
        [Route("api/weld/securityCodeCheck")]
        public IActionResult SecurityCodeCheck([FromQuery] string serialNbr, [FromQuery] string securityCode, [FromQuery] int repeatTime = 1)
        {
            try
            {
                var userName = this.UserName;
                // Mirrors borderCodeCheck with a security code in place of the border code, again
                // with repeatTime defaulting to 1.
                var msg = _weldingService.SecurityCodeCheck(serialNbr, securityCode, repeatTime, userName, out var data);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("获取数据异常");
        }

        [HttpPost]
        [Route("api/weld/savesecurityCodeCheckLog")]
        public IActionResult savesecurityCodeCheckLog([FromBody]ValidateCheckModel model)
        {
            try
            {
                // The user field is overwritten with the session's UserName, so any user value
                // sent in the body is ignored.
                model.user = this.UserName;
                var msg = _weldingService.savesecurityCodeCheckLog(model, out var data);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        [HttpPost]
        [Route("api/weld/qRCodeCheck")]
        public IActionResult QRCodeCheck([FromQuery] string serialNbr, [FromQuery] string securityCode)
        {
            try
            {
                var userName = this.UserName;
                var msg = _weldingService.QRCodeCheck(serialNbr, securityCode, userName);
                // The success text is built here from serialNbr; the service returns only a
                // possible error.
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("序列号:" + serialNbr + ".二维码录入成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure("获取数据异常");
        }

        /// <summary>
        /// PACK扫码获取序列号信息
        /// </summary>
        /// <param name="paramData"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/weld/getSerialDetail")]
        public IActionResult GetSerialDetail(string paramData)
        {

            try
            {
                // paramData arrives from the query string as one raw value and is handed to the
                // service unparsed.
                var msg = _weldingService.GetSerialDetail(paramData, out var data);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }


        #region pack 请求 托盘
        /// <summary>
        /// Packer-获取栈板列表
        /// </summary>
        /// <param name="paramData"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/packpallet/getPalletList")]
        public IActionResult GetPackPalletList(string paramData)
        {
            // There is no try block: an exception from GetPalletList is not turned into a Failure
            // response, and whatever data is returned, null included, is wrapped as Success.
            var data = _weldingService.GetPalletList(paramData);

            return Success(data);
        }

        /// <summary>
        /// 托盘禁用启用
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/packpallet/PalletsDetainRelease")]
        public IActionResult OptionChange(OptionChangeRequst request)
        {
            var userName = this.UserName;
            // Two user names reach the service: request.userName from the body and the session's
            // UserName.
            var msg = _weldingService.ChangePalletStatus(request, request.userName, userName);
            return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success();


        }

        /// <summary>
        /// 补打托盘接口
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/reprintPallet")]
        public IActionResult ReprintPallet(ReprintPalletModel model)
        {
            var userName = this.UserName;
            // The service result is returned as Success with no error check.
            var data = _weldingService.ReprintPallet(model, userName);

            return Success(data);
        }

        /// <summary>
        /// 删除托盘接口
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/deletePallet")]
        public IActionResult DeletePallet([FromQuery] string palletNbr,string audituser)
        {
            try
            {
                var userName = this.UserName;
                // audituser has no binding attribute, but as a simple type it is still read from
                // the query string.
                var msg = _weldingService.DeletePallet(palletNbr, userName,audituser);
                _logger.LogDebug(userName + "于" + DateTime.Now + "成功删除托盘号" + palletNbr);
                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        /// 贴标签下拉
        /// </summary>
        /// <param name="stationType"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/weld/getMarkLabelOption")]
        public IActionResult GetMarkLabelOption([FromQuery] string stationType, [FromQuery] string workorder)
        {
            try
            {
                // stationType and workorder both come from the query and are passed straight
                // through.
                var data = _weldingService.GetMarkLabelOption(stationType, workorder);

                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }
        #endregion

        /// <summary>
        ///  获取工站使用状态
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/getUsed")]
        public IActionResult GetUsed([FromQuery] string wksId)
        {
            try
            {
                var user = this.UserName;

                // The client IP comes first from an nginx-real-ip header, found by lowering each
                // header name before comparing, so a proxy-supplied address takes priority over
                // the socket address.
                var ip = string.Empty;
                foreach (var item in HttpContext.Request.Headers.Keys)
                {
                    if (item.Lower() == "nginx-real-ip")
                    {
                        ip = (string)HttpContext.Request.Headers[item];
                        break;
                    }
                }

                // Without that header, the connection's remote address is used; when that is also
                // unavailable, ip ends up null.
                if (ip.IsEmpty())
                    ip = HttpContext.Connection.RemoteIpAddress?.ToString();

                // The user and the resolved IP are passed along with the station id; an empty
                // return is answered with an empty Success.
                var msg = _weldingService.GetUsed(wksId, user, ip);

                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        /// <summary>
        ///  设置工站使用
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/wksId/usedIn")]
        public IActionResult UsedWks([FromQuery] string wksId)
        {
            try
            {
                var userName = this.UserName;

                // Same client-IP resolution as getUsed; the header lookup is duplicated in both
                // actions, so a change to the header name must be made in both places.
                var ip = string.Empty;
                foreach (var item in HttpContext.Request.Headers.Keys)
                {
                    if (item.Lower() == "nginx-real-ip")
                    {
                        ip = (string)HttpContext.Request.Headers[item];
                        break;
                    }
                }

                if (ip.IsEmpty())
                    ip = HttpContext.Connection.RemoteIpAddress?.ToString();

                var msg = _weldingService.SetWksIduse(wksId, userName, ip);

                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            // This fallback is a literal text rather than the localized lookup used by most other
            // actions.
            return Failure("获取数据异常");
        }

        /// <summary>
        /// 释放工站使用
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/weld/releaseUsed")]
        public IActionResult ReleaseUsed([FromQuery] string wksId)
        {
            // An empty or missing station id is answered with Success without calling the service,
            // so releasing nothing is never an error.
            if (string.IsNullOrEmpty(wksId))
            {
                return Success("");
            }

            try
            {
                var msg = _weldingService.ReleaseUsed(wksId);

                return !string.IsNullOrEmpty(msg) ? Failure(msg) : Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return Failure(Lang.KH2(130668L, "获取数据异常", Array.Empty<string>()));
        }

        #region websocket


        /// <summary>
        /// 电芯扫描后条码入库，并下发PLC电芯板信息
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="ICBcode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/weld/phonePass")]
        public IActionResult WeldingPassInPhone(string serialNo, string ICBcode)
        {
            // Both query values are required, and an empty serial is rejected before an empty
            // machine code.
            if (serialNo.IsEmpty())
            {
                return Failure(Lang.Line2(130692L, "无效的条码号", Array.Empty<string>()));
            }

            if (ICBcode.IsEmpty())
            {
                return Failure(Lang.Line2(130693L, "无效的机台号", Array.Empty<string>()));
            }

            var vid = string.Empty;
            var userName = this.UserName;
            // Only the first area for the machine code is used; FirstOrDefault yields null when
            // there is none, and that null is still passed on.
            var areaInfo = _laminationService.GetAreaByWks(ICBcode).FirstOrDefault();
            // FetchIcbData reports its outcome two ways, through the returned text and through vid
            // by ref; vid starts empty, so a non-empty value afterwards means a virtual id was
            // obtained.
            var icbMsg = _laminationService.FetchIcbData(ICBcode, serialNo, userName, areaInfo, ref vid);
            if (!string.IsNullOrEmpty(vid))
            {
                Apewer.Logger.Write("serialNo", Lang.KH2(110643L, "焊接过站", Array.Empty<string>()), Lang.KH2(50617L, "叠层焊接过站", Array.Empty<string>()), Lang.KH2(50618L, "获取到", Array.Empty<string>()) + serialNo + Lang.KH2(80121L, "虚拟Id", Array.Empty<string>()) + vid + ", " + Lang.KH2(50619L, "开始过焊接站点", Array.Empty<string>()));

                //读取配置的长度
                var len = Config.WeldingWkdIdPrefixLength;
                // With a configured prefix length of zero or less, vwksId stays empty and
                // WeldVisit receives an empty station id.
                var vwksId = "";
                //根据配置的长度截取虚拟ID为工位ID
                if (len>0)
                {
                    // The station id is the first len characters of the virtual id; for example,
                    // len 3 and vid "ABCDEF" give "ABC", and vid must be at least len characters
                    // long for Substring to succeed.
                    vwksId = vid.Substring(0,Convert.ToInt32(len));
                }
                

                // A non-empty result is an error text and is only logged; the action still answers
                // Success.
                var result = _laminationService.WeldVisit(serialNo, vid, vwksId);
                if (!string.IsNullOrEmpty(result))
                {
                    Apewer.Logger.Write("serialNo", Lang.KH2(110643L, "焊接过站", Array.Empty<string>()), Lang.KH2(50617L, "叠层焊接过站", Array.Empty<string>()), result);
                }
                else
                {
                    Apewer.Logger.Write("serialNo", Lang.KH2(110643L, "焊接过站", Array.Empty<string>()), Lang.KH2(50617L, "叠层焊接过站", Array.Empty<string>()), Lang.KH2(50618L, "叠层焊接过站", Array.Empty<string>()) + serialNo + Lang.KH2(80121L, "虚拟Id", Array.Empty<string>()) + vid + ", " + Lang.KH2(50619L, "焊接过站成功", Array.Empty<string>()));
                }


            }

            // The text from FetchIcbData is logged after the weld step and does not change the
            // response either.
            if (!string.IsNullOrEmpty(icbMsg))
            {
                Apewer.Logger.Write("serialNo", Lang.KH2(110720L, "叠层过站", Array.Empty<string>()), Lang.KH2(50620L, "获取虚拟id", Array.Empty<string>()), icbMsg);
            }
            // Success is returned whenever both inputs were present, whatever the lamination
            // service reported, so the outcome can be seen only in the log.
            return Success();
        }

        #endregion
    }
}
