/*
 * Exposes HTTP endpoints that line equipment calls. Each endpoint hands its work to the EL test
 * data service or the repair service and wraps the outcome in the base controller's Success or
 * Failure response. The picture endpoints turn a serial number or a stored path into a picture
 * address. The nameplate print endpoints fetch print data, then insert a request log row into the
 * MesLevel2 database in a finally block, so a row is written even when the service throws. The
 * grading endpoint asks for a separator position and writes a request log and a separator log
 * before answering; the remaining endpoints pass checks and yield queries straight through while
 * logging input and errors.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Apewer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.MediatrHandler.Query.IQuery.IUser;
using WebMes_L8.Application.MediatrHandler.Query.Query.IUser;
using WebMes_L8.Application.MediatrServer.Server.User;
using WebMes_L8.Application.MediatrValidator.Validator;
using WebMes_L8.Application.Services;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.IService.IUser;
using WebMes_L8.Core.UserManager;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.Login;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Tenant.DataSource;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// EL测试数据收集接口
    /// </summary>
    public partial class ELTestDataController : BaseController
    {

        [HttpPost]
        [Route("api/mes/picturedata/geturl")]
        public IActionResult GetPictureurlData([FromBody] GetPictureData req)
        {
            // The service looks up the address from the serial number and Sort. A null or empty
            // address is answered as a failure rather than as an empty URL.
            var fileUrl = _ielTestDataService.GetPicUrl(req.serialNbr,req.Sort);
            if (string.IsNullOrEmpty(fileUrl))
            {
                return Failure(Lang.KH2(130600, "暂无图片！"));
            }
            else
            {
                return Success(fileUrl);
            }
        }

        /// <summary>
        /// 图片数据查询
        /// </summary>
        /// <param name="req">条码信息</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/mes/picturedata/getpicurl")]
        public IActionResult GetPictureurl([FromBody] GetPictureData req)
        {
            List<GetPictureInfo> data= new List<GetPictureInfo>();
            // Two FTPSetting rows are combined: the one selected by req.Sort gives the host
            // address, and the fixed ELHTTPPORT row gives the port.
            var ftpFlag = _ielTestDataService.GetFtpSetting(req.Sort);
            var httpPort = _ielTestDataService.GetFtpSetting("ELHTTPPORT");
            if (ftpFlag == null)
            {
                return Failure(Lang.KH2(130602, "未获取服务器配置数据，请检查FTPSetting表"));
            }
            var ESURL = "Http://" + ftpFlag.Address + ":" + httpPort.Port + req.PicUrl;
            GetPictureInfo model = new GetPictureInfo();
            // The built address is carried in the picBase64 field, and the caller receives a list
            // with this one element.
            model.picBase64 = ESURL;
            data.Add(model);
            return Success(data);
        }

        /// <summary>
        /// 接收L8发来的铭牌打印请求
        /// </summary>
        /// <param name="serialNbr">条码</param>
        /// <returns></returns>
        [HttpGet("api/mes/getPrintInfo")]
        public IActionResult GetPrintInfo(string serialNbr)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",铭牌打印接入的数据:" + serialNbr);
            //L8.NameplatePrintInfoLog
            var model = new NameplatePrintInfoLog
            {
                serial_nbr = serialNbr,
                api_visit = DateTime.Now,
                ip = IP
            };
            PrintInfo result = null;

            // The log row is created before the try so that the finally block can insert it on
            // both paths. Each path fills in success and message before that insert.
            try
            {
                result = _ielTestDataService.GetPrintInfo(serialNbr);
                // request log
                Logger.Write(new object[] { "GetPrintInfo", serialNbr, Json.From(result) });
                _logger.LogInformation(DateTime.Now.ToString() + ",铭牌打印返回的数据:" + JsonConvert.SerializeObject(result));

                // response
                var option = new System.Text.Json.JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                // Any Result other than false is logged as success 1, and an explicit false is
                // logged as 0. The service's ErrMsg and the full serialized result are stored
                // alongside it.
                model.success = result.Result != false ? 1 : 0;
                model.message = result.ErrMsg;
                model.api_response = JsonConvert.SerializeObject(result);
                return Success(result, option);
            }
            catch (Exception ex)
            {
                model.success = 0;
                model.message = ex.Message;
                _logger.LogError(ex, ex.Message);
                // The caller gets the exception as a failure, and the finally block still stores
                // the row with success 0 and the exception message.
                return Failure(ex);
            }
            finally
            {
                // Runs after both the return and the catch. A new MesLevel2 connection object is
                // created for each request and disposed after its single insert.
                using (var mssql = Config.MesLevel2())
                {
                    mssql.Insert(model);
                }
            }
        }

        /// <summary>
        /// 出的中宇的接口
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        [HttpGet("api/mes/getPrintInfoZY")]
        public IActionResult GetPrintInfoZY(string serialNbr)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",铭牌打印(prinoren)接入的数据:" + serialNbr);
            //L8.NameplatePrintInfoLog
            var model = new NameplatePrintInfoLog
            {
                serial_nbr = serialNbr,
                api_visit = DateTime.Now,
                ip = IP
            };

            try
            {
                // Follows the same flow as GetPrintInfo but calls GetPrintInfoZY. On the success
                // path only api_response is set, so success and message keep the values they had
                // at construction.
                var result=_ielTestDataService.GetPrintInfoZY(serialNbr);
                // request log
                Logger.Write(new object[] { "GetPrintInfo", serialNbr, Json.From(result) });
                _logger.LogInformation(DateTime.Now.ToString() + ",铭牌打印(prinoren)返回的数据:" + JsonConvert.SerializeObject(result));

                // response
                var option = new System.Text.Json.JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                model.api_response = JsonConvert.SerializeObject(result);
                return Success(result, option);
            }
            catch (Exception ex)
            {
                model.success = 0;
                model.message = ex.Message;
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
            finally
            {
                // Inserts the log row on both paths, exactly as GetPrintInfo does.
                using (var mssql = Config.MesLevel2())
                {
                    mssql.Insert(model);
                }
            }
        }

        /// <summary>
        /// 分档机请求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost("api/mes/getGradingInfo")]
        public IActionResult GetGradingInfo(GradingRequest request)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",接收分档机参数:" + JsonConvert.SerializeObject(request));
            string RuleString = string.Empty;
            string WorkorderCode = string.Empty;
            // RuleString and WorkorderCode are filled as out parameters by GetSeparatorPos. result
            // starts as an empty object so that the catch block can set err on it even if the
            // service throws before assigning.
            PackDetailResult result = new PackDetailResult();
            try
            {
                // The service chooses the separator position sep_pos for the serial on the given
                // line, passing fullPosition. It also reports an error text in err, the rule
                // string it used and the work order code.
                result = _ielTestDataService.GetSeparatorPos(request.serialNbr, request.useLine, request.fullPosition, out RuleString,out WorkorderCode);

                // The work order code reaches the caller through the msg field of the response.
                result.msg = WorkorderCode;

                _logger.LogInformation(DateTime.Now.ToString() + ",分档机执行完成:" + JsonConvert.SerializeObject(result));
                //L8.separator_request_log
                var separatorRequestLog = new separator_request_log()
                {
                    serial_nbr = request.serialNbr,
                    line_id = request.useLine,
                    return_value = result.sep_pos,
                    rule_string = RuleString,
                    request_time = DateTime.Now.Lucid(true, true, true, false),
                    error_msg = result.err,
                    request_body = JsonConvert.SerializeObject(request)
                };


                // The request log is saved before branching, so it is stored for both successful
                // and failed grading. An empty err is what counts as success.
                _ielTestDataService.AddSeparatorRequset(separatorRequestLog);
                // Both branches write an ApiLog entry and a separator log. They differ in the
                // status flag, 1 or 0, in whether the full result or only err is logged, and in
                // the response type.
                if (string.IsNullOrEmpty(result.err))
                {
                    ApiLog.Received("api/mes/getGradingInfo", JsonConvert.SerializeObject(request),"1", JsonConvert.SerializeObject(result));
                    _ielTestDataService.AddSeparatorLog(result, request.serialNbr, request.useLine, RuleString, request.fullPosition, result.err);
                    return Success(result);
                }
                else
                {
                    ApiLog.Received("api/mes/getGradingInfo", JsonConvert.SerializeObject(request), "0", JsonConvert.SerializeObject(result.err));
                    _ielTestDataService.AddSeparatorLog(result, request.serialNbr, request.useLine, RuleString, request.fullPosition, result.err);
                    return Failure(result);
                }
            }
            catch (Exception ex)
            {
                ApiLog.Received("api/mes/getGradingInfo", JsonConvert.SerializeObject(request),"0", ex.Message);
                result.err = ex.Message;
                // If the exception comes after the service has returned, result still holds its
                // sep_pos, so the caller gets Success with err set. For example, sep_pos 3
                // followed by a failing AddSeparatorRequset answers Success with sep_pos 3. If the
                // service itself threw, sep_pos is still empty and Failure is returned.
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
        /// 获取EL排版数据      2020-05-07 新增 EL前道排版提前到串焊完成 MES接口PASS判定
        /// MES写判定规则 根据串焊设备获取对应的EL设备条码，已经是否已经排版，已经排版的数据
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        [HttpGet("api/mes/getStrandInfo")]
        public object GetStrandInfo(string serial_nbr)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",EL获取组件(" + serial_nbr + ")排版数据");
            var _Model = _ielTestDataService.GetStrandInfo(serial_nbr);
            _logger.LogInformation(DateTime.Now.ToString() + Json.SerializeObject(_Model));
            string _Actual = string.Empty;
            // A missing record and a record whose zr21000 is null both give the fixed no-data
            // text. Otherwise the device code is placed in 【 】 brackets, followed by
            // position_data; device EL01 with data A1 gives 【EL01 】A1.
            if (_Model == null || _Model.zr21000 == null)
            {
                _Actual = "未获取到数据";
            }
            else
            {
                _Actual = "【" + _Model.device_code + " 】" + _Model.position_data;
            }
            // The text is returned directly as an object rather than through Success or Failure.
            return new h<string>(_Actual);
        }

        /// <summary>
        /// 四道返修设备条码过站
        /// </summary>
        /// <param name="BarCode"></param>
        /// <returns></returns>
        [HttpGet("api/repair/eltestSerialLotEnter")]
        public IActionResult SerialLotEnter(string BarCode)
        {
            RPDataInfoDetails Ret = new RPDataInfoDetails();
            //----根据条码获取是否能返修过站及返修工单类型
            Ret.VisitType = _repairService.GetTypeInfo(BarCode);
            Ret.BarCode = BarCode;
            Ret.BEDefects = _repairService.GetBEDefectsEL(BarCode);
            if (Ret.BEDefects == null)
            {
                return Failure(Lang.KH2(130601, "未获取到串叠不良"));
            }

            return Success(Ret);
        }

        [HttpGet("api/ivdata/getClassIvYield")]
        public IActionResult GetIvData(string wks_id, string wks_type)
        {
            // A start entry with status 0 is written, and an end entry with status 1 follows once
            // the service returns. If the service throws, the start entry has no matching end
            // entry.
            ApiLog.Received("api/ivdata/getClassIvYield", "机台:" + wks_id + "开始获取当班产量", "0", "");
            var model=_ielTestDataService.GetIvYield(wks_id,wks_type);
            ApiLog.Received("api/ivdata/getClassIvYield", "机台:" + wks_id + "获取当班产量结束"+JsonConvert.SerializeObject(model), "1","");
            return Success(model);
        }

        [HttpPost("api/mes/serialCodeCheck")]
        public IActionResult SerialCodeCheck(MoreCodeCheck serialCodeCheck)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",条码验证接入的数据:" + JsonConvert.SerializeObject(serialCodeCheck));
            try
            {
                // The service returns an error message. A null or empty message means the check
                // passed, and Success is returned carrying that empty value.
                var result = _ielTestDataService.SerialCodeCheck(serialCodeCheck);
                if (!string.IsNullOrEmpty(result))
                {
                    _logger.LogError(result);
                    return Failure(result);
                }
                else
                {
                    return Success(result);
                }
             
            }
            catch(Exception ex)
            {
                // An exception is logged with its stack and returned to the caller as a failure.
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }

        [HttpPost("api/mes/serialCodeAndNameplatedetectionCheck")]
        public IActionResult SerialCodeAndNameplatedetectionCheck(SerialCodeAndNameplatedetection serialCodeAndNameplatedetection)
        {
            _logger.LogInformation(DateTime.Now.ToString() + ",三码验证+铭牌检测接入的数据:" + JsonConvert.SerializeObject(serialCodeAndNameplatedetection));
            try
            {
                // Uses the same convention as SerialCodeCheck: a non-empty string is the failure
                // message, and an empty one means the three codes and the nameplate passed.
                var result = _ielTestDataService.SerialCodeAndNameplatedetectionCheck(serialCodeAndNameplatedetection);
                if (!string.IsNullOrEmpty(result))
                {
                    _logger.LogError(result);
                    return Failure(result);
                }
                else
                {
                    return Success(result);
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }
    }
}
