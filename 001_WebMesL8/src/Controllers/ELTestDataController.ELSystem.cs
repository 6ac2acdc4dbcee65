/*
 * Serves HTTP endpoints that production equipment calls for these jobs: grading positions, defect
 * import and lookup by virtual ID or serial, virtual-ID recording, RFID burn feedback, serial
 * distribution, power and current grade lookup, nameplate checks, layout-machine string IDs and
 * work-order lists. Most actions log the request, hand the work to _ielTestDataService and wrap
 * the outcome with the base controller's Success or Failure. Service calls report problems through
 * a non-empty returned string or an err/msg field, and the actions branch on that value.
 * Config.Profile, Config.WeldAutoConsume and Config.AutoTraceMode are shared settings that decide
 * whether follow-up weld or lamination pass steps run through _laminationService after serial
 * distribution and string-ID saving.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Controllers
{
    public partial class ELTestDataController : BaseController
    {
        #region 【EL自动分档】
        /// <summary>
        /// EL自动分档
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/getGradingInfoAll")]
        public IActionResult GetGradingInfoAll([FromBody] GradingRequest request)
        {

            // The raw request is logged before any processing, so a request that later throws
            // still leaves a trace of its input.
            _logger.LogInformation(DateTime.Now.ToString() + ",接收分档机参数:" + JsonConvert.SerializeObject(request));
            string sep_str = string.Empty;
            string msg = string.Empty;
            PackDetailResult result = new PackDetailResult();

            try
            {
                // The service fills the candidate list in result.sep_pos_list. Through the ref
                // arguments it also returns the rule string (sep_str), which is later stored in
                // the request log, and a message that is copied onto result.msg. An error is
                // signalled by result.err being non-empty, not by an exception.
                result = _ielTestDataService.GetSeparatorPosAll(request.serialNbr, request.useLine, request.fullPosition, ref sep_str, ref msg);
                result.msg = msg;
                _logger.LogInformation(DateTime.Now.ToString() + ",分档机执行完成:" + JsonConvert.SerializeObject(result));
                //下次分档位置
                if (string.IsNullOrEmpty(result.err))
                {
                    // Picks the next bin in rotation after the last one the machine used. A
                    // lastPosition of zero or less means there is no previous bin, so the first
                    // candidate is used.
                    if (request.lastPosition > 0)
                    {
                        // The match is a string comparison against the list entries, so the list
                        // must hold the same decimal text that int.ToString produces for
                        // lastPosition.
                        if (result.sep_pos_list.Contains(request.lastPosition.ToString()))
                        {
                            // Example with sep_pos_list ["3","5","7"]: a lastPosition of 5 gives
                            // index 1, and the next bin is "7".
                            int indexOfBin = result.sep_pos_list.IndexOf(request.lastPosition.ToString());
                            // If the last bin was the final entry, the choice wraps around to the
                            // start. With ["3","5","7"] and a lastPosition of 7, index 2 plus 1
                            // equals the count of 3, so the next bin is "3".
                            if ((indexOfBin + 1) == result.sep_pos_list.Count())
                            {
                                result.sep_pos = result.sep_pos_list?.FirstOrDefault();
                            }
                            else
                            {
                                // A null entry at the next slot falls back to the first candidate,
                                // so sep_pos is only null if the list itself yields nothing.
                                result.sep_pos = result.sep_pos_list[indexOfBin + 1] ?? (result.sep_pos_list?.FirstOrDefault());
                            }
                        }
                        else
                        {
                            // A lastPosition not in the list, such as 4 with ["3","5","7"],
                            // restarts the rotation at the first candidate.
                            result.sep_pos = result.sep_pos_list?.FirstOrDefault();
                        }
                    }

                    else
                    {
                        result.sep_pos = result.sep_pos_list?.FirstOrDefault();
                    }
                }

                // A request log row is built whether or not grading failed. return_value packs all
                // candidates and the chosen bin as "list|chosen", for example "3,5,7|7". A null
                // list becomes an empty join, giving "|".
                separator_request_log separator_Request_Log = new separator_request_log()
                {
                    serial_nbr = request.serialNbr,
                    line_id = request.useLine,
                    return_value = string.Join(",", result.sep_pos_list ?? new List<string>()) + "|" + result.sep_pos,
                    rule_string = sep_str,
                    request_time = DateTime.Now.Lucid(),
                    error_msg = result.err,
                    request_body = JsonConvert.SerializeObject(request)

                };
                // This write happens before the success/failure split, so every request that
                // reaches this point is recorded. The grading log written below is a separate
                // record.
                _ielTestDataService.AddSeparatorRequsetAll(separator_Request_Log);

                // The outcome is decided only by result.err. A non-empty msg alone still counts as
                // success.
                if (string.IsNullOrEmpty(result.err))
                {

                   // The third argument marks the outcome: "1" here and "0" on every failure path
                   // in this action. The logged result is the whole result on success but only the
                   // error text on failure.
                   ApiLog.Received("api/mes/getGradingInfoAll", JsonConvert.SerializeObject(request), "1", JsonConvert.SerializeObject(result));
                                                                                                    
                    _ielTestDataService.AddSeparatorLogAll(result, request.serialNbr, request.useLine, sep_str, request.fullPosition,result.err);


                    return Success(result) ;
                }
                else
                {             
                    // Even on failure the grading log below is written, with the error passed in,
                    // before Failure returns the partly filled result.
                    ApiLog.Received("api/mes/getGradingInfoAll", JsonConvert.SerializeObject(request), "0", JsonConvert.SerializeObject(result.err));

                    _ielTestDataService.AddSeparatorLogAll(result, request.serialNbr, request.useLine, sep_str, request.fullPosition, result.err);
                    //返回MES分档失败
                    return Failure(result);
                }
            }
            catch (Exception ex)
            {
                
                // Any exception, including one thrown by a logging or save call after grading
                // succeeded, ends up here.
                ApiLog.Received("api/mes/getGradingInfoAll", JsonConvert.SerializeObject(request), "0", ex.Message);

                // The exception message replaces any earlier err, and the code then tries to still
                // give the machine a usable bin.
                result.err = ex.Message;
                // Falls back to the position of the last entry in request.fullPosition when no bin
                // was chosen. A bin already chosen before the exception is kept.
                if (result.sep_pos.IsEmpty())
                {
                    result.sep_pos = request.fullPosition.Last().position;
                }
                // The same fallback seeds an empty candidate list, so the caller gets at least one
                // candidate.
                if (result.sep_pos_list.Count() == 0)
                {
                    result.sep_pos_list.Add(request.fullPosition.Last().position);
                }

                // A fallback bin turns the exception into a Success response that still carries
                // err, so the machine keeps working. Only when no position exists at all does the
                // caller get Failure.
                if (!result.sep_pos.IsEmpty())
                {
                    return Success(result) ;
                }
                else
                {
                    return Failure(result);
                    //返回MES分档失败
                }

            }
        }
        #endregion

        #region 【EL叠焊机导入不良】
        /// <summary>
        ///  EL叠焊机导入不良
        /// <param name="request">参数实体</param>
        /// <returns>接口返回结果</returns>
        [HttpPost]
        [Route("api/mes/importDhDefects")]
        public IActionResult importDhDesects([FromBody]DhDectsRequest request)
        {
            // A missing body is rejected before anything is logged.
            if (request.IsNull())
            {
                return Failure("请先传递不良数据");
            }

            // The request is logged with outcome "0" and an empty result before the import runs. A
            // later success adds a second entry with "1".
            ApiLog.Received("api/mes/importDhDefects", "叠焊机不良参数:" + JsonConvert.SerializeObject(request), "0", "");
            
            // An empty or null returned string means the import succeeded. Any other text is the
            // error shown to the caller.
            string err = _ielTestDataService.ImportDhDefects(request);
            if (string.IsNullOrEmpty(err))
            {
                ApiLog.Received("api/mes/importDhDefects", "叠焊机不良参数:" + JsonConvert.SerializeObject(request), "1", "虚拟id"+ request.virtualid + "的叠焊机不良数据写入成功");

                return Success("虚拟id:"+ request.virtualid + "的叠焊机不良数据写入成功");
            }
            else
            {
                ApiLog.Received("api/mes/importDhDefects", "叠焊机不良参数:" + JsonConvert.SerializeObject(request), "0", err);
                return Failure(err);
            }
        }

        #endregion
        #region【EL叠焊机导入不良-过站时调用本方法记录虚拟ID】
        /// <summary>
        ///  EL叠焊机导入不良
        /// <param name="request">参数实体</param>
        /// <returns>接口返回结果</returns>
        [HttpPost]
        [Route("api/mes/importNowDHJVid")]
        public IActionResult importNowDHJVid([FromBody] NowDHJVid request)
        {
            // All three checks run before the service is called, so a request without a virtual ID
            // or a machine ID never reaches storage.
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


            // As with the defect import, the service reports failure as non-empty text, and only
            // that decides the outcome.
            string err = _ielTestDataService.ImportNowDHJVid(request);
            if (string.IsNullOrEmpty(err))
            {
                ApiLog.Received("api/mes/importNowDHJVid", "接收到的虚拟ID和机台：" + JsonConvert.SerializeObject(request), "1", "虚拟ID" + request.virtualid + "写入vid_sel_request_log日志表成功");
                return Success("虚拟ID" + request.virtualid + "写入vid_sel_request_log日志表成功");
            }
            else
            {
                ApiLog.Received("api/mes/importNowDHJVid", "接收到的虚拟ID和机台：" + JsonConvert.SerializeObject(request), "0", err);
                return Failure(err);
            }
        }

        #endregion

        #region 【RFID烧录自动反馈MES】
        /// <summary>
        /// RFID烧录反馈MES
        /// <param name="rfid_burn_log">参数实体</param>
        /// <returns>接口返回结果</returns>
        [HttpPost]
        [Route("api/mes/rfidBurnLog")]
        public IActionResult RfidBurnLog([FromBody] RfidBurnLog rfid_burn_log)
        {
            // The body is logged first, so a payload that later fails or throws is still recorded.
            _logger.LogInformation(DateTime.Now.ToString() + ",RFID烧录数据反写MES:" + JsonConvert.SerializeObject(rfid_burn_log));
            try
            {

                // The service returns an error message, or an empty string on success.
                string result = _ielTestDataService.RfidBurnLog(rfid_burn_log);
                // Non-empty text is treated as a failure and logged at error level. On success,
                // Success wraps the empty string.
                if (!result.IsEmpty())
                {
                    _logger.LogError(result);
                    return Failure(result);
                }
                return Success(result);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }
        #endregion 【RFID烧录自动反馈MES】
        #region【条码分配】
        /// <summary>
        /// 条码分配(添加条码分配日志)
        /// <param name="request">参数实体</param>
        /// <returns>接口返回结果</returns>
        [HttpPost]
        [Route("api/mes/SerialDistribute")]
        public IActionResult SerialDistributeLog([FromBody]SerialRequest request)
        {
            // The whole handler runs inside StringLocker.InLock under the fixed key
            // "SerialDistribute", and the lambda's return value is the action's result. Every
            // early return below also exits through this call.
            return StringLocker.InLock("SerialDistribute", () =>
            {
                Apewer.Logger.Write("SerialDistribute", "Begin", Apewer.Json.From(request));
                _logger.LogInformation(DateTime.Now.ToString() + ",条码下发请求开始:" + JsonConvert.SerializeObject(request));
                // Machine ID and work order are required under every profile. The virtual ID rules
                // below depend on the profile.
                if (string.IsNullOrEmpty(request.wks_id))
                {
                    return Failure("机台号不能为空");
                }
                if (string.IsNullOrEmpty(request.workorder))
                {
                    return Failure("工单不能为空");
                }
                // A missing vid is replaced with a placeholder only for the "ixvodor" profile and
                // for an empty profile. Every other profile rejects the request.
                if(string.IsNullOrEmpty(request.vid))
                {
                    switch (Config.Profile)
                    {
                        case "ixvodor":
                            request.vid = "021M00000001";
                            break;
                        case "":
                            var date = DateTime.Now;
                            // Year, month and day are written without zero padding, so the
                            // generated ID is 16 to 18 characters long, depending on how many
                            // digits the month and day have.
                            request.vid = "011M1" + date.Year.ToString() + date.Month.ToString() + date.Day.ToString() + "00001";
                            break;
                        default:
                            return Failure("虚拟id不能为空");
                    }
                }
                // The service fills serial_response.serial_nbr and reports problems in
                // serial_response.msg. Follow-up pass steps run only when msg is empty.
                SerialResponse serial_response = _ielTestDataService.SerialDistributeLog(request);
                
                if (serial_response.msg.IsEmpty())
                {
                    // Automatic pass steps exist only for the four profiles listed. Any other
                    // profile returns the distribution result unchanged.
                    switch (Config.Profile)
                    {
                        case "ixvodor":
                        case "daltatix":
                        case "seg":
                        case "prironia":
                            // Config.WeldAutoConsume is the global switch. The per-area flags
                            // below still decide which pass steps actually run.
                            if (Config.WeldAutoConsume)
                            {
                                //自动调用焊接的过站存储函数(20240103：在流程改为焊接后存储函数激光剥离，激光剥离当做这里就行)
                                var areas = _ielTestDataService.GetAreaByIcb(request.wks_id);
                                // A machine with no area records gets a message but is not
                                // returned early. FirstOrDefault then yields null, so the
                                // null-conditional checks below skip matching, welding and
                                // lamination.
                                if (areas.Count == 0)
                                {
                                    serial_response.msg = "机台号" + request.wks_id + "在MES中没有维护,请先维护;";
                                }
                                var wks_match = "";
                                // Only the first area's m10_wks_match is used. It is lowercased
                                // and split on '_' into a mode and one or two numbers that cut a
                                // machine code out of the virtual ID.
                                if (areas.FirstOrDefault()?.m10_wks_match.NotEmpty() == true)
                                {
                                    var config = areas.FirstOrDefault()?.m10_wks_match?.Lower();
                                    var match_str = config.Split('_');
                                    switch (match_str[0])
                                    {
                                        case "left":
                                            // With vid "021M00000001", the setting "left_4" takes
                                            // the first 4 characters, giving "021M".
                                            wks_match = request.vid.Substring(0, match_str[1].Int32());
                                            break;
                                        case "right":
                                            // With the same vid of length 12, "right_3" starts at
                                            // index 9 and gives "001".
                                            wks_match = request.vid.Substring(request.vid.Length - match_str[1].Int32());
                                            break;
                                        case "mid":
                                            // "mid_2_5" reads as start index 2 and length 5,
                                            // giving "1M000" from "021M00000001".
                                            wks_match = request.vid.Substring(match_str[1].Int32(), match_str[2].Int32());
                                            break;
                                    }
                                    // An unknown mode leaves wks_match empty. That adds a note to
                                    // msg but does not stop the weld step, which then gets an
                                    // empty machine code.
                                    if (wks_match == "")
                                    {
                                        serial_response.msg = serial_response.msg + "截取到机台编号为空;";
                                    }
                                }

                                // The weld pass runs only when the area's weld_auto_consume is
                                // exactly "yes", using the distributed serial, the virtual ID and
                                // the extracted machine code.
                                if (areas.FirstOrDefault()?.weld_auto_consume == "yes")
                                {
                                    var weldresult = _laminationService.WeldVisit(serial_response.serial_nbr, request.vid, wks_match);
                                    if (!string.IsNullOrEmpty(weldresult))
                                    {
                                        // This assignment replaces any note already in msg, for
                                        // example the empty machine-code note, with the weld
                                        // error.
                                        serial_response.msg = "【焊接过站异常】:" + weldresult;
                                    }
                                }
                                // The lamination pass is independent of the weld result and runs
                                // even if welding reported an error. It takes the machine ID as
                                // given, not the extracted code.
                                if (areas.FirstOrDefault()?.lamination_auto_consume == "yes")
                                {
                                    var weldresult = _laminationService.LaminationVisit(serial_response.serial_nbr, request.wks_id);
                                    if (!string.IsNullOrEmpty(weldresult))
                                    {
                                        // Lamination errors are appended after any weld error,
                                        // separated by ";", so both can appear in one message.
                                        serial_response.msg = serial_response.msg + ";【叠层过站异常】:" + weldresult;
                                    }
                                }

                            }
                            break;
                    }
                }

                Apewer.Logger.Write("SerialDistribute", "End", Apewer.Json.From(serial_response));
                _logger.LogInformation(DateTime.Now.ToString() + ",条码下发请求结束:" + JsonConvert.SerializeObject(serial_response));
                // The response is always wrapped in Success. Callers have to check
                // serial_response.msg to see distribution or pass-step errors.
                return Success(serial_response);
            });
        }
        #endregion
        #region【条码查询功率、电流档】
        /// <summary>
        /// 条码查询功率、电流档
        /// </summary>
        /// <param name="serial_nbr">string</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/mes/getPowerGrade")]
        public IActionResult GetPowerGrade(string serial_nbr)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",条码获取功率电流档开始，条码：" + serial_nbr);
            try
            {
                Grear gear = new Grear();
                // The fixed strings are passed to ModelsInitializer.GetPower together with the
                // serial. Exceptions from the lookup become a Failure below.
                gear = ModelsInitializer.GetPower(serial_nbr, "workorder", "NormalPowerGear", "NormalCurrentGear");
                _logger.LogInformation(DateTime.Now.ToString() + ",条码获取功率电流档结束" + JsonConvert.SerializeObject(gear));
                return Success(gear);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }
        #endregion
        #region【条码铭牌和能效贴的校验】
        /// <summary>
        ///  条码铭牌和能效贴的校验
        /// </summary>
        /// <param name="request">实体类参数</param>
        /// 
        [HttpPost]
        [Route("api/mes/getNameplateCheck")]
        public IActionResult GetNameplateCheck([FromBody]NamplatecheckRequest request)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",铭牌/能效标签校验参数开始：" + JsonConvert.SerializeObject(request));
            try
            {
                // The check result is returned as Success whatever it contains. Only an exception
                // produces Failure.
                var result = _ielTestDataService.GetNamplatecheck(request);
                _logger.LogInformation(DateTime.Now.ToString() + ",铭牌/能效标签校验参数结束" + JsonConvert.SerializeObject(result));
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }
        # endregion
        #region【EL获取叠焊机不良数据】
        /// <summary>
        /// EL获取叠焊机不良数据
        /// <param name="request">参数实体</param>
        /// <returns>接口返回结果</returns>
        [HttpPost]
        [Route("api/mes/GetDhDefects")]
        public IActionResult GetDhDesects([FromBody] ELDhRequest request)
        {
            // A missing body is rejected. An empty serial_nbr inside a present body is passed on
            // to the service.
            if (request.IsNull())
            {
                return Failure("请先传递条码");
            }

            // As in the import action, the request is logged with "0" before the lookup, and a "1"
            // entry follows on success together with the serialized data.
            ApiLog.Received("api/mes/GetDhDefects", "EL获取叠焊机不良参数:" + JsonConvert.SerializeObject(request), "0", "");

            try
            {
                // An exception from the lookup is only written to the application logger. It does
                // not produce a second ApiLog entry.
                ELDHResponse result = _ielTestDataService.GetDhDects(request.serial_nbr);

                ApiLog.Received("api/mes/GetDhDefects", "EL获取叠焊机不良参数:" + JsonConvert.SerializeObject(request), "1", "条码" + request.serial_nbr + "的叠焊机不良数据获取成功" + JsonConvert.SerializeObject(result));

                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        #endregion
        #region【传送派工单给MES，并自动过账，返回条码和TOPCON的串ID】

        /// <summary>
        /// 排版机串ID对接
        /// </summary>
        /// <param name="request">机台号和派工单</param>
        /// 
        [HttpPost]
        [Route("api/mes/GetPBJString")]
        public IActionResult GetPBJString([FromBody]PBJRequest request)
        {
            // In auto-trace mode, the same endpoint serves as the weld automatic pass entry, which
            // is why the log label differs and the string ID below becomes optional.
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
                if (string.IsNullOrEmpty(request.WksId))
                {
                    return Failure("机台号不能为空", "");
                }
                // StringId is required only when Config.AutoTraceMode is off. WksId and Barcode
                // are always required.
                if (string.IsNullOrEmpty(request.StringId) && !Config.AutoTraceMode)
                {
                    return Failure("串ID不能为空", "");
                }
                if (string.IsNullOrEmpty(request.Barcode))
                {
                    return Failure("条码不能为空", "");
                }
                var weldmsg = "";
                // An empty result means the layout record was saved. Text containing "排版机记录已存在" is
                // handled like success so that the weld pass can still run for an already recorded
                // barcode. Any other text is a save failure.
                string result = _ielTestDataService.GetPBJString(request);
                // Read once here and shared by both success branches below.
                var autoweld = Config.WeldAutoConsume;
                // This branch and the "already exists" branch below run the same weld pass steps,
                // so a change to one usually has to be repeated in the other.
                if (result.IsEmpty())
                {
                    if (autoweld)
                    {
                        _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站开始:");

                        //自动调用焊接的过站存储函数
                        var areas = _ielTestDataService.GetAreaByWksId(request.WksId);
                        // Unlike serial distribution, a machine with no area records fails the
                        // request here before any weld call.
                        if (areas.Count == 0)
                        {
                            weldmsg = "机台号" + request.WksId + "在MES中没有维护,请先维护;";

                            _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站异常:" + weldmsg);
                            return Failure(weldmsg, "");
                        }

                        // Only the first area record decides. Any value other than exactly "yes"
                        // skips the weld pass but still returns Success with an explanatory
                        // message.
                        if (areas.FirstOrDefault().weld_auto_consume == "yes")
                        {
                            string weldresult = string.Empty;
                            // Profiles containing "cysadex" pass an empty machine ID to the weld
                            // pass. All others pass WksId.
                            if (Config.Profile.Contains("cysadex"))
                            {
                                weldresult = _laminationService.WeldVisitZX(request.Barcode, request.Barcode, "");
                            }
                            else
                            {
                                weldresult = _laminationService.WeldVisitZX(request.Barcode, request.Barcode, request.WksId);
                            }

                            // WeldVisitZX reports failure as non-empty text. The barcode is passed
                            // both as the serial and as the virtual ID.
                            if (!string.IsNullOrEmpty(weldresult))
                            {
                                weldmsg = "【条码" + request.Barcode + "焊接过站异常】:" + weldresult;

                                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站异常:" + weldmsg);

                                return Failure(weldmsg, "");
                            }

                            else
                            {
                                // The log wording depends only on AutoTraceMode. The response is
                                // the same in both cases.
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

                        }
                        else
                        {
                            // Skipping because of the area setting is logged and reported as
                            // Success, not Failure, so the caller cannot tell it apart from a
                            // successful save by the status alone.
                            _logger.LogInformation(DateTime.Now.ToString() + "车间" + areas.FirstOrDefault().descriptions + "配置【weld-auto-consume】不是【yes】，未进行自动过站");
                            return Success("车间" + areas.FirstOrDefault().descriptions + "【weld-auto-consume】不是【yes】，未进行自动过站");
                        }
                    }
                    else
                    {
                        // With the global weld switch off, a successful save ends here as Success,
                        // without reading any area settings.
                        _logger.LogInformation(DateTime.Now.ToString() + "MES配置【weld-auto-consume】不是【yes】，未进行自动过站");
                        return Success("MES配置【weld-auto-consume】不是【yes】，未进行自动过站");
                    }
                }
                else if (result.Contains("排版机记录已存在"))
                {
                    // Same handling as the empty-result branch: the existing layout record is
                    // kept, and only the weld pass is attempted.
                    if (autoweld)
                    {
                        _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站开始:");

                        //自动调用焊接的过站存储函数
                        var areas = _ielTestDataService.GetAreaByWksId(request.WksId);
                        if (areas.Count == 0)
                        {
                            weldmsg = "机台号" + request.WksId + "在MES中没有维护,请先维护;";

                            _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站异常:" + weldmsg);
                            return Failure(weldmsg, "");
                        }

                        if (areas.FirstOrDefault().weld_auto_consume == "yes")
                        {
                            string weldresult = string.Empty;
                            // The same profile rule as in the first branch chooses between an
                            // empty machine ID and WksId.
                            if (Config.Profile.Contains("cysadex"))
                            {
                                weldresult = _laminationService.WeldVisitZX(request.Barcode, request.Barcode, "");
                            }
                            else
                            {
                                weldresult = _laminationService.WeldVisitZX(request.Barcode, request.Barcode, request.WksId);
                            }

                            if (!string.IsNullOrEmpty(weldresult))
                            {
                                weldmsg = "【条码" + request.Barcode + "焊接过站异常】:" + weldresult;

                                _logger.LogInformation(DateTime.Now.ToString() + ",条码" + request.Barcode + "焊接自动过站异常:" + weldmsg);

                                return Failure(weldmsg, "");
                            }

                            else
                            {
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

                        }
                        else
                        {
                            _logger.LogInformation(DateTime.Now.ToString() + "车间" + areas.FirstOrDefault().descriptions + "配置【weld-auto-consume】不是【yes】，未进行自动过站");
                            return Success("车间" + areas.FirstOrDefault().descriptions + "【weld-auto-consume】不是【yes】，未进行自动过站");
                        }
                    }
                    else
                    {
                        _logger.LogInformation(DateTime.Now.ToString() + "MES配置【weld-auto-consume】不是【yes】，未进行自动过站");
                        return Success("MES配置【weld-auto-consume】不是【yes】，未进行自动过站");
                    }
                }
                else
                {
                    // Any other service message means the layout data was not saved, so no weld
                    // pass is attempted.
                    _logger.LogInformation(DateTime.Now.ToString() + ",保存排版机信息异常:" + result);
                    return Failure(result, "");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);

                // Exceptions, including those thrown by area lookups or weld calls, are logged at
                // error level and returned through the same two-argument Failure form as the
                // validation errors.
                return Failure(ex, "");
            }
        }
        #endregion
        #region【获取工单信息】
        /// <summary>
        /// 获取工单信息
        /// </summary>
        /// <param name="AreaCode"></param>
        /// 
        [HttpGet]
        [Route("api/mes/GetWorkOrderList")]
        public IActionResult GetWorkOrderList(string  AreaCode)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",获取工单信息请求开始:");
            try
            {
                // AreaCode is passed to the service as given, including null when the query string
                // omits it. The list is logged in full before it is returned.
                var result = _ielTestDataService.GetWorkOrderList(AreaCode);
                _logger.LogInformation(DateTime.Now.ToString() + ",获取工单信息请求结束:" + JsonConvert.SerializeObject(result));
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }
        #endregion

    }
}
