/*
 * Exposes the HTTP endpoints for work-order configuration: setting lists, packing conditions,
 * code-rule details, transfer work-order records, nameplate power grades, templates and models,
 * and per-work-order process distribution. Each action hands its input to IWorkOrderSettingService
 * and wraps the outcome with the base controller's Success or Failure. Two rule-detail actions
 * first look up an area through IOptionService, and one of them also loads the work order through
 * ICreateWorkOrderService. Actions that write data copy the current UserName onto the model before
 * the service call. Most service methods report problems by returning a message string, where a
 * non-empty value means failure. The controller shares no state between requests beyond the
 * injected services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Application.Services;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using MediatR;
using AutoMapper.Configuration.Conventions;
using WebMes_L8.Core;


namespace WebMes_L8.Controllers.WorkOrder
{
    /// <summary>
    /// With ApiController, complex parameters such as the model classes bind from the request body
    /// and plain strings or ints bind from the query string. An invalid model state is answered
    /// with an automatic 400 before the action body runs. The class has no route prefix, so every
    /// action declares its full route.
    /// </summary>
    [ApiController]
    public class WorkOrderSettingController : BaseController
    {
        /// <summary>
        /// Every catch block uses this logger to record the exception with its message and stack
        /// trace before a generic failure is returned.
        /// </summary>
        private readonly ILogger<WorkOrderSettingController> _logger;
        /// <summary>
        /// Main service; every action in this controller calls into it.
        /// </summary>
        private readonly IWorkOrderSettingService _workOrderSettingService;
        /// <summary>
        /// Only used to fetch the area option list, which both area-aware GetRuleDetail overloads
        /// search by area code.
        /// </summary>
        private readonly IOptionService _optionService;
        /// <summary>
        /// Only used by getRuleDetailNew, to load the work order whose area code and record feed
        /// the rule lookup.
        /// </summary>
        private readonly ICreateWorkOrderService _createWorkOrderService;

        /// <summary>
        /// Dependencies come from the DI container, and the constructor only stores them.
        /// </summary>
        public WorkOrderSettingController(ILogger<WorkOrderSettingController> logger,
            IWorkOrderSettingService workOrderSettingService,
            IOptionService optionService,
            ICreateWorkOrderService createWorkOrderService
        )
        {
            _logger = logger;
            _workOrderSettingService = workOrderSettingService;
            _optionService = optionService;
            _createWorkOrderService = createWorkOrderService;
        }

        /// <summary>
        /// 获取工单设置列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/getSettingList")]
        public IActionResult GetSettingList(GetWoSettingModel model)
        {
            // Common pattern: a successful call returns from inside the try. An exception is
            // logged and control falls through to the generic "操作异常" failure below the catch, so
            // the client never receives exception details.
            try
            {
                var result = _workOrderSettingService.GetSettingData(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 获取工单设置列表-所有的
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/getAllSettingList")]
        public IActionResult GetAllSettingList(string workOrder)
        {
            try
            {
                // This calls the string overload of GetSettingData, so settings are listed by work
                // order alone rather than filtered by the posted model used in getSettingList.
                var result = _workOrderSettingService.GetSettingData(workOrder);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 新增工单设置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/addSettingList")]
        public IActionResult AddSettingList(AddWoSettingModel model)
        {
            try
            {
                // The name comes from the base controller and overwrites any UserName the client
                // sent, so the new setting is attributed to the logged-in caller.
                var userName = UserName;
                model.UserName = userName;
                var result = _workOrderSettingService.AddSettingData(model);
                // The service returns an error message; null or empty means success. On success
                // the posted model, now carrying UserName, is echoed back to the client.
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(model);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));

           
        }

        /// <summary>
        /// 删除工单设置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/delSettingList")]
        public IActionResult DelSettingList(DelWoSettingModel model)
        {
            try
            {
                // Same convention as adding: a non-empty string is the reason for failure, and an
                // empty one yields a success that carries an empty string.
                var result = _workOrderSettingService.DeleteSettingData(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 获取打包条件
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/getPackCondition")]
        public IActionResult GetPackCondition(string workOrder)
        {
            try
            {
                // The work order string is passed to the service without being checked, so
                // whatever the service returns for an unknown order is sent back as a success.
                var result = _workOrderSettingService.GetWoPackCondition(workOrder);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 设置打包条件
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/addPackCondition")]
        public IActionResult AddPackCondition(UpdateWoPackConditionModel model)
        {
            try
            {
                var userName = UserName;
                // The model is stamped with the caller in LastUpdateUser before
                // UpdateWoPackCondition runs. Although the route says add, this is the only route
                // here that writes a pack condition.
                model.LastUpdateUser = userName;
                var result = _workOrderSettingService.UpdateWoPackCondition(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(model);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 删除打包条件
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/delPackCondition")]
        public IActionResult DelPackCondition(string workOrder)
        {
            try
            {
                // workOrder is a simple string on a POST action, so with ApiController it binds
                // from the query string, not the body.
                var result = _workOrderSettingService.DeleteWoPackCondition(workOrder);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// First of three GetRuleDetail overloads. Each has its own route, so the URL decides which
        /// one runs, not the parameter list. This one passes only the code rule to
        /// GetRuleDetailList2.
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getRuleDetail")]
        public IActionResult GetRuleDetail(string codeRule)
        {
            try
            {
                var result = _workOrderSettingService.GetRuleDetailList2(codeRule);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// Variant where the caller supplies the area code, sale order type, work type and start
        /// time directly instead of naming a work order.
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getWorkRuleDetail")]
        public IActionResult GetRuleDetail(string codeRule,string areaCode,string saleorderType,string workType, string startTime)
        {
            try
            {
                // Find returns the first area option whose area_code equals areaCode, or null when
                // none matches. Both the raw areaCode and the possibly null area go to
                // GetRuleDetailList3.
                var area = _optionService.GetAreaOption().Find(x => x.area_code == areaCode);
                var result = _workOrderSettingService.GetRuleDetailList3(codeRule,areaCode, area, saleorderType, workType, startTime);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }


        /// <summary>
        /// 获取编码规则明细
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getRuleDetailNew")]
        public IActionResult GetRuleDetail([FromQuery] string codeRule,[FromQuery]string workOrder,[FromQuery]string type)
        {
            try
            {
                // The work order is loaded first because the area code is taken from it rather
                // than from the request. A missing work order stops the request with a message
                // that names it.
                var workorderInfo = _createWorkOrderService.GetWorkOrderByWo(workOrder);
                if (workorderInfo.IsNull())
                {
                    return Failure(Lang.ZW("未获取到工单【{0}】的信息", workOrder));
                }

                // As in the other overload, no matching area leaves area null, but here the key is
                // the stored work order's own area_code.
                var area = _optionService.GetAreaOption().Find(x => x.area_code == workorderInfo.area_code);

                // Calls the five-argument GetRuleDetailList2 overload with the code rule, work
                // order, type, area and full work order record.
                var result = _workOrderSettingService.GetRuleDetailList2(codeRule, workOrder, type, area, workorderInfo);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        [HttpPost]
        [Route("api/woSetting/updateRuleDetail")]
        public IActionResult UpdateRuleDetail(UpdateCodeRuleDetailModel model)
        {
            try
            {
                // Whatever UpdateRuleDetail returns is sent back as success data; only an
                // exception produces a failure here.
                var result = _workOrderSettingService.UpdateRuleDetail(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }


        [HttpPost]
        [Route("api/woSetting/updateRuleDetailNew")]
        public IActionResult UpdateRuleDetailNew(UpdateCodeRuleDetailNewModel model)
        {
            try
            {
                // Same handling as updateRuleDetail, but with the New model type and service
                // method.
                var result = _workOrderSettingService.UpdateRuleDetailNew(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        #region 配置合流工单
        /// <summary> 
        /// 获取整合工单下拉菜单
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ConfigTransferWO/GetList")]
        public IActionResult GetList()
        {
            // This action has no try/catch, so an exception from the service is not turned into
            // the generic failure response used elsewhere.
            var result = _workOrderSettingService.GetList();
            return Success(result);
        }

        /// <summary>
        /// 获取整合工单数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ConfigTransferWO/GetDetailList")]
        public IActionResult GetDetailList(string wo)
        {
            // Declared as List<object> so that either service result can be assigned to it;
            // GetList and GetDetailList both return that type.
            var result = new List<object>(); 
            // A null or empty wo falls back to the full list from GetList. Unlike the GetList
            // action, an empty result here still becomes a failure.
            if(string.IsNullOrEmpty(wo))
            {
                result = _workOrderSettingService.GetList(); 
            }
            else
            {
                result = _workOrderSettingService.GetDetailList(wo); 
            }

            // An empty list, for example a wo with no rows, yields "获取数据失败" rather than a success
            // with no items.
            if (result.Any())
            {
                return Success(result);
            }
            else
            {
                return Failure(Lang.ZW("获取数据失败"));
            }
        }

        /// <summary>
        /// 删除整合工单数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ConfigTransferWO/DelData")]
        public IActionResult DelData(config_transfer_wo model)
        {
            try
            {
                // DelData returns a collection. An empty one is reported as "删除失败", and a
                // non-empty one is sent back as the response data.
                var result = _workOrderSettingService.DelData(model);
                if(result.Any())
                {
                    return Success(result);
                }
                else
                {  
                    return Failure(Lang.ZW("删除失败"));
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("删除数据异常"));
        }

        /// <summary>
        /// 更新整合工单数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ConfigTransferWO/UpdateData")]
        public IActionResult UpdateData(config_transfer_wo model)
        {
            try
            {
                // Same rule as deletion: an empty collection from UpdateData is reported as
                // "更新失败", and anything else is returned as data.
                var result = _workOrderSettingService.UpdateData(model);
                if(result.Any())
                {
                    return Success(result);
                }
                else
                {
                    return Failure(Lang.ZW("更新失败"));
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("更新数据异常"));
        }

        /// <summary>
        /// 新增整合工单
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ConfigTransferWO/AddData")]
        public IActionResult AddData(config_transfer_wo model)
        {
            try
            {
                var result = _workOrderSettingService.AddTWOData(model);
                // AddTWOData returns a number, and only a value above zero counts as success. For
                // example, 0 gives "新增失败" while 1 is returned as data.
                if(result > 0)
                {
                    return Success(result);
                }
                else
                {
                    return Failure(Lang.ZW("新增失败")); 
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("新增数据异常"));
        }
        #endregion

        /// <summary>
        /// 获取工单列表-只包括生产工单和开发工单
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/ConfigTransferWO/GetWorkOrderList")]
        public IActionResult GetWorkOrderList()
        {
            try
            {
                // Unlike the other catch blocks, this one returns directly and passes the
                // exception to Failure together with the message.
                var result = _workOrderSettingService.GetWorkOrderList();
                return Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(Lang.ZW("获取数据异常"), ex);
            }
        }

        /// <summary>
        /// 获取组件铭牌功率等级
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/getNamePlatePower")]
        public IActionResult GetNampeplatPowerGrade(string workOrder)
        {
            // There is no validation or try/catch here; the service result for the work order is
            // returned as it is.
            var result = _workOrderSettingService.GetNamePlatePower(workOrder);

            return Success(result);
        }

        /// <summary>
        /// 更新组件铭牌功率等级
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/addNamePlate")]
        public IActionResult AddNampeplatPowerGrade(UpdateNamePlatePowernModel model)
        {
            // The four checks run in the order vmp, imp, voc, isc and stop at the first empty
            // value. A model missing both imp and isc therefore reports only imp, and the service
            // is not called until all four are filled.
            if (model.vmp.IsEmpty())
            {
                return Failure(Lang.ZW("vmp不能为空"));
            }
            if (model.imp.IsEmpty())
            {
                return Failure(Lang.ZW("imp不能为空"));
            }
            if (model.voc.IsEmpty())
            {
                return Failure(Lang.ZW("voc不能为空"));
            }
            if (model.isc.IsEmpty())
            {
                return Failure(Lang.ZW("isc不能为空"));
            }
            
            try
            {
                var userName = UserName;
                // The model goes to the service as posted. A non-empty returned string is the
                // error to show; otherwise the model is echoed back.
                var result = _workOrderSettingService.UpdateNampeplatPowerGrade(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(model);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }



        /// <summary>
        /// 添加铭牌内容
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/addNamePlateModel")]
        public IActionResult AddNampeplatModel(List<NampeplatModel> list)
        {
            try
            {
                // On success, result is null or empty at this point, and that is what the response
                // carries.
                var result = _workOrderSettingService.AddNameplateModel(list);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success(result);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 新增一套规格的组件模板
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/addNamePlateLabel")]
        public IActionResult AddNampeplatLabel(string workorder, string label)
        {
            try
            {
                // Only the label is checked here; workorder is passed on to the service as
                // received.
                if (label.IsNull())
                {
                    return Failure("请输入模板");
                }

                var result = _workOrderSettingService.UpdateNampeplatLabel(workorder, label);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 新增外边框模型
        /// </summary>
        /// <param name="workorder"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/addBorderLabel")]
        public IActionResult AddBorderLabel(string workorder, string label)
        {
            try
            {
                // Same checks as AddNampeplatLabel, but the template is written through
                // UpdateBorderLabel.
                if (label.IsNull())
                {
                    return Failure("请输入模板");
                }

                var result = _workOrderSettingService.UpdateBorderLabel(workorder, label);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 获取组件铭牌模板--workorder
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/getNamePlateLabel")]
        public IActionResult GetNampeplatLabel(string workOrder)
        {
            
            // Returns the nameplate template the service holds for this work order, with no
            // checks.
            var result = _workOrderSettingService.GetNampeplateLabel(workOrder);
            return Success(result);
        }






        /// <summary>
        /// 获取组件铭牌模板--system_number + name
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/getNameplateTemplateCode")]
        public IActionResult GetNameplateTemplateCode()
        {
            
            // Takes no parameters and returns every template code the service lists.
            var result = _workOrderSettingService.GetNameplateTemplateCode();
            return Success(result);
        }

        /// <summary>
        /// 新增组件铭牌模板--system_number + name
        /// </summary>
        /// <param name="system_number"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/addNameplateTemplateCode")]
        public IActionResult AddNameplateTemplateCode(string system_number,string description)
        {
            // The route is HttpGet, so system_number and description come from the query string.
            // The service answers with a bool: false maps to the generic failure, and true maps to
            // Success with no data.
            var is_ok = _workOrderSettingService.AddNameplateTemplateCode(system_number,description);
            if(is_ok == false)
            {
                return base.Failure(Lang.ZW("操作异常"));
            }
            return Success();
        }

        /// <summary>
        /// 新增组件铭牌模型
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/addNamePlateModle")]
        public IActionResult addNamePlateModle(List<nameplateTemplateModel> list)
        {
            // Every item is checked before anything is saved. The first item with any of these
            // fields empty rejects the whole list, and the service is not called. An empty list
            // passes the loop and goes straight to the service.
            foreach (var item in list)
            {
                if (item.system_number.IsEmpty()
                    || item.model.IsEmpty()
                    || item.stc_pmax.IsEmpty()
                    || item.stc_vmp.IsEmpty()
                    || item.stc_imp.IsEmpty()
                    || item.stc_voc.IsEmpty()
                    || item.stc_isc.IsEmpty()
                    || item.bifaciality.IsEmpty()
                    || item.bnpi_pmax.IsEmpty()
                    || item.bnpi_vmp.IsEmpty()
                    || item.bnpi_imp.IsEmpty()
                    || item.bnpi_voc.IsEmpty()
                    || item.bnpi_isc.IsEmpty()
                    || item.bsi_isc.IsEmpty()
                    || item.module_T98_max.IsEmpty()
                    || item.max_system_voltage.IsEmpty()
                    || item.max_series_rating.IsEmpty()
                    || item.power_sorting.IsEmpty()
                    || item.weight.IsEmpty()
                    || item.dimensions.IsEmpty()
                    || item.connector_company.IsEmpty()
                    || item.connector_model.IsEmpty())
                {
                    return base.Failure("维护数据不能为空");
                }
            }
            // The service answers with a bool; false becomes the generic failure.
            var is_ok = _workOrderSettingService.AddNamePlateModle(list);
            if (is_ok == false)
            {
                return base.Failure(Lang.ZW("操作异常"));
            }
            return Success();
        }

        /// <summary>
        /// 删除组件铭牌模板--system_number
        /// </summary>
        /// <param name="system_number"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/deleteNameplateTemplateCode")]
        public IActionResult DeleteNameplateTemplateCode(string system_number)
        {

            // Only true counts as success, and that true value is returned as the response data.
            var result = _workOrderSettingService.DeleteNameplateTemplateCode(system_number);
            if (result == true)
            {
                return Success(result);
            }
            else
            {
                return base.Failure(Lang.ZW("操作异常"));
            }
        }


        /// <summary>
        /// 删除组件铭牌模型
        /// </summary>
        /// <param name="aiidlist"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/deleteNamePlateModle")]
        public IActionResult DeleteNamePlateModle(List<object> aiidlist)
        {
            // The ids arrive from the body as List<object> and are passed to the service
            // unconverted; only a true result counts as success.
            var result = _workOrderSettingService.DeleteNamePlateModle(aiidlist);
            if (result == true)
            {
                return Success(result);
            }
            else
            {
                return base.Failure(Lang.ZW("操作异常"));
            }
        }

        /// <summary>
        /// 获取组件铭牌模型
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/getNamePlateModle")]
        public IActionResult GetNamePlateModle(string workOrder)
        {
            
            // Returns the nameplate models the service finds for the work order, unfiltered and
            // unchecked.
            var result = _workOrderSettingService.GetNamePlateModle(workOrder);
            return Success(result);
        }


        /// <summary>
        /// 获取组件铭牌当前使用模型
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/getNamePlateModleNow")]
        public IActionResult GetNamePlateModleNow(string workOrder)
        {

            // The service result is wrapped in an anonymous object, so the response data is an
            // object with a system_number property rather than a bare value.
            var result = _workOrderSettingService.GetNamePlateModleNow(workOrder);
            return Success(new { system_number = result });
        }

        /// <summary>
        /// 获取生产线页生产工序
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/distributeWksByWo")]
        public IActionResult GetdistributeWksByWo(string workOrder)
        {
            try
            {

                // Returns the process distribution for one work order; errors follow the common
                // log-then-generic-failure pattern.
                var result = _workOrderSettingService.GetdistributeWksByWo(workOrder);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 获取生产线页生产工序
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/distributeWks")]
        public IActionResult GetdistributeWks()
        {
            try
            {

                // Same kind of data as distributeWksByWo, but without a work-order filter.
                var result = _workOrderSettingService.GetdistributeWks();
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }

        /// <summary>
        /// 保存生产线页生产工序
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/woSetting/savedistributeWks")]
        public IActionResult SavedistributeWks(distributeWksByWo model)
        {
            try
            {
                // user and create_date are set on the server before saving and overwrite any
                // values the client sent. create_date is the local clock value passed through
                // Apewer's Lucid extension.
                model.user = this.UserName;
                model.create_date = DateTime.Now.Lucid();

                var result = _workOrderSettingService.SavedistributeWks(model);
                // A returned message counts as failure when IsEmpty reports it is not empty;
                // otherwise the response carries an empty string.
                if(!result.IsEmpty())
                {
                    return Failure(result);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }



        /// <summary>
        /// 删除生产线页生产工序
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/woSetting/deletedistributeWks")]
        public IActionResult DeletedistributeWks(int id)
        {
            try
            {

                // The id comes from the query string. A non-empty message from the service means
                // the delete did not go through, and that message is returned as the failure.
                var result =_workOrderSettingService.DeletedistributeWks(id);
                if (!result.IsEmpty())
                {
                    return Failure(result);
                }
                else
                {
                    return Success("");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return Failure(Lang.ZW("操作异常"));
        }
    }
}
