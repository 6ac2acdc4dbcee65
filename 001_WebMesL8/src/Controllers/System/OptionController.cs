/*
 * Serves the api/option endpoints for dropdown option lists, paged lookup tables, and add, update
 * and delete operations. Each action delegates to IOptionService and wraps the result with
 * BaseController's Success or Failure. No action here catches exceptions, so an error from the
 * service or from parsing propagates to the ASP.NET Core pipeline instead of being logged by the
 * controller. Write results come back as strings. Some actions treat an integer string as success,
 * others an empty string, and any other text is passed back as the failure message.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Apewer;
using Apewer.Source;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Application.Services.IService.ISystem;

namespace WebMes_L8.Controllers.System
{
    /// <summary>
    /// 基础下拉控制器
    /// </summary>
    [ApiController]
    public class OptionController : BaseController
    {
        private readonly ILogger<OptionController> _logger;
        /// <summary>
        /// The service is the only data source. Each action just turns its result into a response.
        /// </summary>
        private readonly IOptionService _optionService;

        /// <summary>
        /// ASP.NET Core dependency injection supplies both dependencies when it creates the
        /// controller for a request. Neither is null-checked.
        /// </summary>
        public OptionController(ILogger<OptionController> logger, IOptionService optionService)
        {
            _logger = logger;
            _optionService = optionService;
        }

        /// <summary>
        /// 获取基础代码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/GetOption")]
        public IActionResult GetOption(GetSourceModel model)
        {
            // The service output is wrapped under a list property of an anonymous object, while
            // most other actions pass the service result directly.
            var output = _optionService.GetSourceList(model);
            return Success(new
            {
                list = output
            });
        }


        /// <summary>
        /// 获取基础代码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/AddOptionReturnId")]
        public IActionResult AddOptionReturnId(AddOptionModel model)
        {
            // Only empty strings are rejected. A null GroupName or GroupDesc passes this check and
            // reaches the service.
            if (model.GroupName == "" || model.GroupDesc == "")
            {
                // The message is produced by Lang.Line2 from the numeric key and the Chinese text
                // given here.
                return Failure(Lang.Line2(132600, "组名不能为空"));
            }
            df_source option = new df_source();
            option.source_group_name = model.GroupName;
            option.source_group_desc = model.GroupDesc;
            option.source_desc = model.SourceDesc;
            option.source_value = model.SourceValue;
            option.snd_group = "";
            option.active_flag = (byte)model.Flag;

            var output = _optionService.Search(model);
            int temp = 0;
            // An integer string like "57" is success and is returned as is. Any other string,
            // including null or a number beyond int range such as "3000000000", becomes the
            // failure message.
            if (!int.TryParse(output, out temp))
            {
                return Failure(output);
            }
            return Success(output);
        }



        /// <summary>
        /// 删除基础代码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/DelOption")]
        public IActionResult DelOption(DelOptionModel model)
        {
            // Whatever the service returns is wrapped in Success. Only an exception, which
            // propagates uncaught, prevents a normal response.
            var output = _optionService.DelOptionsWithCheck(model);
            return Success(output);
        }


        /// <summary>
        /// 获取基础代码
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getOptionByGroup")]
        public IActionResult GetOptionByGroup(string groupName)
        {
            // groupName binds from the query string. When absent it reaches the service as null.
            var output = _optionService.GetSourceOption(groupName);
            return Success(output);
        }

        /// <summary>
        /// 删除单位
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/DelOptionUom")]
        public IActionResult DelOptionUom(DelOptionModel model)
        {
            // The result of the material check goes back as Success whatever it contains.
            var output = _optionService.DelOptionsWithCheckMaterial(model);
            return Success(output);
        }

        /// <summary>
        /// 删除工序类型
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/DelOptionProcessType")]
        public IActionResult DelOptionProcessType(DelOptionModel model)
        {
            // Same as the other deletes: the outcome is in the payload, not in the response's
            // success state.
            var output = _optionService.DelProcessType(model);
            return Success(output);
        }

        /// <summary>
        /// 获取物料下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getMasterPartOption")]
        public IActionResult GetMasterPartOption(string partType)
        {
            // partType is forwarded unchecked, so a missing query value is sent as null.
            var output = _optionService.GetMasterPartOption(partType);
            return Success(output);
        }


        /// <summary>
        /// 获取工序群下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getProcessGroupOption")]
        public IActionResult GetProcessGroupOption()
        {
            var output = _optionService.GetProcessGroupOption();
            return Success(output);
        }

        /// <summary>
        /// 获取区域下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getAreaOption")]
        public IActionResult GetAreaOption()
        {
            var output = _optionService.GetAreaOption();
            return Success(output);
        }


        /// <summary>
        /// 获取条码规则下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getCodeRuleOption")]
        public IActionResult GetCodeRuleOption(string ruleType)
        {
            // ruleType comes from the query string without validation.
            var output = _optionService.GetCodeRuleOption(ruleType);
            return Success(output);
        }

        /// <summary>
        /// 获取条码规则下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getCodeRuleOptionByFlag")]
        public IActionResult GetCodeRuleOptionByFlag(string ruleType, long flag)
        {
            // flag is a long from the query. If omitted it becomes 0, and a non-numeric value is
            // answered with 400 before this code runs.
            var output = _optionService.GetCodeRuleOptionByFlag(ruleType, flag);
            return Success(output);
        }

        /// <summary>
        /// 获取产品型号下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getProductOption")]
        public IActionResult GetProductOption()
        {
            var output = _optionService.GetProductOption();
            return Success(output);
        }

        /// <summary>
        /// 获取工单类型下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWoTypeOption")]
        public IActionResult GetWoTypeOption()
        {
            var output = _optionService.GetWoTypeOption();
            return Success(output);
        }

        /// <summary>
        /// 获取订单类型下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getOrderTypeOption")]
        public IActionResult GetOrderTypeOption()
        {
            var output = _optionService.GetOrderTypeOption();
            return Success(output);
        }

        /// <summary>
        /// 获取客户下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getCustomerOption")]
        public IActionResult GetCustomerOption()
        {
            var output = _optionService.GetCustomerOption();
            return Success(output);
        }

        /// <summary>
        /// 获取订单下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getOrderDataOption")]
        public IActionResult GetOrderDataOption()
        {
            var output = _optionService.GetOrderDataOption();
            return Success(output);
        }

        /// <summary>
        /// 获取订单下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getOrderOption")]
        public IActionResult GetOrderOption()
        {
            var output = _optionService.GetOrderOption();
            return Success(output);
        }

        /// <summary>
        /// 获取工序下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getProcessOption")]
        public IActionResult GetProcessOption()
        {
            var output = _optionService.GetProcessOption();
            return Success(output);
        }

        /// <summary>
        /// 获取生产线下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getLineOption")]
        public IActionResult GetLineOption()
        {
            // Passes null as the area. getLineByarea without an areaCode query value binds null
            // too, so both routes then make the same call.
            var output = _optionService.GetLineOption(null);
            return Success(output);
        }

        /// <summary>
        /// 获取生产线下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getLineByarea")]
        public IActionResult GetLineList(string areaCode)
        {
            var output = _optionService.GetLineOption(areaCode);
            return Success(output);
        }


        /// <summary>
        /// 根据区域代码获取工序下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getProcessesOptionByAreaCodeForQTime")]
        public IActionResult GetProcessesOptionByAreaCodeForQTime(string areaCode)
        {
            // areaCode from the query goes straight to the service. Empty handling is left to it.
            var output = _optionService.GetProcessesOptionByAreaCodeForQTime(areaCode);
            return Success(output);
        }

        /// <summary>
        /// 获取工单配置下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWoSettingOption")]
        public IActionResult GetWoSettingOption(string type)
        {
            // type binds from the query string and is not checked here.
            var output = _optionService.GetWoSettingOption(type);
            return Success(output);
        }

        /// <summary>
        /// 获取工单下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWoOption")]
        public IActionResult GetWoOption(string areaCode)
        {
            var output = _optionService.GetWoOption(areaCode);
            return Success(output);
        }


        [HttpGet]
        [Route("api/option/getDfSourceOption")]
        public IActionResult GetDfSourceOption()
        {
            var output = _optionService.GetDfSourceOption();
            return Success(output);
        }

        [HttpGet]
        [Route("api/option/getDfPartTypeOption")]
        public IActionResult GetDfPartTypeOption(string managerType)
        {
            var output = _optionService.GetDfPartTypeOption(managerType);
            return Success(output);
        }
        [HttpGet]
        [Route("api/option/getDfFamilyOption")]
        public IActionResult GetDfFamilyTypeOption()
        {
            // The route attribute defines the URL, so clients call getDfFamilyOption even though
            // the method name differs.
            var output = _optionService.GetDfFamilyOption();
            return Success(output);
        }

        /// <summary>
        /// 新增家族
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/addDfFamily")]
        public IActionResult AddDfFamily(AddDfFamilyModel model)
        {
            var output = _optionService.AddDfFamily(model);
            // Uses the empty-string convention: non-empty text is the error. On success the
            // response holds the FamilyCode from the request, not a service value.
            if (!string.IsNullOrEmpty(output))
            {
                return Failure(output);
            }
            return Success(model.FamilyCode);
        }

        /// <summary>
        /// 删除家族
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/deleteDfFamily")]
        public IActionResult DeleteDfFamily(DelStringOptionModel model)
        {
            // The service result goes back as Success unconditionally.
            var output = _optionService.DeleteDfFamily(model);
            return Success(output);
        }

        /// <summary>
        /// 获取数据项下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getSourceGroupOption")]
        public IActionResult GetSourceGroupOption(int flag)
        {
            // flag is an int from the query. Missing yields 0, and an out-of-int-range value fails
            // binding with 400.
            var output = _optionService.GetSourceGroupOption(flag);
            return Success(output);
        }

        /// <summary>
        /// 获取code下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getCodeOption")]
        public IActionResult GetCodeOption()
        {
            var output = _optionService.GetCodeOption();
            return Success(output);
        }

        [HttpGet]
        [Route("api/option/getShiftTypeOption")]
        public IActionResult GetShiftTypeOption(int flag)
        {
            // An omitted flag query value reaches the service as 0.
            var output = _optionService.GetShiftTypeOption(flag);
            return Success(output);
        }

        [HttpGet]
        [Route("api/option/getClassTime")]
        public IActionResult GetClassTime()
        {
            var output = _optionService.GetClassTime();
            return Success(output);
        }

        /// <summary>
        /// 获取模块下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getMenuOption")]
        public IActionResult GetMenuOption()
        {
            var output = _optionService.GetMenuOption();
            return Success(output);
        }

        [HttpGet]
        [Route("api/option/getWorkStationOption")]
        public IActionResult GetWorkStationOption()
        {
            var output = _optionService.GetWorkStationOption();
            return Success(output);
        }


        [HttpGet]
        [Route("api/option/getWorkStationOptionbystation")]
        public IActionResult GetWorkStationOptionAll(string station)
        {
            var output = _optionService.GetWorkStationOptionAll(station);
            return Success(output);
        }


        [HttpGet]
        [Route("api/option/getWorkStation")]
        public IActionResult GetWorkStationOption([FromQuery]string areaCode)
        {
            // FromQuery only states the binding source that ApiController would infer for this
            // string anyway.
            var output = _optionService.GetWorkStationOption(areaCode);
            return Success(output);
        }


        /// <summary>
        /// The GET action and the POST action below share this route, so the HTTP method alone
        /// picks the overload.
        /// </summary>
        [HttpGet]
        [Route("api/option/getWorkStationByAreaAndProcess")]
        public IActionResult GetWorkStationByAreaAndProcess([FromQuery]string areaCode, [FromQuery]string processCode)
        {
            var output = _optionService.GetWorkStationByAreaAndProcess(areaCode, processCode);
            return Success(output);
        }

        /// <summary>
        /// isDg is read from the query string even though this is a POST. An absent value binds as
        /// false.
        /// </summary>
        [HttpPost]
        [Route("api/option/getWorkStationByAreaAndProcess")]
        public IActionResult GetWorkStationByAreaAndProcess([FromQuery]string areaCode, [FromQuery]string processCode,[FromQuery]bool isDg)
        {
            var output = _optionService.GetWorkStationByAreaAndProcess(areaCode, processCode,isDg);
            return Success(output);
        }

        [HttpGet]
        [Route("api/option/getBeforeWorkStation")]
        public IActionResult GetBeforeWorkStation([FromQuery]string siteCode,string areaCode)
        {
            Regex isNumberic = new Regex("^(-?[0-9]*[.]*[0-9]{0,3})$");
            // The area's workstations are fetched before siteCode is checked, so this call runs
            // even when siteCode is empty.
            var workstationList = _optionService.GetWorkStationOption(areaCode);
            if (!String.IsNullOrEmpty(siteCode))
            {
                // Drops the leading character of siteCode, so "S12" yields 12. int.Parse throws on
                // an empty or non-numeric remainder such as "S" or "SAB", and with no try/catch
                // that exception leaves the action.
                int id = int.Parse(siteCode.Substring(1));
                // Each workstation's process_code is compared by its number after the first
                // character, so a process_code of "P12" matches id 12. A code whose remainder
                // fails the pattern is mapped to 99999 so it never matches an ordinary site
                // number, although a site number of 99999 would match all of those rows. A
                // process_code that is null or empty maps to 99999 too.
                var output = workstationList.Where(item => id == (item.process_code?.Length > 0 && isNumberic.IsMatch(item.process_code.Substring(1)) && int.TryParse(item.process_code.Substring(1), out int code) ? code : 99999));
                // Where is lazy, so the filter, regex checks included, runs only when the returned
                // sequence is enumerated, after this method has returned.
                return Success(output);
            }
            else
            {
                // A null or empty siteCode produces a Failure without any message.
                return Failure();
            }
        }

        /// <summary>
        /// 获取工单属性下拉
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getWoAttributeOption")]
        public IActionResult GetWoAttributeOption(string req)
        {
            // req from the query is forwarded unchanged.
            var output = _optionService.GetWoAttributeOption(req);
            return Success(output);
        }
        /// <summary>
        /// 添加工单属性
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/addWoAttributeOption")]
        public IActionResult AddWoAttributeOption(AddWoAttributeOptionModel model)
        {
            var output = _optionService.AddWoAttributeOption(model);
            int temp;
            // Integer-string convention: "57" is success and becomes the response data, and any
            // other text, including null, is the failure message.
            if(!int.TryParse(output,out temp))
            {
                return Failure(output);
            }
            return Success(output);
        }


        [HttpPost]
        [Route("api/option/addRuleAttributeOption")]
        public IActionResult AddRuleAttributeOption(AddRuleAttributeOptionModel model)
        {   
         
            // This local shadows the inherited UserName. this.UserName still reads the
            // BaseController member, and its value goes to the service as the creating user.
            string UserName = this.UserName;
            var output = _optionService.AddRuleAttributeOption(model, UserName);
            int temp;
            if (!int.TryParse(output, out temp))
            {
                return Failure(output);
            }
            return Success(output);
        }

        /// <summary>
        /// 更新工单属性
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/updateWoAttributeOption")]
        public IActionResult UpdateWoAttributeOption(OperateWoAttributeOptionModel model)
        {
            var output = _optionService.UpdateWoAttributeOption(model);
            // Uses the empty-string convention. On success the request model is echoed back
            // instead of re-read data.
            if(!String.IsNullOrEmpty(output))
            {
                return Failure(output);
            }
            return Success(model);
        }


        /// <summary>
        /// 删除工单属性
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/deleteWoAttributeOption")]
        public IActionResult DeleteWoAttributeOption(DeleteWoAttributeOptionModel model)
        {
            var output = _optionService.DeleteWoAttributeOption(model);
            // A non-empty string is the refusal reason. Otherwise the submitted model returns as
            // the payload.
            if (!String.IsNullOrEmpty(output))
            {
                return Failure(output);
            }
            return Success(model);
        }

        [HttpPost]
        [Route("api/option/getSourcePageList")]
        public IActionResult GetSourcePageList(GetSourcePageModel model)
        {
            // Paging and filters travel in the body model. The controller does no paging itself.
            var output = _optionService.GetSourcePageList(model);
            return Success(output);
        }

        [HttpPost]
        [Route("api/option/getDfFamilyPageList")]
        public IActionResult GetDfFamilyPageList(GetDfFamilyPageModel model)
        {
            var output = _optionService.GetDfFamilyPageList(model);
            return Success(output);
        }

        [HttpPost]
        [Route("api/option/getMasterPartPageList")]
        public IActionResult GetMasterPartPageList(GetMasterPartPageModel model)
        {
            var output = _optionService.GetMasterPartPageList(model);
            return Success(output);
        }


        [HttpPost]
        [Route("api/option/getProductPageList")]
        public IActionResult GetProductPageList(GetProductPageModel model)
        {
            var output = _optionService.GetProductPageList(model);
            return Success(output);
        }

        [HttpPost]
        [Route("api/option/getOrderPageList")]
        public IActionResult GetOrderPageList(GetOrderPageModel model)
        {
            var output = _optionService.GetOrderPageList(model);
            return Success(output);
        }

        [HttpPost]
        [Route("api/option/getCustomerPageList")]
        public IActionResult GetCustomerPageList(GetCustomerPage model)
        {
            var output = _optionService.GetCustomerPageList(model);
            return Success(output);
        }

        [HttpPost]
        [Route("api/option/getCodeRulePageList")]
        public IActionResult GetCodeRulePageList(GetCodeRulePage model)
        {
            var output = _optionService.GetCodeRulePageList(model);
            return Success(output);
        }

        [HttpPost]
        [Route("api/option/getSpecialData")]
        public IActionResult GetSpecialData()
        {
            // Union yields the SpecialGrade options, then the SpecialStatus options not already
            // yielded by the element type's default equality. The merge is deferred until
            // enumeration.
            var output = _optionService.GetSourceOption("SpecialGrade").Union(_optionService.GetSourceOption("SpecialStatus"));
            return Success(new
            {
                list = output
            });
        }
        /// <summary>
        /// 获取混合包装规则
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/mixedPacketSetting")]
        public IActionResult GetmixedPacketSetting(GetFixedPack mode)
        {
            // mode is dereferenced directly, so a null model throws NullReferenceException out of
            // the action.
            var result = _optionService.GetFixPackSetting(mode.type, mode.workOrder);
            return Success(result);
        }
        /// <summary>
        /// 获取产品属性定义
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getPrdAttributeOption")]
        public IActionResult GetPrdAttributeOption()
        {
            var output = _optionService.getPrdAttributeOption();
            return Success(output);
        }
        /// <summary>
        /// 新增产品属性定义
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/addPrdAttributeOption")]
        public IActionResult AddPrdAttributeOption(AddWoAttributeOptionModel model)
        {
            var output = _optionService.AddPrdAttributeOption(model);
            // A result that Apewer's IsEmpty judges empty is success. The payload is then that
            // empty result, not an id.
            if(!output.IsEmpty())
            {
                return Failure(output);
            }
            return Success(output);
        }
        /// <summary>
        /// 编辑产品属性定义
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/updatePrdAttributeOption")]
        public IActionResult UpdatePrdAttributeOption(OperateWoAttributeOptionModel model)
        {
            var output = _optionService.UpdatePrdAttributeOption(model);
            // Uses the empty-string convention. The request model is echoed back on success.
            if(!string.IsNullOrEmpty(output))
            {
                return Failure(output);
            }
            return Success(model);
        }
        /// <summary>
        /// 删除产品属性定义
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/deletePrdAttributeOption")]
        public IActionResult DeletePrdAttributeOption(DeleteWoAttributeOptionModel model)
        {
            var output = _optionService.DeletePrdAttributeOption(model);
            // Non-empty text is the failure reason. Otherwise the model returns unchanged.
            if (!string.IsNullOrEmpty(output))
            {
                return Failure(output);
            }
            return Success(model);
        }
        /// <summary>
        /// 获取产品属性
        /// </summary>
        /// <param name="productcode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getPrdAttributeData")]
        public IActionResult GetPrdAttributeData(string productcode)
        {
            // productcode is not checked here, unlike the joint-product actions below.
            var output = _optionService.GetPrdAttributeData(productcode);
            return Success(output);
        }
        /// <summary>
        /// 获取副产品数据
        /// </summary>
        /// <param name="productcode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/getJointPrdData")]
        public IActionResult getJointPrdData(string productcode)
        {
            if(string.IsNullOrEmpty(productcode))
            {
                // The same Lang.Line2 key and text serve all three joint-product guards.
                return Failure(Lang.Line2(21166, "获取产品编码失败"));
            }
            var output = _optionService.GetJointPrdData(productcode);
            return Success(output);
        }
        /// <summary>
        /// 新增副产品数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/addJointPrdData")]
        public IActionResult addJointPrdData(jointPrdModel model)
        {
            // A null model would throw here, before any service call.
            if (string.IsNullOrEmpty(model.joint_product))
            {
                return Failure(Lang.Line2(21166, "获取产品编码失败"));
            }
            var output = _optionService.AddJointPrdData(model);
            // On success the response carries no data. Any text from the service is returned as
            // the failure message.
            if(output.IsEmpty())
            {
                return Success();
            }
            return Failure(output);
        }
        /// <summary>
        /// 删除副产品数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/option/deleteJointPrdData")]
        public IActionResult deleteJointPrdData(string joint_product,string creater)
        {
            if (string.IsNullOrEmpty(joint_product))
            {
                return Failure(Lang.Line2(21166, "获取产品编码失败"));
            }
            // This delete runs on a GET. Only joint_product is checked, and creater is forwarded
            // as given, possibly null.
            var output = _optionService.DeleteJointPrdData(joint_product,creater);
            if (output.IsEmpty())
            {
                return Success();
            }
            return Failure(output);
        }
        /// <summary>
        /// 保存产品属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/savePrdAttrData")]
        public IActionResult SavePrdAttrData(AddPrdAttributeDataModel model)
        {
            // An empty Id routes to AddPrdAttData and any other Id to UpdatePrdAttrData. Both
            // treat an empty result as success.
            if(model.Id.IsEmpty())
            {
                var output = _optionService.AddPrdAttData(model);
                if(!output.IsEmpty())
                {
                    return Failure(output);
                }
                return Success(output);
                
            }
            else
            {
                var output = _optionService.UpdatePrdAttrData(model);
                if (!output.IsEmpty())
                {
                    return Failure(output);
                }

                return Success(output);
            }
        }


        /// <summary>
        /// 新增条目组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/option/AddSourceGroup")]
        public IActionResult AddSourceGroup(AddWoAttributeOptionModel model)
        {
            // Takes the same model type as the attribute adds. A result judged empty by IsEmpty
            // means success.
            var output = _optionService.AddSourceGroup(model);
            if (!output.IsEmpty())
            {
                return Failure(output);
            }
            return Success(output);
        }
    }
}
