/*
 * Exposes HTTP endpoints for work-order settings: rule settings, packing conditions, code-rule
 * details, transfer work-order records, nameplate parameters, models, labels and templates, and
 * efficiency-interval workstation distribution. Nearly every action passes its bound input to
 * IWorkOrderSettingService and wraps the reply in Success or Failure from BaseController.
 * IOptionService is used only to look up an area option by area code, and ICreateWorkOrderService
 * only to load a work order before a code-rule query. Several write actions stamp the controller's
 * UserName onto the model before saving. The controller keeps no state of its own beyond the
 * injected services.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.Common.Constant;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Common;
using WebMes_L8.Application.Services.IService.ISystem;

namespace WebMes_L8.Controllers.WorkOrder
{
    /// <summary>
    /// With ApiController, complex parameters such as the models and lists bind from the request
    /// body, while simple ones such as workOrder, label or id bind from the query string, even on
    /// POST routes.
    /// </summary>
    [ApiController]
    public class WorkOrderSettingController : BaseController
    {
        private readonly ILogger<WorkOrderSettingController> _logger;
        private readonly IWorkOrderSettingService _workOrderSettingService;
        /// <summary>
        /// Used only by the two code-rule actions that turn an area code into the matching area
        /// option.
        /// </summary>
        private readonly IOptionService _optionService;
        /// <summary>
        /// Used only by getRuleDetailNew, to load the work order that supplies the area code and
        /// the work-order details for the rule query.
        /// </summary>
        private readonly ICreateWorkOrderService _createWorkOrderService;
        public WorkOrderSettingController(ILogger<WorkOrderSettingController> logger, IWorkOrderSettingService workOrderSettingService, IOptionService optionService, ICreateWorkOrderService createWorkOrderService)
        {
            _logger = logger;
            _workOrderSettingService = workOrderSettingService;
            _optionService = optionService;
            _createWorkOrderService = createWorkOrderService;
        }

        /// <summary>
        /// 获取工单rule设置列表
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/getSettingList")]
        public IActionResult GetSettingList(GetWoSettingModel model)
        {
            // The filter model goes to the service unchanged, and whatever the service returns is
            // wrapped in Success, so there is no failure path here.
            var result = _workOrderSettingService.GetSettingData(model);
            return Success(result);
        }

        /// <summary>
        /// 获取工单rule设置列表
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getAllSettingList")]
        public IActionResult GetAllSettingList(string workOrder)
        {
            // Uses the string overload of GetSettingData, so one work order's settings can be
            // fetched with a plain GET and a query parameter.
            var result = _workOrderSettingService.GetSettingData(workOrder);
            return Success(result);
        }
        

        /// <summary>
        /// 保存工单rule设置列表
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/addSettingList")]
        public IActionResult AddSettingList(AddWoSettingModel model)
        {
            // The user name is read from the controller and written over any UserName the request
            // body carried, so the saved setting records the caller known to BaseController.
            var data = this.UserName;
            model.UserName = data;
            var result = _workOrderSettingService.AddSettingData(model);
            // The service reports errors as a message string; null or empty means success, and any
            // text is passed to the client as the failure message.
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            // On success the model is echoed back, including the UserName set above.
            return Success(model);
        }

        /// <summary>
        /// 删除工单rule设置列表
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/delSettingList")]
        public IActionResult DelSettingList(DelWoSettingModel model)
        {
            // Same string convention as the add action; success returns an empty string as data.
            var result = _workOrderSettingService.DeleteSettingData(model);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success("");
        }
        
        /// <summary>
        /// 获取装箱条件
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getPackCondition")]
        public IActionResult GetPackCondition(string workOrder)
        {
            var result = _workOrderSettingService.GetWoPackCondition(workOrder);
            return Success(result);
        }
        
        /// <summary>
        /// 保存装箱条件
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/addPackCondition")]
        public IActionResult AddPackCondition(UpdateWoPackConditionModel model)
        {
            var data = this.UserName;
            // LastUpdateUser is set here on the server, so this one route serves as both add and
            // update for a work order's pack condition.
            model.LastUpdateUser = data;
            var result = _workOrderSettingService.UpdateWoPackCondition(model);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success(model);
        }

        /// <summary>
        /// 删除装箱条件
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/delPackCondition")]
        public IActionResult DelPackCondition(string workOrder)
        {
            // workOrder is a simple parameter, so on this POST route it comes from the query
            // string, not the body.
            var result = _workOrderSettingService.DeleteWoPackCondition(workOrder);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success("");
        }

        /// <summary>
        /// 获取code rule明细
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getRuleDetail")]
        public IActionResult GetRuleDetail(string codeRule)
        {
            // Uses the single-argument overload of GetRuleDetailList2; the five-argument overload
            // is used by getRuleDetailNew.
            var result = _workOrderSettingService.GetRuleDetailList2(codeRule);
            return Success(result);
        }

        /// <summary>
        /// 获取工单code rule
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getWorkRuleDetail")]
        public IActionResult GetRuleDetail(string codeRule, string areaCode, string saleorderType, string workType , string startTime)
        {
            // A missing area is not treated as an error: the result of Find goes to the service
            // unchecked, so the service must cope with no match.
            var area = _optionService.GetAreaOption().Find(x => x.area_code == areaCode);
            // startTime stays a raw string here; any parsing happens in the service.
            var result = _workOrderSettingService.GetRuleDetailList3(codeRule, areaCode,area, saleorderType,workType, startTime);
            return Success(result);
        }

        /// <summary>
        /// 获取工单code rule
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getRuleDetailNew")]
        public IActionResult GetRuleDetail([FromQuery] string codeRule, [FromQuery] string workOrder, [FromQuery] string type)
        {
            // The work order must be loaded first, because both the area lookup and the rule query
            // below depend on it.
            var workorderInfo = _createWorkOrderService.GetWorkOrderByWo(workOrder);
            if (Extensions.IsNull(workorderInfo))
            {
                // If the work order is not found the request stops with a message that puts the
                // work-order number in the {0} slot, and no rule query runs.
                return Failure(Lang.KH2(21171, "未获取到工单【{0}】的信息", workOrder));
            }
            // The area comes from the stored work order's area_code, not from the request, unlike
            // the getWorkRuleDetail action.
            var area = _optionService.GetAreaOption().Find(x => x.area_code == workorderInfo.area_code);
            // The same codeRule name goes to the longer overload together with the work order, a
            // type string, the area and the work-order record.
            var result = _workOrderSettingService.GetRuleDetailList2(codeRule, workOrder, type, area, workorderInfo);
            return Success(result);
        }
        /// <summary>
        /// update code rule明细
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/updateRuleDetail")]
        public IActionResult UpdateRuleDetail(UpdateCodeRuleDetailModel model)
        {
            // The service result is always wrapped in Success; this action has no failure branch.
            var result = _workOrderSettingService.UpdateRuleDetail(model);
            return Success(result);
        }

        /// <summary>
        /// update code rule明细
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/updateRuleDetailNew")]
        public IActionResult UpdateRuleDetailNew(UpdateCodeRuleDetailNewModel model)
        {
            // Same as UpdateRuleDetail, but for the newer model type; any result is returned as
            // success.
            var result = _workOrderSettingService.UpdateRuleDetailNew(model);
            return Success(result);
        }


        /// <summary>
        /// 获取流转工单维护
        /// </summary>
        [HttpPost]
        [Route("api/ConfigTransferWO/GetList")]
        public IActionResult GetList()
        {
            // A POST with no input that returns the whole transfer work-order list.
            var result = _workOrderSettingService.GetList();
            return Success(result);
        }

        /// <summary>
        /// 获取流转工单维护
        /// </summary>
        [HttpPost]
        [Route("api/ConfigTransferWO/GetDetailList")]
        public IActionResult GetDetailList(string wo)
        {
            List<Object> result = new List<Object>();
            // An empty or null wo falls back to the full list, so this route also serves as a list
            // call; for example wo="" calls GetList and wo="A1" calls GetDetailList("A1").
            if (String.IsNullOrEmpty(wo))
            {
                result = _workOrderSettingService.GetList();
            }
            else
            {
                result = _workOrderSettingService.GetDetailList(wo);
            }

            // An empty list from either branch becomes a failure, so a work order with no detail
            // rows reads as "获取数据失败" rather than as an empty success.
            if (result.Any())
            {
                return Success(result);
            }

            return Failure(Lang.KH2(130628, "获取数据失败"));
        }

        /// <summary>
        /// 删除流转工单维护
        /// </summary>
        [HttpPost]
        [Route("api/ConfigTransferWO/DelData")]
        public IActionResult DelData(config_transfer_wo model)
        {
            var result = _workOrderSettingService.DelData(model);
            // DelData returns a collection, and only a non-empty one counts as success; the
            // collection is sent back as data.
            if (result.Any())
            {
                return Success(result);
            }

            return Failure(Lang.KH2(131747, "删除失败"));
        }

        /// <summary>
        /// 更新流转工单维护
        /// </summary>
        [HttpPost]
        [Route("api/ConfigTransferWO/UpdateData")]
        public IActionResult UpdateData(config_transfer_wo model)
        {
            var result = _workOrderSettingService.UpdateData(model);
            // Uses the same non-empty rule as DelData to tell success from failure.
            if (result.Any())
            {
                return Success(result);
            }

            return Failure(Lang.KH2(131903, "更新失败"));
        }

        /// <summary>
        /// 新增二阶BOM流转
        /// </summary>
        [HttpPost]
        [Route("api/ConfigTransferWO/AddData")]
        public IActionResult AddData(config_transfer_wo model)
        {
            var result = _workOrderSettingService.AddTWOData(model);
            // AddTWOData returns a count; any value above zero is success and is returned, while 0
            // or less gives "新增失败". For example, 1 gives Success(1).
            if (result>0)
            {
                return Success(result);
            }

            return Failure(Lang.KH2(132362, "新增失败"));
        }

        /// <summary>
        /// 获取工单
        /// </summary>
        [HttpPost]
        [Route("api/ConfigTransferWO/GetWorkOrderList")]
        public IActionResult GetWorkOrderList()
        {
            var result = _workOrderSettingService.GetWorkOrderList();
            return Success(result);
        }
        
        /// <summary>
        /// 获取铭牌参数
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getNamePlatePower")]
        public IActionResult GetNampeplatPowerGrade(string workOrder)
        {
            var result = _workOrderSettingService.GetNamePlatePower(workOrder);
            return Success(result);
        }
        
        /// <summary>
        /// 添加铭牌参数
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/addNamePlate")]
        public IActionResult AddNampeplatPowerGrade(UpdateNamePlatePowernModel model)
        {
            // The four electrical values are checked in the order vmp, imp, voc, isc; the first
            // empty one sets the message and the service is not called.
            if (model.vmp.IsEmpty())
            {
                return Failure(Lang.KH2(21097, "vmp不能为空"));
            }

            if (model.imp.IsEmpty())
            {
                return Failure(Lang.KH2(21098, "imp不能为空"));
            }

            if (model.voc.IsEmpty())
            {
                return Failure(Lang.KH2(21099, "voc不能为空"));
            }

            if (model.isc.IsEmpty())
            {
                return Failure(Lang.KH2(21100, "isc不能为空"));
            }
            var data = UserName;
            var result = _workOrderSettingService.UpdateNampeplatPowerGrade(model);
            // As in the other string-returning calls, any non-empty text from the service becomes
            // the failure message.
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success(model);
        }

        /// <summary>
        /// 添加铭牌型号
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/addNamePlateModel")]
        public IActionResult AddNampeplatModel( List<NampeplatModel> list)
        {
            // Success returns the service's empty result string, not the list.
            var result = _workOrderSettingService.AddNameplateModel( list);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success(result);
        }


        /// <summary>
        /// 添加铭牌模板
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/addNamePlateLabel")]
        public IActionResult AddNampeplatLabel(string workorder, string label)
        {
            // Only label is checked; workorder goes to the service as received.
            if (Extensions.IsNull(label))
            {
                return Failure("请输入模板");
            }
            var result = _workOrderSettingService.UpdateNampeplatLabel(workorder, label);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success("");
        }
        
        /// <summary>
        /// 添加边框模板
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/addBorderLabel")]
        public IActionResult AddBorderLabel(string workorder,string label)
        {
            // Same check as the nameplate label; both routes share the message "请输入模板".
            if (Extensions.IsNull(label))
            {
                return Failure("请输入模板");
            }
            var result = _workOrderSettingService.UpdateBorderLabel(workorder, label);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success("");
        }

        /// <summary>
        /// 获取铭牌模板
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getNamePlateLabel")]
        public IActionResult GetNampeplatLabel(string workOrder)
        {
            var result = _workOrderSettingService.GetNampeplateLabel(workOrder);
            return Success(result);
        }
        
        
        /// <summary>
        /// 获取铭牌型号模板界面索引
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getNameplateTemplateCode")]
        public IActionResult GetNameplateTemplateCode()
        {
            var result = _workOrderSettingService.GetNameplateTemplateCode();
            return Success(result);
        }


        /// <summary>
        /// 添加铭牌型号模板
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/addNameplateTemplateCode")]
        public IActionResult AddNameplateTemplateCode(string system_number,string description)
        {
            var result = _workOrderSettingService.AddNameplateTemplateCode(system_number,description);
            // A false result gives a Failure with no message.
            if (!result)
            {
                return Failure();
            }
            return Success();
        }


        /// <summary>
        /// 添加铭牌型号模板
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/addNamePlateModle")]
        public IActionResult addNamePlateModle(List<nameplateTemplateModel> list)
        {
            // Every field of every item must be non-empty; one empty field in any item rejects the
            // whole list before anything is saved, while an empty list passes the loop and goes to
            // the service.
            foreach (var item in list)
            {
                if (item.system_number.IsEmpty() || item.model.IsEmpty() || item.stc_pmax.IsEmpty()
                    || item.stc_vmp.IsEmpty() || item.stc_imp.IsEmpty() || item.stc_voc.IsEmpty() || item.stc_isc.IsEmpty() 
                    || item.bifaciality.IsEmpty() || item.bnpi_pmax.IsEmpty() || item.bnpi_vmp.IsEmpty() || item.bnpi_imp.IsEmpty() || item.bnpi_voc.IsEmpty() || item.bnpi_isc.IsEmpty() || item.bsi_isc.IsEmpty()
                    || item.module_T98_max.IsEmpty() || item.max_system_voltage.IsEmpty() || item.max_series_rating.IsEmpty()
                    || item.power_sorting.IsEmpty() || item.weight.IsEmpty() || item.dimensions.IsEmpty() || item.connector_company.IsEmpty() || item.connector_model.IsEmpty())
                {
                    return Failure("维护数据不能为空");
                }
            }
            // The list goes to the service only after the whole loop has passed.
            var result = _workOrderSettingService.AddNamePlateModle(list);
            // The service returns only true or false, so a failure here carries no message.
            if (!result)
            {
                return Failure();
            }
            return Success();
        }

        /// <summary>
        /// 删除铭牌型号模板
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/deleteNameplateTemplateCode")]
        public IActionResult DeleteNameplateTemplateCode(string system_number)
        {
            // A false result gives Failure with no message; true is returned as the data.
            var result = _workOrderSettingService.DeleteNameplateTemplateCode(system_number);
            if (result)
            {
                return Success(result);
            }
            return Failure();
        }

        /// <summary>
        /// 删除铭牌型号模板
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/deleteNamePlateModle")]
        public IActionResult DeleteNamePlateModle(List<object> aiidlist)
        {
            // The id list is bound as List<object> and passed on without conversion or checks.
            var result = _workOrderSettingService.DeleteNamePlateModle(aiidlist);
            if (result)
            {
                return Success(result);
            }
            return Failure();
        }

        /// <summary>
        ///获取铭牌型号
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getNamePlateModle")]
        public IActionResult GetNamePlateModle(string workOrder)
        {
            var result = _workOrderSettingService.GetNamePlateModle(workOrder);
            return Success(result);
        }

        /// <summary>
        /// 获取铭牌型号现在型号
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/getNamePlateModleNow")]
        public IActionResult GetNamePlateModleNow(string workOrder)
        {
            var result = _workOrderSettingService.GetNamePlateModleNow(workOrder);
            // The value is wrapped in an anonymous object with a result property, so the client
            // always gets an object, whatever type the service returns.
            return Success(new { result =result });
        }

        /// <summary>
        ///效率区间分配工位
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/distributeWksByWo")]
        public IActionResult GetdistributeWksByWo(string workOrder)
        {
            // Returns the workstation distribution saved for one work order; GetdistributeWks
            // below takes no parameters.
            var result = _workOrderSettingService.GetdistributeWksByWo(workOrder);
            return Success(result);
        }

        /// <summary>
        /// 获取工位
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/distributeWks")]
        public IActionResult GetdistributeWks()
        {
            var result = _workOrderSettingService.GetdistributeWks();
            return Success(result);
        }



        /// <summary>
        /// 保存效率区间
        /// </summary>
        [HttpPost]
        [Route("api/woSetting/savedistributeWks")]
        public IActionResult SavedistributeWks(distributeWksByWo model)
        {
            // Both user and create_date are set on the server, overwriting any values in the body;
            // the timestamp is DateTime.Now passed through Lucid.
            model.user = UserName;
            model.create_date = DateTime.Now.Lucid();
            var result = _workOrderSettingService.SavedistributeWks(model);
            // A non-empty string from the service is the error message; an empty one means the
            // save succeeded.
            if (!result.IsEmpty())
            {
                return Failure(result);
            }
            return Success("");
        }

        


        /// <summary>
        /// 删除效率区间
        /// </summary>
        [HttpGet]
        [Route("api/woSetting/deletedistributeWks")]
        public IActionResult DeletedistributeWks(int id)
        {
            // id is bound from the query string as an int, and the service's string result follows
            // the same empty-means-success convention.
            var result = _workOrderSettingService.DeletedistributeWks(id);
            if (!result.IsEmpty())
            {
                return Failure(result);
            }
            return Success("");
        }

    }
}
