/*
 * Serves the api/sysSetting endpoints and api/appSetting/getSysVarsInfo as thin actions that bind
 * the request, call the matching ISystemSettingService method and wrap the outcome with
 * BaseController's Success or Failure. Write actions mostly follow an error-text contract where
 * null or empty means success and any other text becomes the failure message. No action here has a
 * try/catch, so exceptions from the service or from explicit argument checks leave the action for
 * the framework pipeline. A few actions add logic of their own: the caller's UserName is attached
 * to several requests, rule listings are joined with their defect groups, copying runs inside
 * StringLocker.InLock, and record updates validate a key before copying selected fields onto the
 * stored record.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using Apewer;
using System.Collections.Generic;
using Apewer.Internals;
using WebMes_L8.Core;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

using static Extensions;

namespace WebMes_L8.Controllers.System
{
    /// <summary>
    /// 系统设置相关
    /// </summary>
    [ApiController]
    public class SystemSettingController : BaseController
    {
        /// <summary>
        /// Injected logger; no action in this class writes to it.
        /// </summary>
        private readonly ILogger<SystemSettingController> _logger;
        /// <summary>
        /// Injected service that does the work for every action except GetSysVarsInfo, which reads
        /// Config directly.
        /// </summary>
        private readonly ISystemSettingService _systemSettingService;

        /// <summary>
        /// Stores the two container-supplied dependencies; the class holds no other state between
        /// requests.
        /// </summary>
        public SystemSettingController(ILogger<SystemSettingController> logger, ISystemSettingService systemSettingService)
        {
            _logger = logger;
            _systemSettingService = systemSettingService;
        }

        /// <summary>
        /// Returns the service list unchanged.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getMaterialBindStation")]
        public IActionResult GetMaterialBindStation()
        {
            var list = _systemSettingService.GetDataList();
            return Success(list);
        }

        /// <summary>
        /// Error-text contract; on success only PartTypeCode of the posted model is returned.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addMaterialBindStation")]
        public IActionResult AddMaterialBindStation(AddMaterialBindStationModel model)
        {
            var res =  _systemSettingService.AddMaterialBindStation(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model.PartTypeCode);
        }

        /// <summary>
        /// id is bound from the query string; a missing id binds as 0 and is passed on unchanged.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deleteMaterialBindStation")]
        public IActionResult DelMaterialBindStation(int id)
        {
            var res = _systemSettingService.DeleteMaterialBindStation(id);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }
        
        /// <summary>
        /// On success only model.Id is returned.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/updateSourceFlag")]
        public IActionResult UpdateSourceFlag(UpdateSourceModel model)
        {
            var res =  _systemSettingService.UpdateSourceFlag(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model.Id);
        }
        
        /// <summary>
        /// The POST body carries the filter model; the service list is returned without checks.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/getSourceList")]
        public IActionResult GetSourceList(GetSourceModel model)
        {
            var list =  _systemSettingService.GetSourceList(model);
            return Success(list);
        }
        
        /// <summary>
        /// The service result is wrapped in Success without inspection.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deleteSource")]
        public IActionResult DeleteSource(DeleteSourceModel model)
        {
            var res =  _systemSettingService.DeleteSource(model);
            return Success(res);
        }

        /// <summary>
        /// all=true returns every group; otherwise only active_flag == 1 rows remain, so flags 1,
        /// 0, 1 give two groups. A missing all binds as false.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getDefectGroupList")]
        public IActionResult GetDefectGroupList(bool all)
        {
            var list = _systemSettingService.GetDefectGroupList();
            if (all)
            {
                return Success(list);
            }

            var res = list.Where(x => x.active_flag == 1).ToList();
            return Success(res);
        }

        /// <summary>
        /// The id delivered through the out parameter is the payload only when the error text is
        /// empty.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addDefectGroup")]
        public IActionResult AddDefectGroup(AddDefectGroupModel model)
        {
            var res = _systemSettingService.AddDefectGroup(model, out int groupId);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(groupId);
        }

        /// <summary>
        /// The posted model itself is echoed on success.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/updateDefectGroup")]
        public IActionResult UpdateDefectGroup(UpdateDefectGroupModel model)
        {
            var res = _systemSettingService.UpdateDefectGroup(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        /// <summary>
        /// Uses ChangeDefectTypeModel for groups; the returned text decides the outcome.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/changeDefectGroupActive")]
        public IActionResult changeDefectGroup(ChangeDefectTypeModel model)
        {
            var res = _systemSettingService.ChangeDefectGroup(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        /// <summary>
        /// GetDefectTypeList(groupId) returns untyped elements, so the active filter below reads
        /// each one through dynamic.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getDefectTypeList")]
        public IActionResult GetDefectTypeList(bool all, int groupId)
        {
            var list = _systemSettingService.GetDefectTypeList(groupId);
            if (all)
            {
                return Success(list);
            }

            // active_flag is looked up at run time on each element; an element without that member
            // throws RuntimeBinderException, and only elements whose active_flag compares equal to
            // 1 are kept.
            var res = list.Where(x => ((dynamic)x).active_flag == 1).ToList();
            return Success(res);
        }

        /// <summary>
        /// Same C# name as the filtered action above; the Route attribute getDefectListAll selects
        /// this parameterless overload.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getDefectListAll")]
        public IActionResult GetDefectTypeList()
        {
            return Success(_systemSettingService.GetDefectTypeList());
        }

        /// <summary>
        /// Passes both values to the two-argument GetProcessDefect; a missing defect_type_id binds
        /// as 0.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/ChangeProcessDefectlist")]
        public IActionResult ChangeDefectlist(int defect_type_id, string processcode)
        {
            var list = _systemSettingService.GetProcessDefect(defect_type_id,  processcode);
            return Success(list);
        }
        
        /// <summary>
        /// Only the process code filters this list.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/GetProcessDefectlist")]
        public IActionResult GetDefectlist(string processcode)
        {
            var list = _systemSettingService.GetProcessDefect(processcode);
            return Success(list);
        }

        /// <summary>
        /// The out parameter's value becomes the payload after a successful add.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addDefectType")]
        public IActionResult AddDefectType(AddDefectTypeModel model)
        {
            var res = _systemSettingService.AddDefectType(model, out int defectId);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(defectId);
        }

        [HttpPost]
        [Route("api/sysSetting/updateDefectType")]
        public IActionResult UpdateDefectType(UpdateDefectTypeModel model)
        {
            var res = _systemSettingService.UpdateDefectType(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        /// <summary>
        /// Bool result: false maps to 修改失败 via Lang.Line2 with 130458L, true is returned as the
        /// payload.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/changeDefectTypeActive")]
        public IActionResult ChangeDefectType(ChangeDefectTypeModel model)
        {
            var res = _systemSettingService.ChangeDefectType(model);
            if (!res)
                return Failure(Lang.Line2(130458L, "修改失败"));
            else
                return Success(res);
        }
        
        /// <summary>
        /// flag is forwarded unchanged; missing binds as 0.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getProcessGroupList")]
        public IActionResult GetProcessGroupList(int flag)
        {
            var list = _systemSettingService.GetGroupList(flag);
            return Success(list);
        }
        
        /// <summary>
        /// Returns the id from the out parameter on success.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addProcessGroup")]
        public IActionResult AddProcessGroup(AddProcessGroupModel model)
        {
            var res = _systemSettingService.AddProcessGroup(model, out int groupId);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(groupId);
        }
        
        [HttpPost]
        [Route("api/sysSetting/updateProcessGroup")]
        public IActionResult UpdateProcessGroup(UpdateProcessGroupModel model)
        {
            var res = _systemSettingService.UpdateProcessGroup(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getProcessList")]
        public IActionResult GetProcessList(int groupId)
        {
            var list = _systemSettingService.GetProcess(groupId);
            return Success(list);
        }
        
        [HttpPost]
        [Route("api/sysSetting/saveProcess")]
        public IActionResult SaveProcess(SaveProcessModel model)
        {
            var res = _systemSettingService.SaveProcess(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        /// <summary>
        /// Bool result handled the same way as ChangeDefectType.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/changeProcessMakeupStation")]
        public IActionResult changeProcessMakeupStation(ChangeProcessMakeupStationModel model)
        {
            var res = _systemSettingService.ChangeProcessMakeupStation(model);
            if (!res)
                return Failure(Lang.Line2(130458L, "修改失败"));
            else
                return Success(res);
        }
        
        /// <summary>
        /// areaCode is passed to GetQTimeWo without checks.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getQTimeWoList")]
        public IActionResult GetQTimeWoList(string areaCode)
        {
            var list = _systemSettingService.GetQTimeWo(areaCode);
            return Success(list);
        }
        
        [HttpPost]
        [Route("api/sysSetting/getWoControllerList")]
        public IActionResult GetWoControllerList(SearchQTimeModel model)
        {
            var list = _systemSettingService.GetWoControllerList(model);
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getComprehensiveList")]
        public IActionResult GetComprehensiveList(string areaCode)
        {
            var list = _systemSettingService.GetComprehensiveList(areaCode);
            return Success(list);
        }
        
        /// <summary>
        /// The Q-time writes in this block follow the error-text contract and echo their posted
        /// model; each Wo action has a Wks counterpart with its own model type.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addWoController")]
        public IActionResult AddWoController(AddQTimeWoModel model)
        {
            var res = _systemSettingService.AddWoController(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/addWksController")]
        public IActionResult AddWksController(AddQTimeWksModel model)
        {
            var res = _systemSettingService.AddWksController(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/updateWoController")]
        public IActionResult UpdateWoController(UpdateQTimeWoModel model)
        {
            var res = _systemSettingService.UpdateWoController(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/updateWksController")]
        public IActionResult UpdateWksController(UpdateQTimeWksModel model)
        {
            var res = _systemSettingService.UpdateWksController(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/deleteWoController")]
        public IActionResult DeleteWoController(DeleteQTimeWoModel model)
        {
            var res = _systemSettingService.DeleteWoController(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/deleteWksController")]
        public IActionResult DeleteWksController(DeleteQTimeWksModel model)
        {
            var res = _systemSettingService.DeleteWksController(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        [HttpGet]
        [Route("api/sysSetting/getFinalGradeList")]
        public IActionResult GetFinalGradeList()
        {
            var list = _systemSettingService.GetFinalGradeList();
            return Success(list);
        }
        
        [HttpPost]
        [Route("api/sysSetting/addFinalGrade")]
        public IActionResult AddFinalGrade(AddFinalGradeModel model)
        {
            var res = _systemSettingService.AddFinalGrade(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        /// <summary>
        /// Update reuses AddFinalGradeModel as its request type.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/updateFinalGrade")]
        public IActionResult UpdateFinalGrade(AddFinalGradeModel model)
        {
            var res = _systemSettingService.UpdateFinalGrade(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/deleteFinalGrade")]
        public IActionResult DeleteFinalGrade(DeleteGradeModel model)
        {
            var res = _systemSettingService.DeleteFinalGrade(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        [HttpGet]
        [Route("api/sysSetting/getMarkLabelList")]
        public IActionResult GetMarkLabelList()
        {
            var list = _systemSettingService.GetMarkLabel();
            return Success(list);
        }
        
        [HttpPost]
        [Route("api/sysSetting/addMarkLabel")]
        public IActionResult AddMarkLabel(AddMarkLabelModel model)
        {
            var res = _systemSettingService.AddMarkLabel(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/updateMarkLabel")]
        public IActionResult UpdateMarkLabel(UpdateMarkLabelModel model)
        {
            var res = _systemSettingService.UpdateMarkLabel(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        /// <summary>
        /// markLabelId is a simple type, so it is read from the query string even on this POST.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deleteMarkLabel")]
        public IActionResult DeleteMarkLabel(string markLabelId)
        {
            var res = _systemSettingService.DeleteMarkLabel(markLabelId);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }
        
        [HttpPost]
        [Route("api/sysSetting/changeMarklabelStatus")]
        public IActionResult ChangeMarklabelStatus(UpdateMarkLabelStatusModel model)
        {
            var res = _systemSettingService.ChangeMarkLabel(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }
        

        [HttpGet]
        [Route("api/sysSetting/getDfSourceListByGroupName")]
        public IActionResult GetDfSourceListByGroupName(string groupName)
        {
            var list = _systemSettingService.GetDfSourceListByGroupName(groupName);
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getMiscellaneousList")]
        public IActionResult GetMiscellaneousList()
        {
            var list = _systemSettingService.GetMiscellaneousList();
            return Success(list);
        }
        
        /// <summary>
        /// Shares its path with the POST GetWorkStationList below; the HTTP verb selects the
        /// action.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getWorkStationList")]
        public IActionResult GetWorkStationList()
        {
            var list = _systemSettingService.GetWorkStationList();
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getElGradeMappingList")]
        public IActionResult GetElGradeMappingList()
        {
            var list = _systemSettingService.GetElGradeMappingList();
            return Success(list);
        }
        
        [HttpPost]
        [Route("api/sysSetting/addElGradeMapping")]
        public IActionResult AddElGradeMapping(MappingAddModel model)
        {
            var res = _systemSettingService.AddElGradeMapping(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/deleteElGradeMapping")]
        public IActionResult DeleteElGradeMapping(DelCfgElMappingModel model)
        {
            var res = _systemSettingService.DeleteElGradeMapping(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        /// <summary>
        /// null is passed for the line id, and the caller's UserName is passed to the service along
        /// with the area and process filters.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getWorkStationListForShow")]
        public IActionResult GetWorkStationListForShow([FromQuery]string areaCode, string processCode)
        {
            var list = _systemSettingService.GetWorkStationListForShow(areaCode, null, processCode, UserName);
            return Success(list);
        }
        
        /// <summary>
        /// Explicit [FromQuery] on all three values: they are read from the query string even
        /// though this is a POST, and UserName is added as a fourth argument.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/getWorkStationList")]
        public IActionResult GetWorkStationList([FromQuery]string areaCode, [FromQuery]string lineId, [FromQuery]string processCode)
        {
            var list = _systemSettingService.GetWorkStationListForShow(areaCode, lineId, processCode, UserName);
            return Success(list);
        }
        
        /// <summary>
        /// Station writes use the error-text contract and echo the posted model.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addWorkStation")]
        public IActionResult AddWorkStation(AddWorkStationModel model)
        {
            var res = _systemSettingService.AddWorkStation(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        [HttpPost]
        [Route("api/sysSetting/addWorkStationBatch")]
        public IActionResult AddWorkStationBatch(AddWorkStationBatchModel model)
        {
            var res = _systemSettingService.AddWorkStationBatch(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/updateWorkStation")]
        public IActionResult UpdateWorkStation(UpdateWorkStationModel model)
        {
            var res = _systemSettingService.UpdateWorkStation(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        /// <summary>
        /// On success the incoming wksId is echoed.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deleteWorkStation")]
        public IActionResult DeleteWorkStation(string wksId)
        {
            var res = _systemSettingService.DeleteWorkStation(wksId);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(wksId);
        }

        [HttpGet]
        [Route("api/sysSetting/getStationAttribute")]
        public IActionResult GetStationAttribute()
        {
            var list = _systemSettingService.GetStationAttribute();
            return Success(list);
        }
        
        [HttpPost]
        [Route("api/sysSetting/updateStationAttribute")]
        public IActionResult UpdateStationAttribute(UpdateStationAttributeModel model)
        {
            var res = _systemSettingService.UpdateStationAttribute(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        [HttpGet]
        [Route("api/sysSetting/getEquipmentParamList")]
        public IActionResult GetEquipmentParamList()
        {
            var list = _systemSettingService.GetEquipmentParamList();
            return Success(list);
        }
        
        [HttpPost]
        [Route("api/sysSetting/addEquipmentParam")]
        public IActionResult AddEquipmentParam(AddEquipmentParamModel model)
        {
            var res = _systemSettingService.AddEquipmentParam(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/updateEquipmentParam")]
        public IActionResult UpdateEquipmentParam(UpdateEquipmentParamModel model)
        {
            var res = _systemSettingService.UpdateEquipmentParam(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        /// <summary>
        /// The whole LaminatRequest goes to insertOrUpdateData; its text decides the result.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/LaminatSetting")]
        public IActionResult LaminatSetting(LaminatRequest model)
        {
            var res = _systemSettingService.insertOrUpdateData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
            
        }

        [HttpPost]
        [Route("api/sysSetting/LaminatDestinationSetting")]
        public IActionResult LaminatDestinationSetting(LaminatDestinationRequest model)
        {
            var res = _systemSettingService.insertOrUpdateLaminatDestinationData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);

        }

        [HttpGet]
        [Route("api/sysSetting/GetLaminatSettingList")]
        public IActionResult GetLaminatSettingList()
        {
            var list = _systemSettingService.GetLaminatList();
            return Success(list);
        }

        [HttpGet]
        [Route("api/sysSetting/GetLaminatDestinationList")]
        public IActionResult GetLaminatDestinationList()
        {
            var list = _systemSettingService.GetLaminatDestinationList();
            return Success(list);
        }

        /// <summary>
        /// Route deletLaminat; the C# name DeleteEquipmentParam is shared with the string overload
        /// below, and routing uses the Route attribute only.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deletLaminat")]
        public IActionResult DeleteEquipmentParam(LaminatRequest model)
        {
            var res = _systemSettingService.DeletelaminatData(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }

        [HttpPost]
        [Route("api/sysSetting/DeleteLaminatDestinationSetting")]
        public IActionResult DeleteLaminatDestinationSetting(LaminatDestinationRequest model)
        {
            var res = _systemSettingService.DeleteLaminatDestinationSetting(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }


        /// <summary>
        /// eqpId and paramName together identify the parameter; both come from the query string.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deleteEquipmentParam")]
        public IActionResult DeleteEquipmentParam(string eqpId, string paramName)
        {
            var res = _systemSettingService.DeleteEquipmentParam(eqpId, paramName);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }
        
        /// <summary>
        /// shiftType is an int here and binds as 0 when absent.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getShiftTypeList")]
        public IActionResult GetShiftTypeList([FromQuery]int shiftType)
        {
            var list = _systemSettingService.GetShiftTypeList(shiftType);
            return Success(list);
        }

        [HttpGet]
        [Route("api/sysSetting/getShiftList")]
        public IActionResult GetShiftList()
        {
            var list = _systemSettingService.GetShiftList();
            return Success(list);
        }

        /// <summary>
        /// Here shiftType is a string and is passed on as text.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getShiftTypeShowList")]
        public IActionResult GetShiftTypeShowList([FromQuery]string shiftType)
        {
            var list = _systemSettingService.GetShiftTypeShowList(shiftType);
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getShiftTypeTimeList")]
        public IActionResult GetShiftTypeTimeList([FromQuery]int shiftType)
        {
            var list = _systemSettingService.GetShiftTypeTimeList(shiftType);
            return Success(list);
        }
        
        /// <summary>
        /// Reuses the C# name GetShiftTypeTimeList but calls GetProcessCode; its route differs.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getProcessCodeByAreacode")]
        public IActionResult GetShiftTypeTimeList([FromQuery]string code)
        {
            var list = _systemSettingService.GetProcessCode(code);
            return Success(list);
        }
        
        [HttpPost]
        [Route("api/sysSetting/updateShiftType")]
        public IActionResult UpdateShiftType(UpdateShiftTimeModel model)
        {
            var res = _systemSettingService.UpdateShiftType(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        /// <summary>
        /// The service result is returned as success without inspection.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/updateUserShift")]
        public IActionResult UpdateUserShift(UpdateSelectionModel model)
        {
            var res =  _systemSettingService.UpdateUserShift(model);
            return Success(res);
        }


        #region 当前机台作业

        [HttpGet]
        [Route("api/sysSetting/getSeparatorLineList")]
        public IActionResult GetSeparatorLineList(string areaCode)
        {
            var list = _systemSettingService.GetSeparatorLineList(areaCode);
            return Success(list);
        }

        [HttpGet]
        [Route("api/sysSetting/getWoOrderForSeparator")]
        public IActionResult GetWoOrderForSeparator(string areaCode)
        {
            var list = _systemSettingService.GetWoOrderForSeparator(areaCode);
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getStatusForSeparator")]
        public IActionResult GetStatusForSeparator()
        {
            var list = _systemSettingService.GetStatusForSeparator();
            return Success(list);
        }

        /// <summary>
        /// The three grade endpoints call GetElForSeparator and differ only in the fixed second
        /// argument: el_grade, exterior_grade or final_grade.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getElForSeparator")]
        public IActionResult GetElForSeparator(string workOrder)
        {
            var list = _systemSettingService.GetElForSeparator(workOrder, "el_grade");
            return Success(list);
        }

        [HttpGet]
        [Route("api/sysSetting/getExteriorForSeparator")]
        public IActionResult GetExteriorForSeparator(string workOrder)
        {
            var list = _systemSettingService.GetElForSeparator(workOrder,"exterior_grade");
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getFinalGradeForSeparator")]
        public IActionResult GetFinalGradeForSeparator(string workOrder)
        {
            var list = _systemSettingService.GetElForSeparator(workOrder, "final_grade");
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getColorForSeparator")]
        public IActionResult GetColorForSeparator()
        {
            var list = _systemSettingService.GetColorForSeparator();
            return Success(list);
        }
        [HttpGet]
        [Route("api/sysSetting/getColorForCell")]
        public IActionResult GetColorForCell()
        {
            var list = _systemSettingService.GetColorForCell();
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getCurrentForSeparator")]
        public IActionResult GetCurrentForSeparator(string workOrder)
        {
            var list = _systemSettingService.GetCurrentForSeparator(workOrder);
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getPowerForSeparator")]
        public IActionResult GetPowerForSeparator(string workOrder)
        {
            var list = _systemSettingService.GetPowerForSeparator(workOrder);
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getTempGradeGear")]
        public IActionResult GetTempGradeGear(string workOrder)
        {
            var list = _systemSettingService.GetTempGradeGear(workOrder);
            return Success(list);
        }
        
        [HttpGet]
        [Route("api/sysSetting/getPositionsList")]
        public IActionResult GetPositionsList(string lineId)
        {
            var list = _systemSettingService.GetPositionsList(lineId);
            return Success(list);
        }
        /// <summary>
        /// Returns the default position together with the position list for the area and line.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getDefaultPosition")]
        public IActionResult getDefaultPosition(string area,string lineId)
        {
            var data = _systemSettingService.GetDefaultPositionAndList(area, lineId);
            return Success(data);
        }
        /// <summary>
        /// A GET that changes data. position binds as int from the query, so a non-numeric value is
        /// rejected with HTTP 400 by [ApiController] and a missing one becomes 0.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/updateDefaultPosition")]
        public IActionResult updateDefaultPosition(string area, string line, int position)
        {
            // The static Logger writes the user and the three values before the service call, so
            // the attempt is recorded even when the update then fails or throws.
            Logger.Write("UpdateDefaultPosition", "User = " + UserName, "Area = " + area, "Line = " + line, $"Position = {position}");
            // The int position is handed to the service as text, so 3 becomes "3".
            var resultText = _systemSettingService.UpdateDefaultPosition(area, line, position.ToString());
            // Any non-empty result gives Failure() with no message; the service text is not passed
            // to the client.
            if (resultText.IsEmpty())
            {
                return Success();
            }
            else
                return Failure();
        }
        
        /// <summary>
        /// Copies each stored rule field by field into the response type and adds its defect-group
        /// names; a new response field stays empty unless a copy line is added here.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/getRulerSeparatorRuleSettingList")]
        public IActionResult GetRulerSeparatorRuleSettingList(string workOrder, string separatorLine)
        {
            var response = new List<GetRulerSeparatorRuleSettingListResponse>();
            var dataSourceList = _systemSettingService.GetRulerSeparatorRuleSettingList(workOrder, separatorLine);
            // The group list is fetched only when rules exist; with none, an empty list is
            // returned as success.
            if (dataSourceList.Count() > 0)
            {
                var groupList = _systemSettingService.GetRulerSeparatorRuleSettingDefectGroupList();
                foreach (var item in dataSourceList)
                {
                    var model = new GetRulerSeparatorRuleSettingListResponse();

                    model.id = item.id;
                    model.workorder = item.workorder;
                    model.Serial_status = item.Serial_status;
                    model.El_Grade = item.El_Grade;
                    model.Exterior_grade = item.Exterior_grade;
                    model.Final_grade = item.Final_grade;
                    model.Power_grade = item.Power_grade;
                    model.Current_grade = item.Current_grade;
                    model.Work_areas = item.Work_areas;
                    model.Separator_lines = item.Separator_lines;
                    model.Separator_positions = item.Separator_positions;
                    model.Module_Color = item.Module_Color;
                    model.Battery_Color = item.Battery_Color;
                    model.Temp_Gear = item.Temp_Gear;
                    model.MoreCode_Check = item.MoreCode_Check;
                    model.Nameplate_detection = item.Nameplate_detection;
                    model.Energy_detection = item.Energy_detection;
                    model.Color_detection = item.Color_detection;
                    model.Jxh_grade = item.Jxh_grade;
                    model.ny_result = item.ny_result;
                    // Names of group rows whose setting_id matches the rule: for rows (5, A), (5,
                    // B), (7, C), rule 5 gets [A, B]; a rule without rows gets an empty array.
                    model.defect_group = groupList.Where(x => x.setting_id == item.id).Select(y => y.defect_group_name).ToArray();
                    response.Add(model);
                }
            }
            return Success(response);
        }

        /// <summary>
        /// UserName overwrites any User value in the posted model before the service sees it.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addRulerSeparatorRuleSetting")]
        public IActionResult AddRulerSeparatorRuleSetting(AddSeparatorRuleSettingModel model)
        {
            model.User = UserName;
            var res = _systemSettingService.AddRulerSeparatorRuleSetting(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }

        /// <summary>
        /// User and creation time are set on the server before the call, replacing posted values;
        /// the result is returned without inspection.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addSeparatorRuleSettingMultiple")]
        public IActionResult AddSeparatorRuleSettingMultiple(AddSeparatorRuleSettingMultipleModel model)
        {
            model.user = UserName;
            model.create_time = DateTime.Now.Lucid(true, true, true);
            var result = _systemSettingService.AddSeparatorRuleSettingMultiple(model);
            return Success(result);
        }

        [HttpPost]
        [Route("api/sysSetting/copySeparatorRuleSetting")]
        public IActionResult CopySeparatorRuleSetting(CopySeparatorRuleSetting request)
        {
            // The three checks run in this order, so the first empty field is the one named in the
            // ArgumentNullException; nothing here catches it.
            if (request.SeparatorLine.IsEmpty()) throw new ArgumentNullException("SeparatorLine");
            if (request.Workorder.IsEmpty()) throw new ArgumentNullException("Workorder");
            if (request.Reference.IsEmpty()) throw new ArgumentNullException("Reference");
            
            // The copy runs inside StringLocker.InLock with one fixed key string, so every copy
            // request uses the same key whatever its line, work order or reference.
            return StringLocker.InLock("CopySeparatorRuleSetting", () =>
            {
                var copiedRules = _systemSettingService.CopySeparatorRuleSetting(request.SeparatorLine, request.Workorder, request.Reference, UserName);
                // The response echoes the three request values and puts the service's copied rules
                // under Target.
                return Success(new {request.SeparatorLine, request.Workorder, request.Reference, Target = copiedRules});
            });
        }

        /// <summary>
        /// Deletion result is wrapped in Success without inspection.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deleteSeparatorRuleSetting")]
        public IActionResult DeleteSeparatorRuleSetting(DeleteSeparatorRuleSettingModel model)
        {
            var result = _systemSettingService.DeleteRulerSeparatorRuleSetting(model);
            return Success(result);
        }

        #endregion

        
        #region 规则维护
        /// <summary>
        /// Scheme writes use the error-text contract; add and edit both take AddRuleModel.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/addRule")]
        public IActionResult AddRule(AddRuleModel model)
        {
            var res = _systemSettingService.AddRule(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        [HttpPost]
        [Route("api/sysSetting/editRule")]
        public IActionResult EditRule(AddRuleModel model)
        {
            var res = _systemSettingService.EditRule(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        /// <summary>
        /// ruleCode comes from the query string and is echoed on success.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/lockRule")]
        public IActionResult LockRule(string ruleCode)
        {
            var res = _systemSettingService.LockRule(ruleCode);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(ruleCode);
        }
      
        [HttpPost]
        [Route("api/sysSetting/unLockRule")]
        public IActionResult UnLockRule(string ruleCode)
        {
            var res = _systemSettingService.UnLockRule(ruleCode);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(ruleCode);
        }

        /// <summary>
        /// flag is a long forwarded unchanged; missing binds as 0.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/changeRuleStatus")]
        public IActionResult ChangeRuleStatus(string ruleCode, long flag)
        {
            var res = _systemSettingService.ChangeRuleStatus(ruleCode, flag);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(ruleCode);
        }
        
        
        /// <summary>
        /// UserName is passed with the rule code, so the service learns who deleted it.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deleteRule")]
        public IActionResult DeleteRule(string ruleCode)
        {
            var user = UserName;
            var res = _systemSettingService.DeleteRule(ruleCode, user);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(ruleCode);
        }

        [HttpPost]
        [Route("api/sysSetting/updateRuleSection")]
        public IActionResult UpdateRuleSection(UpdateRuleSectionModel model)
        {
            var res = _systemSettingService.UpdateRuleSection(model);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success(model);
        }
        
        #endregion

        #region L8-3000 工位管理
        /// <summary>
        /// wksid is read from the query string; success returns an empty string.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/ReleaseWorkstation")]
        public IActionResult ReleaseWorkstation([FromQuery] string wksid)
        {
            var res = _systemSettingService.ReleaseWorkstation(wksid);
            if (!string.IsNullOrEmpty(res))
                return Failure(res);
            else
                return Success("");
        }
        #endregion

        /// <summary>
        /// Reads Config directly; a null or empty value gives Failure() with no message, so an
        /// unknown name and an empty value look the same.
        /// </summary>
        [HttpPost]
        [Route("api/appSetting/getSysVarsInfo")]
        public IActionResult GetSysVarsInfo(string name)
        {
            var text = Config.Get(name);
            if (string.IsNullOrEmpty(text))
                return Failure();
            else
                return Success(text);
        }

        [HttpGet]
        [Route("api/sysSetting/listNetScanner")]
        public IActionResult ListNetScanner() => Success(_systemSettingService.ListNetScanner());

        /// <summary>
        /// A GET that creates: a blank ConfigNetScanner goes to AddNetScanner, and after a
        /// successful add that same instance is returned.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/addNetScanner")]
        public IActionResult AddNetScanner()
        {
            var item = new ConfigNetScanner();
            var result = _systemSettingService.AddNetScanner(item);
            if (!result.IsEmpty())
                return Failure(result);
            return Success(item);
        }

        [HttpGet]
        [Route("api/sysSetting/getNetScanner")]
        public IActionResult GetNetScanner(string key)
        {
            // A true result under the entity's ! operator is reported as 记录不存在.
            var item = _systemSettingService.GetNetScanner(key);
            if (!item) return Failure(Lang.KH2(20595L, "记录不存在"));
            return Success(item);
        }

        [HttpGet]
        [Route("api/sysSetting/deleteNetScanner")]
        public IActionResult DeleteNetScanner(string key)
        {
            var result = _systemSettingService.DeleteNetScanner(key);
            if (!result.IsEmpty())
                return Failure(result);
            return Success();
        }

        [HttpPost]
        [Route("api/sysSetting/updateNetScanner")]
        public IActionResult UpdateNetScanner(ConfigNetScanner record)
        {
            // Empty or falsy input is rejected with 请求参数无效 before any lookup.
            if (!record) return Failure(Lang.KH2(20596L, "请求参数无效"));
            if (record.Key.IsEmpty()) return Failure(Lang.KH2(20596L, "请求参数无效"));
            // SafeKey is called here with no length argument; an empty result is rejected on the
            // next line.
            var key = record.Key.SafeKey();

            if (key.IsEmpty()) return Failure(Lang.KH2(20596L, "请求参数无效"));
            // Only existing records can be updated; the lookup uses the processed key.
            var item = _systemSettingService.GetNetScanner(key);
            if (!item) return Failure(Lang.KH2(20595L, "记录不存在"));
            // Only these three fields are copied onto the loaded record, and that record is what
            // the response returns. The service call below receives the loaded record.
            item.wks_id = record.wks_id; item.address = record.address; item.port = record.port;
            
            var result = _systemSettingService.UpdateNetScanner(item);
            if (!result.IsEmpty())
                return Failure(result);
            return Success(item);
        }

        [HttpGet]
        [Route("api/sysSetting/listPlcSetting")]
        public IActionResult ListPlcSetting() => Success(_systemSettingService.ListPlcSettings());

        [HttpGet]
        [Route("api/sysSetting/addPlcSetting")]
        public IActionResult AddPlcSetting()
        {
            // A blank config_workstation_plc instance is added and, on success, returned as it is
            // after the call.
            var item = new config_workstation_plc();
            var result = _systemSettingService.AddPlcSetting(item);
            if (!result.IsEmpty())
                return Failure(result);
            return Success(item);
        }

        [HttpGet]
        [Route("api/sysSetting/deletePlcSetting")]
        public IActionResult DeletePlcSetting(string key)
        {
            var result = _systemSettingService.DeletePlcSetting(key);
            if (!result.IsEmpty())
                return Failure(result);
            return Success();
        }

        [HttpPost]
        [Route("api/sysSetting/updatePlcSetting")]
        public IActionResult UpdatePlcSetting(config_workstation_plc record)
        {
            // Same checks in the same order as UpdateNetScanner: falsy record, empty key, then an
            // empty SafeKey result.
            if (!record) return Failure(Lang.KH2(20596L, "请求参数无效"));
            if (record.Key.IsEmpty()) return Failure(Lang.KH2(20596L, "请求参数无效"));
            var key = record.Key.SafeKey();

            if (key.IsEmpty()) return Failure(Lang.KH2(20596L, "请求参数无效"));
            // An unknown key stops the update with 记录不存在.
            var item = _systemSettingService.GetPlcSetting(key);
            if (!item) return Failure(Lang.KH2(20595L, "记录不存在"));
            // These eight connection fields are copied onto the loaded record, which becomes the
            // response body. The service receives the loaded record.
            item.wks_id = record.wks_id; item.plc_type = record.plc_type; item.plc_ip = record.plc_ip; item.plc_port = record.plc_port;
            item.plc_name = record.plc_name; item.plc_heart = record.plc_heart; item.plc_arrived = record.plc_arrived; item.plc_result = record.plc_result;
            
            var result = _systemSettingService.UpdatePlcSetting(item);
            if (!result.IsEmpty())
                return Failure(result);
            return Success(item);
        }

        #region 分离机部分
        /// <summary>
        /// ToList&lt;object&gt;() copies the service's sequence into a new List&lt;object&gt;
        /// before it is wrapped.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/listSeparatorPosition")]
        public IActionResult ListSeparatorPosition(string line_id) => Success(_systemSettingService.ListSeparatorPosition(line_id).ToList<object>());

        /// <summary>
        /// full_qty binds from the query string; a missing value becomes 0.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/updateSeparatorPosition")]
        public IActionResult UpdateSeparatorPosition(string separator_position_id, int full_qty) => Success(_systemSettingService.UpdateSeparatorPosition(separator_position_id, full_qty));
        /// <summary>
        /// The three filters are passed unchecked, and the result is copied into a
        /// List&lt;object&gt;.
        /// </summary>
        [HttpGet]
        [Route("api/sysSetting/listSeparatorPositionSerial")]
        public IActionResult ListSeparatorPositionSerial(string line_id, string serial_nbr, string position) => Success(_systemSettingService.ListSeparatorPositionSerial(line_id, serial_nbr, position).ToList<object>());

        /// <summary>
        /// The id is taken from the query string and the service result is returned without
        /// inspection.
        /// </summary>
        [HttpPost]
        [Route("api/sysSetting/deleteSeparatorPositionSerial")]
        public IActionResult DeleteSeparatorPositionSerial(string id) => Success(_systemSettingService.DeleteSeparatorPositionSerial(id));

        [HttpPost]
        [Route("api/sysSetting/SaveDividing")]
        public IActionResult SaveDividing(string serial_nbr, string wks_id)
        {
            // The barcode is checked first, so a request missing both values reports 未指定条码.
            if (serial_nbr.IsEmpty())
                return Failure("未指定条码。");
            if (wks_id.IsEmpty())
                return Failure("未指定机台。");

            // A null result means no split line was found and gives 未获取到对应分线.
            var result = _systemSettingService.SaveDividing(serial_nbr, wks_id);
            if (result.NotNull())
                return Success(result);
            else
                return Failure("未获取到对应分线");
        }
        #endregion
    }
}
