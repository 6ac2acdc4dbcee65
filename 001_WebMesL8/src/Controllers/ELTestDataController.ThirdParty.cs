/*
 * Exposes HTTP endpoints for outside equipment: EL picture lookup, nameplate printing, grading
 * (separator position), strand layout, series-weld defect lookup, IV shift yield and pre-weld
 * barcode checks. Most actions pass their input to the EL test-data service, or to the repair
 * service for defects. They wrap the answer with the base controller's Success or Failure helpers.
 * Along the way they record the traffic in _logger, ApiLog, Logger, or rows in the MesLevel2
 * database. The actions share no state apart from the services injected into the controller.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Text;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IProduction;
using System.Text.Json;
using System.Text.Encodings.Web;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using WebMes_L8.Application.Services.IService.ISystem;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 第三方数据（EL、IV）
    /// </summary>
    public partial class ELTestDataController : BaseController
    {
        /// <summary>
        /// 往L8服务器传EL图片url
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/picturedata/geturl")]
        public IActionResult GetPictureurlData([FromBody]GetPictureData req)
        {
            
            // The service turns serial number plus Sort into a relative picture path. A null or
            // empty path means no image and is answered as a failure; otherwise the bare path
            // string is returned.
            string path = _ielTestDataService.GetPicUrl(req.serialNbr,req.Sort);
            if (string.IsNullOrEmpty(path))
            {
                return Failure(Lang.KH2(130600,"暂无图片！"));
            }

            return Success(path);
        }

        [HttpPost]
        [Route("api/mes/picturedata/getpicurl")]
        public IActionResult GetPictureurl([FromBody]GetPictureData req)
        {
            // The response is a one-element list even though only one path is produced, so callers
            // read the first entry.
            List<GetPictureInfo> list = new List<GetPictureInfo>();
            string path = _ielTestDataService.GetPicUrl(req.serialNbr,req.Sort);
            if (string.IsNullOrEmpty(path))
            {
                return Failure(Lang.KH2(130600,"暂无图片！"));
            }

            // Sort serves both as the picture key and as the FTPSetting key for the host address,
            // while the fixed key ELHTTPPORT supplies the port.
            var ftpAddress = _ielTestDataService.GetFtpSetting(req.Sort);
            var ftpPort = _ielTestDataService.GetFtpSetting("ELHTTPPORT");
            if (ftpAddress == null)
            {
                return Failure(Lang.KH2(130602, "未获取服务器配置数据，请检查FTPSetting表"));
            }
            else
                path = "Http://"+ftpAddress.Address+":"+ftpPort.Port+path;
            GetPictureInfo pic = new GetPictureInfo();
            // The URL text is stored in picBase64 as it stands; no image bytes are encoded.
            pic.picBase64 = path;
            list.Add(pic);
            return Success(list);
        }

        [HttpGet]
        [Route("api/mes/getPrintInfo")]
        public IActionResult GetPrintInfo(string serialNbr)
        {
            _logger.LogInformation(DateTime.Now.ToString()+ $",铭牌打印接入的数据:{serialNbr}");
            //日志
            var log = new NameplatePrintInfoLog();
            // The log row is started before the service call so that the finally block can persist
            // it on both the success path and the exception path.
            log.serial_nbr = serialNbr;
            log.api_visit = DateTime.Now;
            log.ip = IP;
            try
            {
                var result = _ielTestDataService.GetPrintInfo(serialNbr);
                // The result is recorded three times: through Logger.Write keyed by serial number,
                // through _logger, and below in the api_response column of the log row.
                Logger.Write("GetPrintInfo", serialNbr, Json.From(result,false,-1,false));
                _logger.LogInformation(DateTime.Now.ToString() + $",铭牌打印返回的数据:{Newtonsoft.Json.JsonConvert.SerializeObject(result)}");
                var options = new JsonSerializerOptions
                {
                    // 不转义任何字符，相当于UnsafeRelaxedJsonEscaping模式
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                // success is 1 only when the service's Result flag is true; ErrMsg is stored
                // whatever its value.
                log.success = result.Result == true ? 1 : 0;
                log.message = result.ErrMsg;
                log.api_response = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                return Success(result,options);
            }
            catch (Exception ex)
            {
                log.success = 0;
                log.message = ex.Message;
                _logger.LogError(ex, ex.Message);
                // The exception is logged and returned as a failure, and the log row keeps success
                // 0 with the exception message.
                return Failure(ex);

            }
            finally
            {
                // Runs after either return and opens a MesLevel2 connection just for this insert,
                // so each call leaves one NameplatePrintInfoLog row. An exception thrown here
                // would propagate instead of the prepared response.
                using (var db = Config.MesLevel2())
                {
                    db.Insert(log);
                }
            }

        }

        [HttpGet]
        [Route("api/mes/getPrintInfoZY")]
        public IActionResult GetPrintInfoZY(string serialNbr)
        {
            _logger.LogInformation(DateTime.Now.ToString() + $",铭牌打印(恒远)接入的数据:{serialNbr}");
            //日志
            var log = new NameplatePrintInfoLog();
            log.serial_nbr = serialNbr;
            log.api_visit = DateTime.Now;
            log.ip = IP;
            try
            {
                // Follows the same flow as GetPrintInfo, but the data comes from GetPrintInfoZY.
                // On this path only api_response is filled; success and message are set in the
                // catch block.
                var result = _ielTestDataService.GetPrintInfoZY(serialNbr);
                Logger.Write("GetPrintInfo", serialNbr, Json.From(result, false, -1, false));
                _logger.LogInformation(DateTime.Now.ToString() + $",铭牌打印(恒远)返回的数据:{Newtonsoft.Json.JsonConvert.SerializeObject(result)}");
                var options = new JsonSerializerOptions
                {
                    // 不转义任何字符，相当于UnsafeRelaxedJsonEscaping模式
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                log.api_response = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                return Success(result, options);
            }
            catch (Exception ex)
            {
                log.success = 0;
                log.message = ex.Message;
                _logger.LogError(ex, ex.Message);
                return Failure(ex);

            }
            finally
            {
                using (var db = Config.MesLevel2())
                {
                    db.Insert(log);
                }
            }

        }

        [HttpPost]
        [Route("api/mes/getGradingInfo")]
        public IActionResult GetGradingInfo(GradingRequest request)
        {
            _logger.LogInformation(DateTime.Now.ToString() + $",接收分档机参数:{Newtonsoft.Json.JsonConvert.SerializeObject(request)}");
            var str_rule = string.Empty;
            var verify_result = string.Empty;
            var result = new PackDetailResult();
            try
            {
                // The service returns the pack result and hands back str_rule and verify_result
                // through the ref parameters, both of which start as empty strings.
                result = _ielTestDataService.GetSeparatorPos(request.serialNbr, request.useLine, request.fullPosition, ref str_rule, ref verify_result);

                // verify_result reaches the caller in msg, separately from err, which alone
                // decides success.
                result.msg = verify_result;
                _logger.LogInformation(DateTime.Now.ToString() + $",分档机执行完成:{Newtonsoft.Json.JsonConvert.SerializeObject(result)}");
                // A separator_request_log row is written before the branch below, so requests that
                // end with an err are recorded too.
                var log = new separator_request_log
                {
                    serial_nbr = request.serialNbr,
                    line_id = request.useLine,
                    return_value = result.sep_pos,
                    rule_string = str_rule,
                    request_time = DateTime.Now.Lucid(),
                    error_msg = result.err,
                    request_body = Newtonsoft.Json.JsonConvert.SerializeObject(request),
                };
                _ielTestDataService.AddSeparatorRequset(log);
                // An empty err means success. Both branches write the same separator log and an
                // ApiLog entry. They differ in the status flag, 1 or 0, and in whether the full
                // result or just err is logged.
                if (string.IsNullOrEmpty(result.err))
                {
                    ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(request), "1", Newtonsoft.Json.JsonConvert.SerializeObject(result));
                    _ielTestDataService.AddSeparatorLog(result, request.serialNbr, request.useLine, str_rule, request.fullPosition, result.err);
                    return Success(result);
                }
                else
                {
                    ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", Newtonsoft.Json.JsonConvert.SerializeObject(result.err));
                    _ielTestDataService.AddSeparatorLog(result, request.serialNbr, request.useLine, str_rule, request.fullPosition, result.err);
                    return Failure(result);
                }
            }
            catch (Exception ex)
            {
                ApiLog.Received("api/mes/getGradingInfo", Newtonsoft.Json.JsonConvert.SerializeObject(request), "0", ex.Message);
                result.err = ex.Message;
                // If the exception came after GetSeparatorPos returned, result still holds its
                // sep_pos, so a computed position is still sent as Success, with err carrying the
                // exception text. If the service itself threw, result is the empty initial
                // instance and the call fails.
                if (!result.sep_pos.IsEmpty())
                {
                    return Success(result);
                }
                else
                {
                    return Failure(result);
                }
            }
         
        }

        /// <summary>
        /// 获取组件所有排版信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/mes/getStrandInfo")]
        public Object GetStrandInfo(string serial_nbr)
        {
            _logger.LogInformation(DateTime.Now.ToString() + $",EL获取组件({serial_nbr})排版数据");
            var modules = _ielTestDataService.GetStrandInfo(serial_nbr);
            _logger.LogInformation(DateTime.Now.ToString() + $"{Json.SerializeObject(modules)}");
            string strInfo = string.Empty;
            // A missing record, or one whose zr21000 is null, counts as no data and yields a fixed
            // message instead of a failure.
            if (modules.IsNull()|| modules.zr21000.IsNull())
            {
                strInfo = "未获取到数据";
            }
            else
            {
                // Example: device_code A1 and position_data 3-5 give 【A1 】3-5.
                strInfo = "【"+ modules.device_code + " 】"+ modules.position_data;
            }
            // Returns a bare anonymous object rather than the Success wrapper, so the caller
            // receives only {data: ...}.
            return new { data = strInfo };
        }

        /// <summary>
        /// EL串叠机获取不良代码数据
        /// </summary>
        /// <param name="BarCode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/repair/eltestSerialLotEnter")]
        public IActionResult SerialLotEnter(string BarCode)
        {
            RPDataInfoDetails rPDataInfoDetails = new RPDataInfoDetails();
            // Visit type and barcode are filled first. Only a null BEDefects counts as failure, so
            // an empty defect list still succeeds.
            rPDataInfoDetails.VisitType = _repairService.GetTypeInfo(BarCode);
            rPDataInfoDetails.BarCode = BarCode;
            rPDataInfoDetails.BEDefects = _repairService.GetBEDefectsEL(BarCode);
            if (rPDataInfoDetails.BEDefects == null)
            {
                return Failure(Lang.KH2(130601, "未获取到串叠不良"));
            }
            return Success(rPDataInfoDetails);
        }

        /// <summary>
        /// 第三方IV设备获取当班产量
        /// </summary>
        /// <param name="wks_id"></param>
        /// <param name="wks_type"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/ivdata/getClassIvYield")]
        public IActionResult GetIvData(string wks_id,string wks_type)
        {
            // Start and end of the request go to ApiLog. The service result is returned as it is,
            // and exceptions are not caught here.
            ApiLog.Received("api/ivdata/getClassIvYield","机台:"+wks_id+"开始获取当班产量","0","");
            var result = _ielTestDataService.GetIvYield(wks_id,wks_type);
            ApiLog.Received("api/ivdata/getClassIvYield","机台:"+wks_id+"获取当班产量结束"+JsonConvert.SerializeObject(result), "1", "");
            return Success(result);
        }

        /// <summary>
        /// 串焊前条码验证包含三码验证和钢带验证两种
        /// </summary>
        /// <param name="serialCodeCheck">前端录入组件信息和当前工位信息</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/serialCodeCheck")]
        public IActionResult SerialCodeCheck(MoreCodeCheck serialCodeCheck)
        {
            _logger.LogInformation(DateTime.Now.ToString() + $",条码验证接入的数据:{Newtonsoft.Json.JsonConvert.SerializeObject(serialCodeCheck)}");

            try
            {
                // The service returns an error message string. An empty result means every check
                // passed, and Success then carries that empty string.
                var result = _ielTestDataService.SerialCodeCheck(serialCodeCheck);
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
        /// <summary>
        /// 四码验证加铭牌验证
        /// </summary>
        /// <param name="serialCodeAndNameplatedetection"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/serialCodeAndNameplatedetectionCheck")]
        public IActionResult SerialCodeAndNameplatedetectionCheck(SerialCodeAndNameplatedetection serialCodeAndNameplatedetection)
        {
            _logger.LogInformation(DateTime.Now.ToString() + $",三码验证+铭牌检测接入的数据:{Newtonsoft.Json.JsonConvert.SerializeObject(serialCodeAndNameplatedetection)}");

            try
            {
                // Uses the same contract as SerialCodeCheck: a non-empty returned string is the
                // failure reason, logged as an error and sent back in Failure.
                var result = _ielTestDataService.SerialCodeAndNameplatedetectionCheck(serialCodeAndNameplatedetection);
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
    }
}
