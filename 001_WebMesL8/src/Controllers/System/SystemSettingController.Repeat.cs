/*
 * Exposes the system-settings HTTP API under api/sysSetting, plus one read under api/appSetting,
 * as a set of independent actions that bind the request, call the matching method on the injected
 * ISystemSettingService and wrap the result with the Success or Failure helpers inherited from
 * BaseController. Most write actions share one contract: the service returns a text where null or
 * empty means success and any other text is sent to the client as the failure message. Most
 * actions wrap the call in try/catch, log the exception with its message and stack trace, and then
 * fall through to a generic failure built by Lang.Line2 or Lang.KH2 with the code 130603 and the
 * text 操作异常. The controller keeps no state between requests beyond its two injected dependencies,
 * so the actions impose no call order of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace WebMes_L8.Controllers.System
{
    /// <summary>
    /// [ApiController] makes attribute routing mandatory, so every action is reached only through
    /// its own [Route] path. It also binds complex parameters such as the *Model types from the
    /// request body and simple parameters from the route or query string, and it answers with HTTP
    /// 400 before the action body runs when model binding or validation fails.
    /// </summary>
    [ApiController]
    public class SystemSettingController : BaseController
    {
        /// <summary>
        /// Injected logger. This controller writes to it only inside catch blocks, so successful
        /// calls and the error texts returned by the service are never logged here.
        /// </summary>
        private readonly ILogger<SystemSettingController> _logger;
        /// <summary>
        /// Injected application service. Every action except GetSysVarsInfo delegates its work to
        /// this one object; the controller only turns the service's return value into a Success or
        /// Failure result and chooses what to echo back.
        /// </summary>
        private readonly ISystemSettingService _systemSettingService;

        /// <summary>
        /// Both dependencies are supplied by the dependency-injection container when the framework
        /// creates the controller; the constructor only stores them, and there are no other fields,
        /// so no data is kept from one request to the next.
        /// </summary>
        public SystemSettingController(ILogger<SystemSettingController> logger,
            ISystemSettingService systemSettingService)
        {
            _logger = logger;
            _systemSettingService = systemSettingService;
        }

        #region 材料绑定工站
        /// <summary>
        /// 获取材料绑定工站列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getMaterialBindStation")]
        public IActionResult GetMaterialBindStation()
        {
            // Returns the service list as it comes. This action has no try/catch, so an exception
            // from GetDataList is neither logged here nor turned into the 操作异常 failure that most
            // other actions send.
            var res = _systemSettingService.GetDataList(); ;
            return Success(res);
        }

        /// <summary>
        /// 添加材料绑定工站
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addMaterialBindStation")]
        public IActionResult AddMaterialBindStation(AddMaterialBindStationModel model)
        {
            // Write pattern used by most actions below: the service returns an error text, where
            // null or empty means success and any other text is sent to the client as the failure
            // message. An exception is logged and then replaced by the generic 操作异常 ('operation
            // exception') failure, so exception details never reach the client from these actions.
            try
            {
                var validate = _systemSettingService.AddMaterialBindStation(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                // On success only the PartTypeCode of the posted model is sent back, not the whole
                // model.
                return Success(model.PartTypeCode);
            }
            catch (Exception ex)
            {
                // The exception object is logged together with a text made of its message, '--'
                // and its stack trace; every catch block in this controller that logs uses this
                // same format.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            // Reached only when the try block threw; a non-empty validation text has already
            // returned above, so it is never replaced by this generic message.
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除材料绑定工站
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteMaterialBindStation")]
        public IActionResult DelMaterialBindStation(int id)
        {
            try
            {
                // id is a simple type, so [ApiController] binds it from the query string even on
                // this POST. A request without id binds it as 0, and that 0 is passed to the
                // service unchanged.
                var validate = _systemSettingService.DeleteMaterialBindStation(id);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                // The deleted id is not echoed; the success payload is an empty string.
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 软件来源
        /// <summary>
        /// 设置软件来源标识
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateSourceFlag")]
        public IActionResult UpdateSourceFlag(UpdateSourceModel model)
        {
            try
            {
                // Same error-text contract as the material binding writes; on success only the Id
                // of the posted model is returned.
                var validate = _systemSettingService.UpdateSourceFlag(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model.Id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取数据源列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/getSourceList")]
        public IActionResult GetSourceList(GetSourceModel model)
        {
            try
            {
                // The filter model comes from the POST body and is handed whole to the service.
                // Its result is returned without checks, so an empty list is still a success; only
                // an exception leads to the generic failure.
                var validate = _systemSettingService.GetSourceList(model);
                return Success(validate);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除数据源
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteSource")]
        public IActionResult DeleteSource(DeleteSourceModel model)
        {
            try
            {
                // DeleteSource does not follow the error-text contract here: whatever it returns
                // is wrapped in Success without inspection, so only an exception produces the 操作异常
                // failure.
                var validate = _systemSettingService.DeleteSource(model);
                return Success(validate);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion
        #region 缺陷组
        /// <summary>
        /// 获取缺陷组列表
        /// </summary>
        /// <param name="all"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getDefectGroupList")]
        public IActionResult GetDefectGroupList(bool all)
        {
            try
            {
                // The service returns every defect group and the filtering happens here. With
                // all=true the list is returned unchanged; otherwise only rows whose active_flag
                // equals 1 are kept, so flags 1, 0, 1 yield two groups. A request without the all
                // parameter binds it as false, which makes the active-only list the default
                // answer.
                var validate = _systemSettingService.GetDefectGroupList();
                if (all)
                {
                    return Success(validate);
                }
                else
                {
                    var list = validate.Where(x => x.active_flag == 1).ToList();
                    return Success(list);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加缺陷组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addDefectGroup")]
        public IActionResult AddDefectGroup(AddDefectGroupModel model)
        {
            try
            {
                // The service hands back an id through the out parameter. That id becomes the
                // success payload only when the error text is empty; when the service reports an
                // error the id is ignored.
                var validate = _systemSettingService.AddDefectGroup(model,out var id);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                else
                {
                    return Success(id);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改缺陷组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateDefectGroup")]
        public IActionResult UpdateDefectGroup(UpdateDefectGroupModel model)
        {
            try
            {
                // On success the response is the same model object that was passed to the service,
                // not a record read back afterwards.
                var validate = _systemSettingService.UpdateDefectGroup(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 改变缺陷组启用状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/changeDefectGroupActive")]
        public IActionResult changeDefectGroup(ChangeDefectTypeModel model)
        {
            try
            {
                // Group activation takes ChangeDefectTypeModel, the same request type
                // ChangeDefectType below uses, but this service method returns an error text
                // rather than a bool, so it follows the usual text contract.
                var validate = _systemSettingService.ChangeDefectGroup(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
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
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 缺陷
        /// <summary>
        /// 获取缺陷列表
        /// </summary>
        /// <param name="all"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getDefectTypeList")]
        public IActionResult GetDefectTypeList(bool all, int groupId)
        {
            try
            {
                // groupId narrows the service query and all chooses between every row and only the
                // active_flag == 1 rows, exactly as in GetDefectGroupList. A request without
                // groupId binds it as 0, and 0 is forwarded to the service.
                var validate = _systemSettingService.GetDefectTypeList(groupId);
                if (all)
                {
                    return Success(validate);
                }
                else
                {
                    var list = validate.Where(x => x.active_flag == 1).ToList();
                    return Success(list);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }
        /// <summary>
        ///获取所有的缺陷列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getDefectListAll")]
        public IActionResult GetDefectTypeList()
        {
            // Shares the C# name GetDefectTypeList with the action above; the framework tells them
            // apart by the Route attribute (getDefectListAll), not by the name. This one calls the
            // parameterless service overload and has no try/catch.
            return Success(_systemSettingService.GetDefectTypeList());
        }
        /// <summary>
        /// 指定工序的缺陷型号绑定列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/ChangeProcessDefectlist")]
        public IActionResult ChangeDefectlist(int defect_type_id,string processcode)
        {
            // Passes both the defect type id and the process code to the two-argument
            // GetProcessDefect and returns its result. At this level the action is a GET with no
            // checks of its own; a missing defect_type_id binds as 0.
            var list = _systemSettingService.GetProcessDefect(defect_type_id,processcode);          
            return Success(list);
        }
        /// <summary>
        /// 获取指定工序缺陷列表
        /// </summary>
        /// <param name="processcode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/GetProcessDefectlist")]
        public IActionResult GetDefectlist(string processcode)
        {
            // Single-argument GetProcessDefect, so only the process code filters the list. Without
            // try/catch, a service exception is not converted to 操作异常 here.
            var list = _systemSettingService.GetProcessDefect(processcode);
            return Success(list);
        }

        /// <summary>
        /// 添加缺陷
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addDefectType")]
        public IActionResult AddDefectType(AddDefectTypeModel model)
        {
            try
            {
                // Same out-parameter pattern as AddDefectGroup: the id produced by the service is
                // the success payload, and it is discarded when an error text comes back.
                var validate = _systemSettingService.AddDefectType(model,out var id);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改缺陷
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateDefectType")]
        public IActionResult UpdateDefectType(UpdateDefectTypeModel model)
        {
            try
            {
                // The posted model itself is the success payload; nothing is reloaded from the
                // service.
                var validate = _systemSettingService.UpdateDefectType(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 启用/禁用
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/changeDefectTypeActive")]
        public IActionResult ChangeDefectType(ChangeDefectTypeModel model)
        {
            try
            {
                // This service method returns a bool instead of an error text. false becomes the
                // fixed message 修改失败 ('modification failed'), built by Lang.Line2 with 130458, and
                // true is sent back as the payload.
                var res = _systemSettingService.ChangeDefectType(model);
                if (!res)
                {
                    return Failure(Lang.Line2(130458, "修改失败"));
                }
                return Success(res);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 工序组
        /// <summary>
        /// 获取工序组列表
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getProcessGroupList")]
        public IActionResult GetProcessGroupList(int flag)
        {
            try
            {
                // flag is forwarded unchanged to GetGroupList; a request without it binds it as 0.
                // The controller does no filtering of its own.
                var resList = _systemSettingService.GetGroupList(flag);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加工序组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addProcessGroup")]
        public IActionResult AddProcessGroup(AddProcessGroupModel model)
        {
            try
            {
                // The id written by the service to the out parameter is the payload when no error
                // text is returned.
                var validate = _systemSettingService.AddProcessGroup(model,out var id);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改工序组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateProcessGroup")]
        public IActionResult UpdateProcessGroup(UpdateProcessGroupModel model)
        {
            try
            {
                // Process-group changes follow the error-text contract; on success the model that
                // was posted is echoed back.
                var validate = _systemSettingService.UpdateProcessGroup(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 工序
        /// <summary>
        /// 获取工序
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getProcessList")]
        public IActionResult GetProcessList(int groupId)
        {
            try
            {
                // groupId selects which processes are listed; a missing value binds as 0 and is
                // passed on as 0.
                var resList = _systemSettingService.GetProcess(groupId);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 保存工序
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/saveProcess")]
        public IActionResult SaveProcess(SaveProcessModel model)
        {
            try
            {
                // One save action with a single error-text result; the posted model is echoed on
                // success.
                var validate = _systemSettingService.SaveProcess(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 工序维护工站
        /// <summary>
        /// 修改工序维护工站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/changeProcessMakeupStation")]
        public IActionResult changeProcessMakeupStation(ChangeProcessMakeupStationModel model)
        {
            try
            {
                // Bool result in the same way as ChangeDefectType: false maps to 修改失败, true is
                // returned as the payload.
                var res = _systemSettingService.ChangeProcessMakeupStation(model);
                if (!res)
                {
                    return Failure(Lang.Line2(130458, "修改失败"));
                }
                return Success(res);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region Q-time控制

        /// <summary>
        /// 获取Q-time工单列表
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getQTimeWoList")]
        public IActionResult GetQTimeWoList(string areaCode)
        {
            try
            {
                // areaCode comes from the query string. Null or empty values are passed to
                // GetQTimeWo as they are, because the controller checks nothing.
                var resList = _systemSettingService.GetQTimeWo(areaCode);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取QTimeControl列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/getWoControllerList")]
        public IActionResult GetWoControllerList(SearchQTimeModel model)
        {
            try
            {
                // The SearchQTimeModel criteria arrive in the POST body and are passed whole to
                // the service; the resulting list is returned without further processing.
                var resList = _systemSettingService.GetWoControllerList(model);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 通过区域代码查询所有的厂区对应工站Q-Time
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getComprehensiveList")]
        public IActionResult GetComprehensiveList(string areaCode)
        {
            try
            {
                // Returns the service's combined Q-time list for one area code, unfiltered; a
                // missing areaCode reaches the service as null.
                var resList = _systemSettingService.GetComprehensiveList(areaCode);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加Q-time时间控制
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addWoController")]
        public IActionResult AddWoController(AddQTimeWoModel model)
        {
            try
            {
                // The six Q-time write actions (AddWoController, AddWksController,
                // UpdateWoController, UpdateWksController, DeleteWoController,
                // DeleteWksController) all follow the error-text contract and echo their posted
                // model. Each Wo action has a Wks twin with its own model type and service method,
                // so a change to one request shape does not affect the other.
                var validate = _systemSettingService.AddWoController(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加Q-time时间控制工站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addWksController")]
        public IActionResult AddWksController(AddQTimeWksModel model)
        {
            try
            {
                // The workstation-level add takes AddQTimeWksModel; any rule about duplicates or
                // ranges is enforced by the service, and whatever text it returns is shown to the
                // client.
                var validate = _systemSettingService.AddWksController(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改Q-time时间控制
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateWoController")]
        public IActionResult UpdateWoController(UpdateQTimeWoModel model)
        {
            try
            {
                // Update of a Wo control; the posted UpdateQTimeWoModel is echoed when the service
                // accepts it.
                var validate = _systemSettingService.UpdateWoController(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改Q-time时间控制工站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateWksController")]
        public IActionResult UpdateWksController(UpdateQTimeWksModel model)
        {
            try
            {
                // Update of a Wks control with its own model type; errors come back as service
                // text.
                var validate = _systemSettingService.UpdateWksController(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除Q-time控制
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteWoController")]
        public IActionResult DeleteWoController(DeleteQTimeWoModel model)
        {
            try
            {
                // Deletion is driven by DeleteQTimeWoModel from the body, and the model is echoed
                // on success so the client can see what was removed.
                var validate = _systemSettingService.DeleteWoController(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除Q-time控制工站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteWksController")]
        public IActionResult DeleteWksController(DeleteQTimeWksModel model)
        {
            try
            {
                // Wks deletion mirrors the Wo deletion above with DeleteQTimeWksModel.
                var validate = _systemSettingService.DeleteWksController(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 最终等级说明

        /// <summary>
        /// 获取最终等级列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getFinalGradeList")]
        public IActionResult GetFinalGradeList()
        {
            try
            {
                // Returns the full final-grade list from the service with no filtering or paging.
                var resList = _systemSettingService.GetFinalGradeList();
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加等级
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addFinalGrade")]
        public IActionResult AddFinalGrade(AddFinalGradeModel model)
        {
            try
            {
                // The posted grade model is checked and stored by the service; a non-empty text
                // stops the request with that message.
                var validate =  _systemSettingService.AddFinalGrade(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改等级
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateFinalGrade")]
        public IActionResult UpdateFinalGrade(AddFinalGradeModel model)
        {
            try
            {
                // Update reuses AddFinalGradeModel as its request type, so add and update requests
                // share one shape; which record changes is decided by the service from that model.
                var validate = _systemSettingService.UpdateFinalGrade(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除等级
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteFinalGrade")]
        public IActionResult DeleteFinalGrade(DeleteGradeModel model)
        {
            try
            {
                // Grade deletion is driven by DeleteGradeModel from the body and echoes it on
                // success.
                var validate = _systemSettingService.DeleteFinalGrade(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 标签配置相关

        /// <summary>
        /// 获取标签列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getMarkLabelList")]
        public IActionResult GetMarkLabelList()
        {
            try
            {
                // Returns the mark-label list as the service produces it.
                var resList = _systemSettingService.GetMarkLabel();
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加标签
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addMarkLabel")]
        public IActionResult AddMarkLabel(AddMarkLabelModel model)
        {
            try
            {
                // The service validates the new label; its error text, if any, is the failure
                // message.
                var validate = _systemSettingService.AddMarkLabel(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改标签
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateMarkLabel")]
        public IActionResult UpdateMarkLabel(UpdateMarkLabelModel model)
        {
            try
            {
                // Label update echoes the posted UpdateMarkLabelModel on success.
                var validate = _systemSettingService.UpdateMarkLabel(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除标签
        /// </summary>
        /// <param name="markLabelId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteMarkLabel")]
        public IActionResult DeleteMarkLabel(string markLabelId)
        {
            try
            {
                // markLabelId is a string bound from the query string, not the body, because it is
                // a simple type; it is passed to the service without checks, so an empty or
                // missing id is left for the service to handle.
                var validate = _systemSettingService.DeleteMarkLabel(markLabelId);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改标签状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/changeMarklabelStatus")]
        public IActionResult ChangeMarklabelStatus(UpdateMarkLabelStatusModel model)
        {
            try
            {
                // Label status changes go through ChangeMarkLabel; on success only an empty string
                // is returned.
                var validate = _systemSettingService.ChangeMarkLabel(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 分线相关

        /// <summary>
        /// 根据前工序获取分线来源列表
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getDfSourceListByGroupName")]
        public IActionResult GetDfSourceListByGroupName(string groupName)
        {
            try
            {
                // groupName from the query string is the only filter; the service's list is
                // returned unchanged.
                var resList = _systemSettingService.GetDfSourceListByGroupName(groupName);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取杂项代码
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getMiscellaneousList")]
        public IActionResult GetMiscellaneousList()
        {
            try
            {
                // Returns the miscellaneous code list with no parameters.
                var resList = _systemSettingService.GetMiscellaneousList();
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取工站
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getWorkStationList")]
        public IActionResult GetWorkStationList()
        {
            try
            {
                // This GET shares the path api/sysSetting/getWorkStationList with the POST action
                // GetWorkStationList further down; the HTTP verb decides which one runs, and this
                // one takes no filters.
                var resList = _systemSettingService.GetWorkStationList();
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取分线参数配置列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getElGradeMappingList")]
        public IActionResult GetElGradeMappingList()
        {
            try
            {
                // Returns the list of split-line parameter mappings from the service.
                var resList = _systemSettingService.GetElGradeMappingList();
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加分线参数配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addElGradeMapping")]
        public IActionResult AddElGradeMapping(MappingAddModel model)
        {
            try
            {
                // Adds a mapping from MappingAddModel; a non-empty service text is the failure
                // message.
                var validate = _systemSettingService.AddElGradeMapping(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 删除分线参数配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteElGradeMapping")]
        public IActionResult DeleteElGradeMapping(DelCfgElMappingModel model)
        {
            try
            {
                // Deletion takes DelCfgElMappingModel from the body and echoes it back on success.
                var validate = _systemSettingService.DeleteElGradeMapping(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 机台相关
        /// <summary>
        /// 机台统计查看指定工站列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getWorkStationListForShow")]
        public IActionResult GetWorkStationListForShow(string areaCode, string processCode)
        {
            try
            {
                // Passes null for the line id, so this GET lists stations by area and process
                // only; the POST variant below passes a line id as well.
                var resList = _systemSettingService.GetWorkStationListForShow(areaCode,null, processCode);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取指定工站列表
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="lineId"></param>
        /// <param name="processCode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/getWorkStationList")]
        public IActionResult GetWorkStationList(string areaCode, string lineId, string processCode)
        {
            try
            {
                // Same service method as GetWorkStationListForShow, but with the line id filled in
                // from the request. All three values are simple types, so they are read from the
                // query string even though this is a POST.
                var resList = _systemSettingService.GetWorkStationListForShow(areaCode, lineId, processCode);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加机台
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addWorkStation")]
        public IActionResult AddWorkStation(AddWorkStationModel model)
        {
           // No try/catch here: an exception from AddWorkStation leaves the action instead of
           // being logged and converted to 操作异常, unlike the batch add below.
           var validate = _systemSettingService.AddWorkStation(model);
            if (!string.IsNullOrEmpty(validate))
            {
                return Failure(validate);
            }
            return Success(model);
        }

        /// <summary>
        /// 批量添加机台
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
         [Route("api/sysSetting/addWorkStationBatch")]
        public IActionResult AddWorkStationBatch(AddWorkStationBatchModel model)
        {
            try
            {
                // Batch add sends the whole AddWorkStationBatchModel in one service call; a single
                // error text covers the batch, and the model is echoed on success.
                var validate = _systemSettingService.AddWorkStationBatch(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改指定工站
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateWorkStation")]
        public IActionResult UpdateWorkStation(UpdateWorkStationModel model)
        {
            try
            {
                // Station update with the usual error-text contract and the posted model as
                // payload.
                var validate = _systemSettingService.UpdateWorkStation(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 删除指定工站
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteWorkStation")]
        public IActionResult DeleteWorkStation(string wksId)
        {
            try
            {
                // On success the wksId that was passed in is echoed, not the deleted record.
                var validate = _systemSettingService.DeleteWorkStation(wksId);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(wksId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取指定工站派工属性列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getStationAttribute")]
        public IActionResult GetStationAttribute()
        {
            try
            {
                // Returns the station dispatch attributes as listed by the service.
                var list = _systemSettingService.GetStationAttribute();
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改指定工站派工属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateStationAttribute")]
        public IActionResult UpdateStationAttribute(UpdateStationAttributeModel model)
        {
            try
            {
                // Attribute update follows the error-text contract and echoes the posted model.
                var validate = _systemSettingService.UpdateStationAttribute(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 设备参数定义
        /// <summary>
        /// 获取设备参数列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getEquipmentParamList")]
        public IActionResult GetEquipmentParamList()
        {
            try
            {
                // Returns the equipment parameter definitions without filtering.
                var list = _systemSettingService.GetEquipmentParamList();
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        ///添加设备参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addEquipmentParam")]
        public IActionResult AddEquipmentParam(AddEquipmentParamModel model)
        {
            try
            {
                // A new parameter definition is validated by the service; its error text is the
                // failure message.
                var validate = _systemSettingService.AddEquipmentParam(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 修改指定设备参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateEquipmentParam")]
        public IActionResult UpdateEquipmentParam(UpdateEquipmentParamModel model)
        {
            try
            {
                // Update of an equipment parameter; the posted model is echoed on success.
                var validate = _systemSettingService.UpdateEquipmentParam(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 叠片-设备配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/LaminatSetting")]
        public IActionResult LaminatSetting(WebMes_L8.Domain.ViewModel.LaminatRequest model)
        {
            try
            {
                // The 叠片 device configuration is written through insertOrUpdateData with the whole
                // LaminatRequest; the returned text decides between failure and echoing the model.
                var validate = _systemSettingService.insertOrUpdateData(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 分线表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/LaminatDestinationSetting")]
        public IActionResult LaminatDestinationSetting(WebMes_L8.Domain.ViewModel.LaminatDestinationRequest model)
        {
            try
            {
                // The split-line table for 叠片 is written through
                // insertOrUpdateLaminatDestinationData; same contract as the device configuration
                // above.
                var validate = _systemSettingService.insertOrUpdateLaminatDestinationData(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取叠片-设备配置列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/GetLaminatSettingList")]
        public IActionResult GetLaminatSettingList()
        {
            try
            {
                // Returns the 叠片 device configuration list.
                var list = _systemSettingService.GetLaminatList();
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取叠片-分线表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/GetLaminatDestinationList")]
        public IActionResult GetLaminatDestinationList()
        {
            try
            {
                // Returns the 叠片 split-line table.
                var list = _systemSettingService.GetLaminatDestinationList();
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除叠片-设备配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deletLaminat")]
        public IActionResult DeleteEquipmentParam(WebMes_L8.Domain.ViewModel.LaminatRequest model)
        {
            try
            {
                // Bound to the route deletLaminat. The C# name DeleteEquipmentParam is shared with
                // the (eqpId, paramName) overload further down; only the Route attribute decides
                // which request reaches which method.
                var validate = _systemSettingService.DeletelaminatData(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 删除分线表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/DeleteLaminatDestinationSetting")]
        public IActionResult DeleteLaminatDestinationSetting(WebMes_L8.Domain.ViewModel.LaminatDestinationRequest model)
        {
            try
            {
                // Deletion of a split-line row takes the same LaminatDestinationRequest type used
                // for saving; success returns an empty string.
                var validate = _systemSettingService.DeleteLaminatDestinationSetting(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除指定设备参数
        /// </summary>
        /// <param name="eqpId"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteEquipmentParam")]
        public IActionResult DeleteEquipmentParam(string eqpId,string paramName)
        {
            try
            {
                // eqpId and paramName both come from the query string and together identify the
                // parameter to delete; neither is checked here.
                var validate = _systemSettingService.DeleteEquipmentParam(eqpId, paramName);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 班组配置
        /// <summary>
        /// 获取班别列表
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getShiftTypeList")]
        public IActionResult GetShiftTypeList(int shiftType)
        {
            try
            {
                // shiftType is an int here and a missing value binds as 0; the string-typed
                // GetShiftTypeShowList below takes the same parameter name as text.
                var list = _systemSettingService.GetShiftTypeList(shiftType);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取班别列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getShiftList")]
        public IActionResult GetShiftList()
        {
            try
            {
                // Returns the shift list with no parameters.
                var list = _systemSettingService.GetShiftList();
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        ///  获取班别列表（前端显示）
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getShiftTypeShowList")]
        public IActionResult GetShiftTypeShowList(string shiftType)
        {
            try
            {
                // shiftType arrives as a string for this display list and is passed unchanged to
                // the service.
                var list = _systemSettingService.GetShiftTypeShowList(shiftType);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取班别时间列表
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getShiftTypeTimeList")]
        public IActionResult GetShiftTypeTimeList(int shiftType)
        {
            try
            {
                // Returns the time ranges for the given shift type; a missing shiftType binds as
                // 0.
                var list = _systemSettingService.GetShiftTypeTimeList(shiftType);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 通过环境代码获取对应的产线
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getProcessCodeByAreacode")]
        public IActionResult GetShiftTypeTimeList(string code)
        {
            try
            {
                // Reuses the C# name GetShiftTypeTimeList but serves getProcessCodeByAreacode and
                // calls GetProcessCode with the code value; the Route attribute, not the name,
                // selects this action.
                var list = _systemSettingService.GetProcessCode(code);
                return Success(list);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130603, "操作异常"));
        }
        /// <summary>
        /// 修改班别设置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateShiftType")]
        public IActionResult UpdateShiftType(UpdateShiftTimeModel model)
        {
            try
            {
                // Shift time settings are saved through UpdateShiftType; a non-empty text is
                // returned as the failure.
                var validate = _systemSettingService.UpdateShiftType(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 更新用户班组信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateUserShift")]
        public IActionResult UpdateUserShift(UpdateSelectionModel model)
        {
            try
            {
                // UpdateUserShift's result is wrapped in Success without inspection, so only an
                // exception leads to the generic failure.
                var validate = _systemSettingService.UpdateUserShift(model);

                return Success(validate);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 分选相关
        /// <summary>
        /// 获取分选-分选线
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getSeparatorLineList")]
        public IActionResult GetSeparatorLineList(string areaCode)
        {
            try
            {
                // areaCode selects the separator lines; the list is returned as the service builds
                // it.
                var resList = _systemSettingService.GetSeparatorLineList(areaCode);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取分选-工单
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getWoOrderForSeparator")]
        public IActionResult GetWoOrderForSeparator(string areaCode)
        {
            try
            {
                // Lists the work orders available for separation in the given area.
                var resList = _systemSettingService.GetWoOrderForSeparator(areaCode);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取分选-成品状态
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getStatusForSeparator")]
        public IActionResult GetStatusForSeparator()
        {
            try
            {
                // Returns the finished-product status options, independent of any work order.
                var resList = _systemSettingService.GetStatusForSeparator();
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取分选-电性等级
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getElForSeparator")]
        public IActionResult GetElForSeparator(string workOrder)
        {
            try
            {
                // The three grade lookups share GetElForSeparator and differ only in the fixed
                // second argument: el_grade here, exterior_grade and final_grade in the next two
                // actions. Changing one of these literals changes what the service is asked to
                // return for that endpoint.
                var resList = _systemSettingService.GetElForSeparator(workOrder, "el_grade");
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取分选-外观等级
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getExteriorForSeparator")]
        public IActionResult GetExteriorForSeparator(string workOrder)
        {
            try
            {
                // Same call as GetElForSeparator with exterior_grade as the fixed second argument.
                var resList = _systemSettingService.GetElForSeparator(workOrder, "exterior_grade");
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取分选-最终等级
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getFinalGradeForSeparator")]
        public IActionResult GetFinalGradeForSeparator(string workOrder)
        {
            try
            {
                // Same call again with final_grade as the fixed second argument.
                var resList = _systemSettingService.GetElForSeparator(workOrder, "final_grade");
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取分选-组件颜色
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getColorForSeparator")]
        public IActionResult GetColorForSeparator()
        {
            try
            {
                // Module colour options, with no parameters.
                var resList = _systemSettingService.GetColorForSeparator();
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取电池颜色(目前就是正面颜色和背面颜色)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getColorForCell")]
        public IActionResult GetColorForCell()
        {
            try
            {
                // Cell colour options, taken from the service as they are.
                var resList = _systemSettingService.GetColorForCell();
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取分选-等级档位
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getCurrentForSeparator")]
        public IActionResult GetCurrentForSeparator(string workOrder)
        {
            try
            {
                // Current-grade options for one work order.
                var resList = _systemSettingService.GetCurrentForSeparator(workOrder);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 获取分选-功率档位
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getPowerForSeparator")]
        public IActionResult GetPowerForSeparator(string workOrder)
        {
            try
            {
                // Power-grade options for one work order.
                var resList = _systemSettingService.GetPowerForSeparator(workOrder);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取分选-温度档位
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getTempGradeGear")]
        public IActionResult GetTempGradeGear(string workOrder)
        {
            try
            {
                // Temperature gear options for one work order. On an exception this action's
                // failure text is the plain 操作异常 string rather than a Lang lookup.
                var resList = _systemSettingService.GetTempGradeGear(workOrder);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure( "操作异常");
        }
        /// <summary>
        /// 获取分选-仓位
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getPositionsList")]
        public IActionResult GetPositionsList(string lineId)
        {
            try
            {
                // Lists the positions of one separator line; lineId is not checked here.
                var resList = _systemSettingService.GetPositionsList(lineId);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 获取默认仓位
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getDefaultPosition")]
        public IActionResult getDefaultPosition(string area, string lineId)
        {
            try
            {
                // Returns the default position together with the position list for the given area
                // and line, in whatever shape the service builds.
                var resList = _systemSettingService.GetDefaultPositionAndList(area, lineId);
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        /// <summary>
        /// 修改默认仓位
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/updateDefaultPosition")]
        public IActionResult updateDefaultPosition(string area, string line, int position)
        {
            // msg starts empty and collects either the service's error text or, after an
            // exception, the exception message appended to it. Unlike the other actions, the
            // exception text itself can therefore reach the client.
            string msg = string.Empty;
            try
            {
                msg = _systemSettingService.UpdateDefaultPosition(area, line, position);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Appending instead of assigning keeps any text already in msg, although when the
                // service call throws no text has been assigned yet.
                msg += ex.Message;
            }
            // The decision comes after the try/catch so both paths share it: any non-empty text
            // fails, and an empty result gives Success() with no payload. This is a GET that
            // changes data, with area, line and position read from the query string; a missing
            // position binds as 0.
            if (msg.NotEmpty())
            {
                return Failure(msg);
            }
            return Success();
        }

        /// <summary>
        /// 查询自动分选配置列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="separatorLine"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getRulerSeparatorRuleSettingList")]
        public IActionResult GetRulerSeparatorRuleSettingList(string workOrder,string separatorLine)
        {
            
            try
            {
                // Builds the response by copying each stored rule field by field into
                // GetRulerSeparatorRuleSettingListResponse and adding the names of the defect
                // groups attached to it. A field added to the response type stays empty unless a
                // copy line is added here.
                var resList = new List<GetRulerSeparatorRuleSettingListResponse>();
                var list = _systemSettingService.GetRulerSeparatorRuleSettingList(workOrder, separatorLine);
                // The defect-group query runs only when at least one rule exists; with none, an
                // empty list is returned as a success without a second service call.
                if (list.Count() > 0)
                {
                    // Fetched once for all rules and matched in memory below, instead of one query
                    // per rule; each rule then scans this whole list.
                    var defectGroupList = _systemSettingService.GetRulerSeparatorRuleSettingDefectGroupList();

                    foreach (var item in list)
                    {
                        var request = new GetRulerSeparatorRuleSettingListResponse();
                        request.id = item.id;
                        request.workorder = item.workorder;
                        request.Serial_status = item.Serial_status;
                        request.El_Grade = item.El_Grade;
                        request.Exterior_grade = item.Exterior_grade;
                        request.Final_grade = item.Final_grade;
                        request.Power_grade = item.Power_grade;
                        request.Current_grade = item.Current_grade;
                        request.Work_areas = item.Work_areas;
                        request.Separator_lines = item.Separator_lines;
                        request.Separator_positions = item.Separator_positions;
                        request.Module_Color = item.Module_Color;
                        request.Battery_Color = item.Battery_Color;
                        request.Temp_Gear = item.Temp_Gear;
                        request.MoreCode_Check = item.MoreCode_Check;
                        request.Nameplate_detection = item.Nameplate_detection;
                        request.Energy_detection = item.Energy_detection;
                        request.Color_detection = item.Color_detection;
                        request.Jxh_grade = item.Jxh_grade;
                        request.ny_result = item.ny_result;
                        // Collects the names of the group rows whose setting_id equals the rule
                        // id. For rules 5 and 7 and group rows (5, A), (5, B), (7, C), rule 5 gets
                        // [A, B] and rule 7 gets [C]; a rule with no rows gets an empty array,
                        // never null.
                        request.defect_group = defectGroupList.Where(x => x.setting_id == item.id).Select(y => y.defect_group_name).ToArray();
                        resList.Add(request);
                    }
                }
                // Reached both with a filled list and with the empty list from the Count check
                // above.
                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加单条自动分选规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addRulerSeparatorRuleSetting")]
        public IActionResult AddRulerSeparatorRuleSetting(AddSeparatorRuleSettingModel model)
        {

            try
            {
                // UserName comes from BaseController and overwrites any User value the client
                // sent, so the stored user is always the one BaseController reports for this
                // request.
                model.User = UserName;
                var resList = _systemSettingService.AddRulerSeparatorRuleSetting(model);
                if (!string.IsNullOrEmpty(resList))
                {
                    return Failure(resList);
                }
                return Success(model);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 添加自动分选规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addSeparatorRuleSettingMultiple")]
        public IActionResult AddSeparatorRuleSettingMultiple(AddSeparatorRuleSettingMultipleModel model)
        {

            try
            {
                // Both the user and the creation time are set on the server before the service
                // call, replacing any values posted by the client; one timestamp is taken for the
                // whole batch.
                model.user = UserName;
                model.create_time = DateTime.Now.Lucid();
                var resList = _systemSettingService.AddSeparatorRuleSettingMultiple(model);
                    // The service result is returned as success without inspection; only an
                    // exception leads to the generic failure.
                    return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteSeparatorRuleSetting")]
        public IActionResult DeleteSeparatorRuleSetting(DeleteSeparatorRuleSettingModel model)
        {
            try
            {
                // Deletion result is wrapped in Success without checks, like the other
                // rule-setting calls that do not return an error text.
                var resList = _systemSettingService.DeleteRulerSeparatorRuleSetting(model);

                return Success(resList);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 方案定义
        /// <summary>
        /// 新增方案
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/addRule")]
        public IActionResult AddRule(AddRuleModel model)
        {
            try
            {
                // New schemes are validated by the service; a non-empty text is returned as the
                // failure.
                var validate = _systemSettingService.AddRule(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 编辑方案
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/editRule")]
        public IActionResult EditRule(AddRuleModel model)
        {
            try
            {
                // Editing reuses AddRuleModel, so the edit request has the same shape as the add
                // request; the service decides which rule to change.
                var validate = _systemSettingService.EditRule(model);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 锁定方案
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/lockRule")]
        public IActionResult LockRule(string ruleCode)
        {
            try
            {
                // ruleCode comes from the query string and is echoed back on success; lock rules
                // are enforced by the service.
                var validate = _systemSettingService.LockRule(ruleCode);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(ruleCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 解锁
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/unLockRule")]
        public IActionResult UnLockRule(string ruleCode)
        {
            try
            {
                // Unlock mirrors LockRule: same parameter, same error-text contract, same echo.
                var validate = _systemSettingService.UnLockRule(ruleCode);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(ruleCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 启用/禁用方案
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/changeRuleStatus")]
        public IActionResult ChangeRuleStatus(string ruleCode, long flag)
        {
            try
            {
                // flag is a long from the query string and is forwarded unchanged; a missing flag
                // binds as 0.
                var validate = _systemSettingService.ChangeRuleStatus(ruleCode, flag);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(ruleCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 删除方案
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteRule")]
        public IActionResult DeleteRule(string ruleCode)
        {
            try
            {
                // The current UserName is passed with the rule code, so the service receives who
                // asked for the deletion.
                var useName = UserName;
                var validate = _systemSettingService.DeleteRule(ruleCode, useName);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success(ruleCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        /// <summary>
        /// 更新段
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateRuleSection")]
        public IActionResult UpdateRuleSection(UpdateRuleSectionModel model)
        {
            // No try/catch: an exception from UpdateRuleSection propagates instead of becoming
            // 操作异常.
            var validate = _systemSettingService.UpdateRuleSection(model);
            if (!string.IsNullOrEmpty(validate))
            {
                return Failure(validate);
            }
            return Success(model);
        }
        #endregion

        /// <summary>
        /// 释放机台
        /// </summary>
        /// <param name="wksid"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/ReleaseWorkstation")]
        public IActionResult ReleaseWorkstation(string wksid)
        {
            try
            {
                // Releases the given workstation through the service; success returns an empty
                // string.
                var validate = _systemSettingService.ReleaseWorkstation(wksid);
                if (!string.IsNullOrEmpty(validate))
                {
                    return Failure(validate);
                }
                return Success("");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }

        #region 系统软件联动
        /// <summary>
        /// 获取系统变量配置信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/appSetting/getSysVarsInfo")]
        public IActionResult GetSysVarsInfo(string name)
        {
            try
            {
                // Reads a configuration value by name directly through Config, not through the
                // service. Null or empty yields Failure() with no message, so an unknown name and
                // an empty value look the same to the client; note the api/appSetting prefix on
                // this route.
                var validate = Config.Get(name);
                if(string.IsNullOrEmpty(validate))
                {
                    return Failure();
                }
                return Success(validate);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.Line2(130603, "操作异常"));
        }
        #endregion

        #region 网络扫描枪配置
        /// <summary>
        /// 获取网络扫描枪列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/listNetScanner")]
        public IActionResult ListNetScanner()
        {
            try
            {
                // Exceptions here are not logged; the exception object itself is passed to
                // Failure(ex), which differs from the generic 操作异常 path of the other actions.
                return Success(_systemSettingService.ListNetScanner());
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        /// <summary>
        /// 添加新的网络扫描枪
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/addNetScanner")]
        public IActionResult AddNetScanner()
        {
            // A GET that creates: a new blank ConfigNetScanner is handed to AddNetScanner, and
            // after a successful add that same instance is returned to the client.
            var record = new Infrastructure.Entity.L8.ConfigNetScanner();
            var result = _systemSettingService.AddNetScanner(record);
            // IsEmpty on the result text is the success test; any other text is returned as the
            // failure message.
            if (!result.IsEmpty())
            {
                return Failure(result);
            }

            return Success(record);
        }
        /// <summary>
        /// 获取指定ID的记录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/getNetScanner")]
        public IActionResult GetNetScanner(string key)
        {
            // key comes from the query string unchecked; the lookup result decides the answer.
            var record = _systemSettingService.GetNetScanner(key);
            // The entity type supports the ! operator; a true result here is treated as a missing
            // record and answered with 记录不存在 ('record does not exist').
            if (!record)
            {
                return Failure(Lang.KH2(20595, "记录不存在"));
            }

            return Success(record);
        }
        /// <summary>
        /// 删除指定ID的记录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/deleteNetScanner")]
        public IActionResult DeleteNetScanner(string key)
        {
            // Deletion by key with the error-text contract; success carries no payload.
            var result = _systemSettingService.DeleteNetScanner(key);
            if (!result.IsEmpty())
            {
                return Failure(result);
            }

            return Success();
        }
        /// <summary>
        /// 更新记录
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateNetScanner")]
        public IActionResult UpdateNetScanner(Infrastructure.Entity.L8.ConfigNetScanner record)
        {
            // Rejects the request with 请求参数无效 ('invalid request parameters') when the bound record
            // tests true under the entity's ! operator.
            if (!record)
            {
                return Failure(Lang.KH2(20596, "请求参数无效"));
            }

            // An empty key is rejected before any lookup.
            if (record.Key.IsEmpty())
            {
                return Failure(Lang.KH2(20596, "请求参数无效"));
            }

            // The key is passed through SafeKey(255) and the result is rejected if empty, so only
            // the processed key is used for the lookup below.
            var key = record.Key.SafeKey(255);
            if (key.IsEmpty())
            {
                return Failure(Lang.KH2(20596, "请求参数无效"));
            }

            // The stored record is loaded first, so an update can only change an existing entry;
            // an unknown key stops here with 记录不存在.
            var recordOld = _systemSettingService.GetNetScanner(key);
            if (!recordOld)
            {
                return Failure(Lang.KH2(20595, "记录不存在"));
            }

            // Only wks_id, address and port are copied from the request onto the loaded record;
            // any other field in the posted record is ignored.
            recordOld.wks_id = record.wks_id;
            recordOld.address = record.address;
            recordOld.port = record.port;

            // The loaded record, not the posted one, goes to the service and becomes the response
            // body.
            var result = _systemSettingService.UpdateNetScanner(recordOld);
            if (!result.IsEmpty())
            {
                return Failure(result);
            }

            return Success(recordOld);
        }
        #endregion

        #region PLC相关
        /// <summary>
        /// 获取PLC配置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/listPlcSetting")]
        public IActionResult ListPlcSetting()
        {
            try
            {
                // Like ListNetScanner, exceptions go straight to Failure(ex) without logging.
                return Success(_systemSettingService.ListPlcSettings());
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        /// <summary>
        /// 添加新的PLC配置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/addPlcSetting")]
        public IActionResult AddPlcSetting()
        {
            // A GET that creates a blank config_workstation_plc record through AddPlcSetting and
            // returns that same instance on success.
            var record = new Infrastructure.Entity.L8.config_workstation_plc();
            var result = _systemSettingService.AddPlcSetting(record);
            if (!result.IsEmpty())
            {
                return Failure(result);
            }

            return Success(record);
        }
       
        /// <summary>
        /// 删除指定ID的记录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/deletePlcSetting")]
        public IActionResult DeletePlcSetting(string key)
        {
            // Deletion by key; a non-empty service text is returned as the failure.
            var result = _systemSettingService.DeletePlcSetting(key);
            if (!result.IsEmpty())
            {
                return Failure(result);
            }

            return Success();
        }
        /// <summary>
        /// 更新记录
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updatePlcSetting")]
        public IActionResult UpdatePlcSetting(Infrastructure.Entity.L8.config_workstation_plc record)
        {
            // Same validation sequence as UpdateNetScanner: falsy record, empty key and an empty
            // SafeKey(255) result all give 请求参数无效.
            if (!record)
            {
                return Failure(Lang.KH2(20596, "请求参数无效"));
            }

            if (record.Key.IsEmpty())
            {
                return Failure(Lang.KH2(20596, "请求参数无效"));
            }

            var key = record.Key.SafeKey(255);
            if (key.IsEmpty())
            {
                return Failure(Lang.KH2(20596, "请求参数无效"));
            }

            // Only an existing setting can be updated; the lookup uses the processed key.
            var recordOld = _systemSettingService.GetPlcSetting(key);
            if (!recordOld)
            {
                return Failure(Lang.KH2(20595, "记录不存在"));
            }
            // The eight PLC connection fields are copied from the request onto the loaded record;
            // all other fields keep their stored values.
            recordOld.wks_id = record.wks_id;
            recordOld.plc_type = record.plc_type;
            recordOld.plc_ip = record.plc_ip;
            recordOld.plc_port = record.plc_port;
            recordOld.plc_name = record.plc_name;
            recordOld.plc_heart = record.plc_heart;
            recordOld.plc_arrived = record.plc_arrived;
            recordOld.plc_result = record.plc_result;
            // The loaded record is both what the service saves and what the client receives.
            var result = _systemSettingService.UpdatePlcSetting(recordOld);
            if (!result.IsEmpty())
            {
                return Failure(result);
            }

            return Success(recordOld);
        }
        #endregion

        #region 更新盛装容器仓位及每盘数量操作
        /// <summary>
        /// 获取盛装容器仓位列表
        /// </summary>
        /// <param name="line_id"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/listSeparatorPosition")]
        public IActionResult ListSeparatorPosition(string line_id)
        {
            try
            {
                // The explicit cast requires the object returned by the service to be a
                // List<object>; otherwise it throws InvalidCastException, which the catch returns
                // through Failure(ex).
                return Success((List<object>)_systemSettingService.ListSeparatorPosition(line_id));
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        /// <summary>
        /// 更新盛装容器仓位及每盘数量
        /// </summary>
        /// <param name="separator_position_id"></param>
        /// <param name="full_qty"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/updateSeparatorPosition")]
        public IActionResult UpdateSeparatorPosition(string separator_position_id, int full_qty)
        {
            try
            {
                // full_qty comes from the query string and a missing value binds as 0; the service
                // result is returned as success without inspection.
                return Success(_systemSettingService.UpdateSeparatorPosition(separator_position_id, full_qty));
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        /// <summary>
        /// 查询当前产线下仓位是否存在条码
        /// </summary>
        /// <param name="line_id"></param>
        /// <param name="serial_nbr"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/sysSetting/listSeparatorPositionSerial")]
        public IActionResult ListSeparatorPositionSerial(string line_id, string serial_nbr, string position)
        {
            try
            {
                // Same cast rule as ListSeparatorPosition; the three filters are passed unchecked.
                return Success((List<object>)_systemSettingService.ListSeparatorPositionSerial(line_id, serial_nbr, position));
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        /// <summary>
        /// 删除当前产线下仓位中的条码
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/deleteSeparatorPositionSerial")]
        public IActionResult DeleteSeparatorPositionSerial(string id)
        {
            try
            {
                // The id comes from the query string; the service result is wrapped in Success
                // without checks.
                return Success(_systemSettingService.DeleteSeparatorPositionSerial(id));
            }
            catch (Exception ex)
            {
                return Failure(ex);
            }
        }
        #endregion

        #region 叠片分线
        /// <summary>
        /// 叠片分线
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/sysSetting/SaveDividing")]
        public IActionResult SaveDividing(string serial_nbr, string wks_id)
        {
            // The barcode is checked before the machine, so a request missing both reports 未指定条码
            // ('no barcode specified') first.
            if (serial_nbr.IsEmpty())
            {
                return Failure("未指定条码。");
            }

            // An empty wks_id gives 未指定机台 ('no machine specified').
            if (wks_id.IsEmpty())
            {
                return Failure("未指定机台。");
            }

            // No try/catch around this call: an exception propagates instead of becoming 操作异常.
            var result = _systemSettingService.SaveDividing(serial_nbr, wks_id);
            if (result.NotNull())
            {
                return Success(result);
            }
            // A null result means no split line was found and gives 未获取到对应分线 ('no matching split
            // line obtained').
            return Failure("未获取到对应分线");
        }
        #endregion

    }
}
