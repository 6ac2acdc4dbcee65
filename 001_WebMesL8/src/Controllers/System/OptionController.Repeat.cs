/*
 * Exposes HTTP endpoints under api/option for dropdown option lists, paged lookup tables, and
 * small add, update and delete operations on codes, families, work-order and product attributes
 * and joint products. Every action hands its arguments to the injected IOptionService and turns
 * the result into a response through BaseController's Success or Failure helpers. Almost every
 * action wraps the call in try/catch. An exception is logged with its message and stack trace, and
 * the caller gets a fixed Chinese failure text instead of exception details. Most write actions
 * report their outcome as a string: an integer string or an empty string means success, and any
 * other text becomes the failure message.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;

using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer;
using WebMes_L8.Infrastructure.Model;
using Microsoft.Extensions.Logging;
using System.Text.RegularExpressions;

namespace WebMes_L8.Controllers.System
{
    /// <summary>
    /// ApiController makes attribute routing mandatory and infers binding sources. Complex
    /// parameters such as the *Model types come from the JSON body, and simple ones like areaCode
    /// or flag come from the query string. It also answers 400 by itself when binding fails, for
    /// example flag=abc, so such requests never reach the try blocks below.
    /// </summary>
    [ApiController]
    public class OptionController : BaseController
    {
        /// <summary>
        /// Every catch block in this class writes its error entry through _logger, passing the
        /// exception object as well as the concatenated message and stack trace text.
        /// </summary>
        private readonly ILogger<OptionController> _logger;
        /// <summary>
        /// All data comes from _optionService. Apart from the inherited UserName, each action
        /// depends only on its own arguments and this service, because the controller keeps no
        /// state between calls.
        /// </summary>
        private readonly IOptionService _optionService;

        /// <summary>
        /// ASP.NET Core dependency injection supplies both dependencies when it creates the
        /// controller for a request. Neither is null-checked here.
        /// </summary>
        public OptionController(ILogger<OptionController> logger, IOptionService optionService)
        {
            _logger = logger;
            _optionService = optionService;
        }

        /// <summary>
        /// 右键菜单获取数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/GetOption")]
        public IActionResult GetOption(GetSourceModel model)
        {
            // Any exception from the service is caught below, logged with the route tag, and
            // replaced by a fixed message, so the client never sees the exception text.
            try
            {
                var result = _optionService.GetSourceList(model);
                // The result is nested under a data property of an anonymous object rather than
                // passed directly, so the client reads it one level deeper than in most other
                // actions here.
                return Success(new { data = result });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "【api/option/GetOption】" + ex.Message + "--" + ex.StackTrace);
                return Failure("获取数据异常");
            }
        }

        /// <summary>
        /// Validates the group fields, asks the service to process the model, and reads the
        /// returned string: an integer string means success and any other text is the failure
        /// reason.
        /// </summary>
        [HttpPost]
        [Route("api/option/AddOptionReturnId")]
        public IActionResult AddOptionReturnId(AddOptionModel model)
        {
            try
            {
                // Only empty strings are rejected here. A null GroupName or GroupDesc passes this
                // check and reaches the service.
                if (model.GroupName == "" || model.GroupDesc == "")
                {
                    return Failure("组名不能为空", null);
                }
                df_source source = new df_source();
                source.source_group_name = model.GroupName;
                source.source_group_desc = model.GroupDesc;
                source.source_desc = model.SourceDesc;
                source.source_value = model.SourceValue;
                source.snd_group = "";
                source.active_flag = (byte)model.Flag;

                // The outcome travels in the returned string rather than in an exception, so the
                // branch below depends entirely on that text.
                var result = _optionService.Search(model);
                int i = 0;
                // TryParse decides success. For example, "57" parses and goes back as
                // Success("57"). A message text, a null result, or a number beyond int range such
                // as "3000000000" fails the parse and is sent as the Failure message.
                if (!int.TryParse(result, out i))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(result);
                }
               
            }
            catch (Exception ex)
            {
                // This catch does not return, so control continues past the try/catch to the
                // generic failure below.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // Reached only after an exception, since both branches inside the try return.
            return Failure("操作异常");
        }

        /// <summary>
        /// 物料单位删除
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/DelOption")]
        public IActionResult DelOption(DelOptionModel model)
        {
            try
            {
                // Whatever DelOptionsWithCheck returns is wrapped in Success, so the client must
                // read any refusal from the payload. Only an exception produces a Failure response
                // here.
                var result = _optionService.DelOptionsWithCheck(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "【api/option/DelOption】" + ex.Message + "--" + ex.StackTrace);
            }
            return Failure("删除异常");
        }

        /// <summary>
        /// groupName binds from the query string. When it is absent it arrives as null and is
        /// forwarded to the service unchanged.
        /// </summary>
        [HttpGet]
        [Route("api/option/getOptionByGroup")]
        public IActionResult GetOptionByGroup(string groupName)
        {
            try
            {
                var result = _optionService.GetSourceOption(groupName);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 单位删除
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/DelOptionUom")]
        public IActionResult DelOptionUom(DelOptionModel model)
        {
            try
            {
                // Takes the same DelOptionModel as DelOption but calls a different service method.
                // As there, the result is always wrapped in Success unless an exception occurs.
                var result = _optionService.DelOptionsWithCheckMaterial(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "【api/option/DelOptionUom】" + ex.Message + "--" + ex.StackTrace);
            }
            return Failure("删除异常");
        }

        /// <summary>
        /// 制程类别删除
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/DelOptionProcessType")]
        public IActionResult DelOptionProcessType(DelOptionModel model)
        {
            try
            {
                // Follows the same delete pattern: the service result, whatever it holds, goes
                // back as Success, and only an exception yields the generic deletion failure text.
                var result = _optionService.DelProcessType(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "【api/option/DelOptionProcessType】" + ex.Message + "--" + ex.StackTrace);
            }
            return Failure("删除异常");
        }
        #region 
        /// <summary>
        /// 料号选项
        /// </summary>
        /// <param name="partType"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getMasterPartOption")]
        public IActionResult GetMasterPartOption(string partType)
        {
            try
            {
                // partType is read from the query string and forwarded without validation, so a
                // missing value reaches the service as null.
                var result = _optionService.GetMasterPartOption(partType);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 制程分组
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getProcessGroupOption")]
        public IActionResult GetProcessGroupOption()
        {
            try
            {
                // Takes no input. The only failure path is an exception from the service, which is
                // logged and turned into the generic message.
                var result = _optionService.GetProcessGroupOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }
        /// <summary>
        /// 区域选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getAreaOption")]
        public IActionResult GetAreaOption()
        {
            try
            {
                // The area list is returned exactly as the service builds it; the controller adds
                // no filtering or sorting.
                var result = _optionService.GetAreaOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 规则选项
        /// </summary>
        /// <param name="ruleType"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getCodeRuleOption")]
        public IActionResult GetCodeRuleOption(string ruleType)
        {
            try
            {
                // ruleType comes from the query string and passes straight to the service. A
                // request without it sends null.
                var result = _optionService.GetCodeRuleOption(ruleType);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 通过标识规则选项
        /// </summary>
        /// <param name="ruleType"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getCodeRuleOptionByFlag")]
        public IActionResult GetCodeRuleOptionByFlag(string ruleType, long flag)
        {
            try
            {
                // flag is a long bound from the query. If omitted it becomes 0, and a non-numeric
                // value is rejected with 400 before this body runs.
                var result = _optionService.GetCodeRuleOptionByFlag(ruleType, flag);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 机型选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getProductOption")]
        public IActionResult GetProductOption()
        {
            try
            {
                // Takes no input. The service result is wrapped as is, and an exception falls
                // through to the generic failure after logging.
                var result = _optionService.GetProductOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 工单分类
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWoTypeOption")]
        public IActionResult GetWoTypeOption()
        {
            try
            {
                // Takes no parameters. As with the neighbouring lookups, the catch logs and lets
                // control reach the shared failure return.
                var result = _optionService.GetWoTypeOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 订单类型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getOrderTypeOption")]
        public IActionResult GetOrderTypeOption()
        {
            try
            {
                // The service result is returned without change; an empty list is still a Success.
                var result = _optionService.GetOrderTypeOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 客户选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getCustomerOption")]
        public IActionResult GetCustomerOption()
        {
            try
            {
                // Lookups like this one never produce Failure on empty data, only on an exception.
                var result = _optionService.GetCustomerOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// OrderData选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getOrderDataOption")]
        public IActionResult GetOrderDataOption()
        {
            try
            {
                // Passes no filter. The service alone decides which entries belong in this list.
                var result = _optionService.GetOrderDataOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 工单选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getOrderOption")]
        public IActionResult GetOrderOption()
        {
            try
            {
                // Passes no filter. An exception from GetOrderOption is logged and turned into the
                // generic message.
                var result = _optionService.GetOrderOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 制成
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getProcessOption")]
        public IActionResult GetProcessOption()
        {
            try
            {
                // Passes no filter. The payload is whatever GetProcessOption returns.
                var result = _optionService.GetProcessOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }
        /// <summary>
        /// 产线选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getLineOption")]
        public IActionResult GetLineOption()
        {
            try
            {
                // Passes null as the area code. A getLineByarea request without an areaCode query
                // value also binds null, so in that case both routes make the same service call.
                var result = _optionService.GetLineOption(null);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 产线下拉框
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getLineByarea")]
        public IActionResult GetLineList(string areaCode)
        {
            try
            {
                // areaCode comes from the query string and is forwarded unchecked to the same
                // service method used by getLineOption.
                var result = _optionService.GetLineOption(areaCode);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 制成
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getProcessesOptionByAreaCodeForQTime")]
        public IActionResult GetProcessesOptionByAreaCodeForQTime(string areaCode)
        {
            try
            {
                // areaCode is taken from the query string. Empty or missing values are left to the
                // service to handle.
                var result = _optionService.GetProcessesOptionByAreaCodeForQTime(areaCode);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 工单设置选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWoSettingOption")]
        public IActionResult GetWoSettingOption(string type)
        {
            try
            {
                // type is read from the query string. It is not checked here, so any value,
                // including null, reaches GetWoSettingOption.
                var result = _optionService.GetWoSettingOption(type);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");


        }

        /// <summary>
        /// 工单选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWoOption")]
        public IActionResult GetWoOption(string areaCode)
        {
            try
            {
                // areaCode selects the work orders in the service. Without it the service receives
                // null.
                var result = _optionService.GetWoOption(areaCode);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 数据来源选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getDfSourceOption")]
        public IActionResult GetDfSourceOption()
        {
            try
            {
                // Takes no input. The result is returned directly inside Success.
                var result = _optionService.GetDfSourceOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 料号类型选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getDfPartTypeOption")]
        public IActionResult GetDfPartTypeOption(string managerType)
        {
            try
            {
                // managerType comes from the query string and is passed through unchanged.
                var result = _optionService.GetDfPartTypeOption(managerType);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 机种选项
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getDfFamilyOption")]
        public IActionResult GetDfFamilyTypeOption()
        {
            try
            {
                // The route attribute, not the method name, defines the URL, so clients call
                // getDfFamilyOption to reach this action.
                var result = _optionService.GetDfFamilyOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// Uses the empty-string convention: a non-empty result is the error text. On success the
        /// response carries the FamilyCode the client sent, not a value produced by the service.
        /// </summary>
        [HttpPost]
        [Route("api/option/addDfFamily")]
        public IActionResult AddDfFamily(AddDfFamilyModel model)
        {
            try
            {
                var result = _optionService.AddDfFamily(model);
                if (!String.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(model.FamilyCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 机种删除
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/deleteDfFamily")]
        public IActionResult DeleteDfFamily(DelStringOptionModel model)
        {
            try
            {
                // The service result is wrapped in Success whatever it says. Only an exception
                // produces the failure text.
                var result = _optionService.DeleteDfFamily(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// flag is an int from the query. Missing yields 0, and a value such as 3000000000 that
        /// exceeds int range fails binding with 400.
        /// </summary>
        [HttpGet]
        [Route("api/option/getSourceGroupOption")]
        public IActionResult GetSourceGroupOption(int flag)
        {
            try
            {
                var result = _optionService.GetSourceGroupOption(flag);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }
        /// <summary>
        /// 附加码（来自老版本BarcodeAttribute）
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getCodeOption")]
        public IActionResult GetCodeOption()
        {
            // This action has no try/catch. An exception from GetCodeOption is therefore not
            // logged by this controller and propagates to the ASP.NET Core pipeline.
            var result = _optionService.GetCodeOption();
            return Success(result);
        }

        [HttpGet]
        [Route("api/option/getShiftTypeOption")]
        public IActionResult GetShiftTypeOption(int flag)
        {
            try
            {
                // flag binds from the query as an int. Omitting it sends 0 to the service.
                var result = _optionService.GetShiftTypeOption(flag);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 获取班次和时间
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getClassTime")]
        public IActionResult GetClassTime()
        {
            try
            {
                // Takes no input. The returned shift and time data is wrapped as is.
                var result = _optionService.GetClassTime();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 首页菜单
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getMenuOption")]
        public IActionResult GetMenuOption()
        {
            try
            {
                // Takes no parameters. The menu data from the service is returned directly.
                var result = _optionService.GetMenuOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        [HttpGet]
        [Route("api/option/getWorkStationOption")]
        public IActionResult GetWorkStationOption()
        {
            try
            {
                // This is the parameterless form of GetWorkStationOption. The overload with
                // areaCode below has the same action name but is reached through the
                // getWorkStation route.
                var result = _optionService.GetWorkStationOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 站点选项
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWorkStationOptionbystation")]
        public IActionResult GetWorkStationOptionAll(string station)
        {
            try
            {
                // station is read from the query string and forwarded unchecked.
                var result = _optionService.GetWorkStationOptionAll(station);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 站点选项
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWorkStation")]
        public IActionResult GetWorkStationOption([FromQuery] string areaCode)
        {
            try
            {
                // The FromQuery attribute only makes explicit the query-string binding that
                // ApiController would infer for a string parameter.
                var result = _optionService.GetWorkStationOption(areaCode);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 站点选项
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="processCode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWorkStationByAreaAndProcess")]
        public IActionResult GetWorkStationByAreaAndProcess([FromQuery] string areaCode, [FromQuery] string processCode)
        {
            try
            {
                // The GET and POST actions share one route template, so the HTTP method alone
                // selects which overload handles a request.
                var result = _optionService.GetWorkStationByAreaAndProcess(areaCode, processCode);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }
        /// <summary>
        /// isDg is read from the query string even on this POST, not from the body. If it is absent
        /// it binds as false.
        /// </summary>
        [HttpPost]
        [Route("api/option/getWorkStationByAreaAndProcess")]
        public IActionResult GetWorkStationByAreaAndProcess([FromQuery] string areaCode, [FromQuery] string processCode, [FromQuery] bool isDg)
        {
            try
            {
                // Forwards the extra isDg flag to the three-argument service overload.
                var result = _optionService.GetWorkStationByAreaAndProcess(areaCode, processCode, isDg);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// Returns the area's workstations whose process_code number, read after the first
        /// character, equals the number after the first character of siteCode.
        /// </summary>
        [HttpGet]
        [Route("api/option/getBeforeWorkStation")]
        public IActionResult GetBeforeWorkStation([FromQuery] string siteCode, string areaCode)
        {
            try
            {
                // The pattern accepts an optional minus sign, digits, dots, then up to three
                // digits. It also matches an empty string or a suffix such as "1.5", and those
                // fail to parse and map to 99999 below.
                Regex rg = new Regex(@"^(-?[0-9]*[.]*[0-9]{0,3})$");
                // The area's workstations are loaded first, and the site filter is then applied in
                // memory.
                var result = _optionService.GetWorkStationOption(areaCode);
                // When siteCode is null or empty, nothing is returned from the try block. The
                // request falls through to the generic failure, the same answer an exception
                // gives.
                if (!string.IsNullOrEmpty(siteCode))
                {
                    // Drops the first character before parsing, so "S12" gives 12. A one-character
                    // siteCode leaves an empty string, and a non-numeric remainder like "SAB"
                    // throws FormatException. Both are caught and logged.
                    var num = int.Parse(siteCode.Substring(1));

                    // Worked case with num = 12: "P12" yields 12 and is kept, and "P7" yields 7
                    // and is dropped. "P" passes the length test, but its empty remainder fails
                    // TryParse and maps to 99999. ToList runs the filter inside the try, so any
                    // exception it raises is still caught.
                    var list = result.Where(item => num == (item.process_code?.Length > 0 && rg.IsMatch(item.process_code.Substring(1)) && int.TryParse(item.process_code.Substring(1), out var code) ? code : 99999)).ToList();
                    return Success(list);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 工单属性
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWoAttributeOption")]
        public IActionResult GetWoAttributeOption(string req)
        {
            try
            {
                // req comes from the query string and is forwarded unchanged to
                // GetWoAttributeOption.
                var result = _optionService.GetWoAttributeOption(req);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        [HttpPost]
        [Route("api/option/addWoAttributeOption")]
        public IActionResult AddWoAttributeOption(AddWoAttributeOptionModel model)
        {
            // Uses the same integer-string convention as AddOptionReturnId. A result that parses
            // as int is success and becomes the response data, and other text becomes the failure
            // message.
            try
            {
                var result = _optionService.AddWoAttributeOption(model);
                int i = 0;
                if (!int.TryParse(result, out i))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(result);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 新版本工单属性 新建
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/addRuleAttributeOption")]
        public IActionResult AddRuleAttributeOption(AddRuleAttributeOptionModel model)
        {
            try
            {
                // UserName is inherited from BaseController and is passed to the service as the
                // creating user of the new rule attribute.
                var createUser = UserName;

                var result = _optionService.AddRuleAttributeOption(model, createUser);
                int i = 0;
                // As with the other add actions, "57" counts as success, while null, message text
                // or an out-of-range number is returned as Failure.
                if (!int.TryParse(result, out i))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(result);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }




        /// <summary>
        /// Uses the empty-string convention: null or empty means the update succeeded. The response
        /// then echoes the request model rather than re-reading stored data.
        /// </summary>
        [HttpPost]
        [Route("api/option/updateWoAttributeOption")]
        public IActionResult UpdateWoAttributeOption(OperateWoAttributeOptionModel model)
        {
            try
            {
                var result = _optionService.UpdateWoAttributeOption(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(model);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        [HttpPost]
        [Route("api/option/deleteWoAttributeOption")]
        public IActionResult DeleteWoAttributeOption(DeleteWoAttributeOptionModel model)
        {
            try
            {
                // A non-empty string is the reason the delete was refused. On success the
                // submitted model is echoed back.
                var result = _optionService.DeleteWoAttributeOption(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(model);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 选项内容查询
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/getSourcePageList")]
        public IActionResult GetSourcePageList(GetSourcePageModel model)
        {
            try
            {
                // Paging and filter values travel in the body model. The controller does no paging
                // of its own and returns the service result unchanged.
                var result = _optionService.GetSourcePageList(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 机种信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/getDfFamilyPageList")]
        public IActionResult GetDfFamilyPageList(GetDfFamilyPageModel model)
        {
            try
            {
                // The paged family result is returned exactly as the service produces it.
                var result = _optionService.GetDfFamilyPageList(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 料号参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/getMasterPartPageList")]
        public IActionResult GetMasterPartPageList(GetMasterPartPageModel model)
        {
            try
            {
                // Paging input comes from the JSON body. Exceptions are logged and answered with
                // the generic message.
                var result = _optionService.GetMasterPartPageList(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 机型系列
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/getProductPageList")]
        public IActionResult GetProductPageList(GetProductPageModel model)
        {
            try
            {
                // Like the other page lists, this relies entirely on the service for filtering and
                // paging.
                var result = _optionService.GetProductPageList(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 工单管理
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/getOrderPageList")]
        public IActionResult GetOrderPageList(GetOrderPageModel model)
        {
            try
            {
                // The body model carries the page request, and the result goes back inside
                // Success.
                var result = _optionService.GetOrderPageList(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 客户信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/getCustomerPageList")]
        public IActionResult GetCustomerPageList(GetCustomerPage model)
        {
            try
            {
                // GetCustomerPage binds from the request body because it is a complex type.
                var result = _optionService.GetCustomerPageList(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 规则配置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/getCodeRulePageList")]
        public IActionResult GetCodeRulePageList(GetCodeRulePage model)
        {
            try
            {
                // The service builds the page of code rules. The controller only wraps it.
                var result = _optionService.GetCodeRulePageList(model);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 出站作业-特殊异常选项
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/getSpecialData")]
        public IActionResult GetSpecialData()
        {
            try
            {
                // Union yields the SpecialGrade options followed by the SpecialStatus options not
                // already yielded, compared with the element type's default equality. It runs
                // deferred, when the sequence is enumerated.
                var result = _optionService.GetSourceOption("SpecialGrade").Union(_optionService.GetSourceOption("SpecialStatus"));
                return Success(new { data = result });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "【api/option/GetOption】" + ex.Message + "--" + ex.StackTrace);
                // Unlike the other handlers, this one passes the exception object to Failure along
                // with the message.
                return Failure("获取数据异常", ex);
            }
        }

        /// <summary>
        /// 混合包装设置选项
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/mixedPacketSetting")]
        public IActionResult GetmixedPacketSetting(GetFixedPack mode)
        {
            try
            {
                // mode is dereferenced directly. A null model throws NullReferenceException, which
                // the catch turns into the generic failure.
                var res = _optionService.GetFixPackSetting(mode.type, mode.workOrder);
                return Success(res);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // This catch returns itself, so no code follows the try/catch in this action.
                return Failure("操作异常");
            }

        }

        /// <summary>
        /// 产品属性
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getPrdAttributeOption")]
        public IActionResult GetPrdAttributeOption()
        {
            try
            {
                // Takes no input. The attribute definitions from the service are returned
                // unchanged.
                var result = _optionService.getPrdAttributeOption();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// A result that Apewer's IsEmpty judges empty means success. The Success payload is then
        /// that empty result, not a new id.
        /// </summary>
        [HttpPost]
        [Route("api/option/addPrdAttributeOption")]
        public IActionResult AddPrdAttributeOption(AddWoAttributeOptionModel model)
        {
            try
            {
                var result = _optionService.AddPrdAttributeOption(model);
                if (!result.IsEmpty())
                {
                    return Failure(result);
                }
                else
                {
                    return Success(result);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        [HttpPost]
        [Route("api/option/updatePrdAttributeOption")]
        public IActionResult UpdatePrdAttributeOption(OperateWoAttributeOptionModel model)
        {
            try
            {
                // Uses the empty-string convention: any text is the failure reason, and on success
                // the request model is echoed back.
                var result = _optionService.UpdatePrdAttributeOption(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(model);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        [HttpPost]
        [Route("api/option/deletePrdAttributeOption")]
        public IActionResult DeletePrdAttributeOption(DeleteWoAttributeOptionModel model)
        {
            try
            {
                // Same rule as the update: a non-empty result is the error, and otherwise the
                // submitted model returns as data.
                var result = _optionService.DeletePrdAttributeOption(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(model);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }



        [HttpGet]
        [Route("api/option/getPrdAttributeData")]
        public IActionResult GetPrdAttributeData(string productcode)
        {
            try
            {
                // productcode comes from the query string and is not checked, unlike
                // getJointPrdData below.
                var result = _optionService.GetPrdAttributeData(productcode);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }
        #endregion


        #region 电芯附属属性
        /// <summary>
        /// 获取联料号
        /// </summary>
        /// <param name="productcode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getJointPrdData")]
        public IActionResult getJointPrdData(string productcode)
        {
            try
            {
                // A product code is required. A null or empty value is refused before the service
                // is queried.
                if (String.IsNullOrEmpty(productcode))
                    return Failure("获取产品编码失败");
                var result = _optionService.GetJointPrdData(productcode);
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 产品联料添加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/addJointPrdData")]
        public IActionResult addJointPrdData(jointPrdModel model)
        {
            try
            {
                // model.joint_product must be non-empty. A null model would throw on this read and
                // be reported through the catch below.
                if (string.IsNullOrEmpty(model.joint_product))
                    return Failure("获取产品编码失败");
                var result = _optionService.AddJointPrdData(model);
                // On success the response carries no data. Any text from the service is treated as
                // the failure message.
                if (result.IsEmpty())
                {
                    return Success();
                }
                else
                {
                    return Failure(result);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }

        /// <summary>
        /// 删除 联料
        /// </summary>
        /// <param name="joint_product"></param>
        /// <param name="creater"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/deleteJointPrdData")]
        public IActionResult deleteJointPrdData(string joint_product, string creater)
        {
            try
            {
                // This delete runs on a GET with query values. Only joint_product is checked, and
                // creater is forwarded as given, possibly null.
                if (string.IsNullOrEmpty(joint_product))
                    return Failure("获取产品编码失败");
                var result = _optionService.DeleteJointPrdData(joint_product, creater);

                if (result.IsEmpty())
                {
                    return Success();
                }
                else
                {
                    return Failure(result);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }
        #endregion 

        /// <summary>
        /// 电芯属性窗口
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/savePrdAttrData")]
        public IActionResult SavePrdAttrData(AddPrdAttributeDataModel model)
        {
            try
            {
                // Id chooses the operation: an empty Id goes to AddPrdAttData and any other Id to
                // UpdatePrdAttrData. Both branches treat an empty result as success.
                if (model.Id.IsEmpty())
                {
                    var result = _optionService.AddPrdAttData(model);
                    if (!result.IsEmpty())
                    {
                        return Failure(result);
                    }
                    else
                    {
                        return Success(result);
                    }
                }
                else
                {
                    var result = _optionService.UpdatePrdAttrData(model);
                    if (!result.IsEmpty())
                    {
                        return Failure(result);
                    }
                    else
                    {
                        return Success(result);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }


        [HttpPost]
        [Route("api/option/AddSourceGroup")]
        public IActionResult AddSourceGroup(AddWoAttributeOptionModel model)
        {
            try
            {
                // Takes the same AddWoAttributeOptionModel as the attribute actions. A result
                // judged empty by IsEmpty means success.
                var result = _optionService.AddSourceGroup(model);
                if (!result.IsEmpty())
                {
                    return Failure(result);
                }
                else
                {
                    return Success(result);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure("操作异常");
        }
    }
}
