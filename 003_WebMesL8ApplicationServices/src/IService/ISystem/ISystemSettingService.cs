/*
 * Groups maintenance operations for plant configuration: defect groups and types, process groups,
 * Q-time controllers, final grades, mark labels, EL grade mapping, workstations, equipment
 * parameters, laminat branching, shifts, separator lines and rules, net scanners and PLC settings.
 * Reads return entity lists, untyped object rows or arrays. Writes mostly answer with a string,
 * and a few return bool or void. The adds for defect groups, defect types and process groups also
 * hand back an int through an out id parameter. Several sections pair Add, Update and Delete
 * members on matching request models.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.ISystem
{
    public interface ISystemSettingService
    {
        List<object> GetDataList();

        string AddMaterialBindStation(AddMaterialBindStationModel model);

        /// <summary>
        /// Deletes by an int id, while AddMaterialBindStation takes a full model and GetDataList
        /// takes no filter.
        /// </summary>
        string DeleteMaterialBindStation(int id);

        /// <summary>
        /// 修改代码类型，需要查重
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        string UpdateSourceFlag(UpdateSourceModel model);

        /// <summary>
        /// Same signature as IOptionService.GetSourceList: takes a GetSourceModel and returns
        /// untyped rows.
        /// </summary>
        List<object> GetSourceList(GetSourceModel model);
        string DeleteSource(DeleteSourceModel model);

        List<config_defect_group> GetDefectGroupList();

        /// <summary>
        /// Returns a string and assigns id, which C# out rules require before any normal return, so
        /// callers can read id afterwards.
        /// </summary>
        string AddDefectGroup(AddDefectGroupModel model, out int id);

        string UpdateDefectGroup(UpdateDefectGroupModel model);

        /// <summary>
        /// Returns a string, whereas ChangeDefectType returns bool, though both take
        /// ChangeDefectTypeModel.
        /// </summary>
        string ChangeDefectGroup(ChangeDefectTypeModel model);

        /// <summary>
        /// Overloaded: the int groupId form returns untyped rows, while the parameterless form
        /// returns config_defect_type entities.
        /// </summary>
        List<object> GetDefectTypeList(int groupId);

        List<config_defect_type> GetDefectTypeList();

        /// <summary>
        /// Two overloads take a defect type id with a process code, or a process code alone.
        /// </summary>
        List<config_defect_process> GetProcessDefect(int defect_type_id,string processcode);

        List<config_defect_process> GetProcessDefect(string processcode);

        string AddDefectType(AddDefectTypeModel model, out int id);

        string UpdateDefectType(UpdateDefectTypeModel model);

        bool ChangeDefectType(ChangeDefectTypeModel model);

        List<config_process_group> GetGroupList(int flag);

        /// <summary>
        /// Like the defect adds, this hands back an int through out id alongside the string.
        /// </summary>
        string AddProcessGroup(AddProcessGroupModel model, out int id);

        string UpdateProcessGroup(UpdateProcessGroupModel model);

        List<object> GetProcess(int processGroupId);

        string SaveProcess(SaveProcessModel model);

        bool ChangeProcessMakeupStation(ChangeProcessMakeupStationModel model);

        List<wo_mfg> GetQTimeWo(string areaCode);
        List<object> GetWoControllerList(SearchQTimeModel model);
        List<object> GetComprehensiveList(string areaCode);
        /// <summary>
        /// Q-time controllers come in work-order and workstation pairs, each with its own Add,
        /// Update and Delete model.
        /// </summary>
        string AddWoController(AddQTimeWoModel model);
        string AddWksController(AddQTimeWksModel model);
        string UpdateWoController(UpdateQTimeWoModel model);
        string UpdateWksController(UpdateQTimeWksModel model);
        string DeleteWoController(DeleteQTimeWoModel model);
        string DeleteWksController(DeleteQTimeWksModel model);

        //--------------------------最终等级维护--------------------------
        List<object> GetFinalGradeList();

        /// <summary>
        /// AddFinalGrade and UpdateFinalGrade share AddFinalGradeModel, while DeleteFinalGrade
        /// takes DeleteGradeModel.
        /// </summary>
        string AddFinalGrade(AddFinalGradeModel model);

        string UpdateFinalGrade(AddFinalGradeModel model);

        string DeleteFinalGrade(DeleteGradeModel model);

        List<object> GetMarkLabel();

        string AddMarkLabel(AddMarkLabelModel model);

        string UpdateMarkLabel(UpdateMarkLabelModel model);

        /// <summary>
        /// Takes a status model separate from the one UpdateMarkLabel uses.
        /// </summary>
        string ChangeMarkLabel(UpdateMarkLabelStatusModel model);

        string DeleteMarkLabel(string markLabelId);

        List<object> GetDfSourceListByGroupName(string groupName);
        //---------------------------杂项维护------------------------------
        List<df_miscellaneous> GetMiscellaneousList();

        List<object> GetWorkStationList();

        List<object> GetIVWorkStationList();

        //---------------------------电致档位-----------------
        List<WebMes_L8.Infrastructure.Entity.L8.config_elgrade_mapping> GetElGradeMappingList();

        string AddElGradeMapping(MappingAddModel model);

        string DeleteElGradeMapping(DelCfgElMappingModel model);

        //---------------------------工位管理-----------------
        List<object> GetWorkStationListForShow(string areaCode, string LineId, string processCode, string username);

        string AddWorkStation(AddWorkStationModel model);

        /// <summary>
        /// Batch form of AddWorkStation with its own model, which still returns a single string.
        /// </summary>
        string AddWorkStationBatch(AddWorkStationBatchModel model);

        string UpdateWorkStation(UpdateWorkStationModel model);

        string DeleteWorkStation(string wksId);

        //---------------------------分选设备-----------------
        

        List<df_eqp_paraconfig> GetEquipmentParamList();

        string AddEquipmentParam(AddEquipmentParamModel model);

        /// <summary>
        /// One entry covers both insert and update of laminat branching and takes the
        /// LaminatRequest that DeletelaminatData also takes.
        /// </summary>
        string insertOrUpdateData(LaminatRequest model);

        string insertOrUpdateLaminatDestinationData(LaminatDestinationRequest model);
        List<config_wks_attribute> GetStationAttribute();

        string UpdateStationAttribute(UpdateStationAttributeModel model);


        /// <summary>
        /// Void batch form of UpdateStationAttribute, so callers get no status string back.
        /// </summary>
        void  UpdateStationAttributes(UpdateStationAttributeModel[] models);

        List<config_laminat_branching> GetLaminatList();

        List<config_laminat_dividing_line> GetLaminatDestinationList();

        string DeletelaminatData(LaminatRequest model);

        string DeleteLaminatDestinationSetting(LaminatDestinationRequest model);

        string UpdateEquipmentParam(UpdateEquipmentParamModel model);

        /// <summary>
        /// Keyed by equipment id and parameter name together, not by a model.
        /// </summary>
        string DeleteEquipmentParam(string eqpId, string paramName);

        //---------------------------班次设置-----------------
        List<df_shift_type> GetShiftTypeList(int shiftType);

        List<df_shift_type> GetShiftList();

        /// <summary>
        /// The shift-type readers differ in key type: this one takes a string, while
        /// GetShiftTypeList and GetShiftTypeTimeList take an int.
        /// </summary>
        List<object> GetShiftTypeShowList(string shiftType);
        List<df_shift_type> GetShiftTypeTimeList(int shiftType);

        string UpdateShiftType(UpdateShiftTimeModel model);

        string UpdateUserShift(UpdateSelectionModel model);

        //---------------------------最终等级分选设置-----------------
        List<separator_lines> GetSeparatorLineList(string areaCode);

        List<wo_mfg> GetWoOrderForSeparator(string areaCode);

        List<object> GetStatusForSeparator();

        List<config_finalgrade> GetElForSeparator(string workOrder, string type);

        List<df_source> GetColorForSeparator();
        List<df_source> GetColorForCell();

        List<config_power_current> GetCurrentForSeparator(string workOrder);

        List<object> GetPowerForSeparator(string workOrder);

        List<separator_positions> GetPositionsList(string lineId);

        /// <summary>
        /// Takes area and line, and returns the model of the same name as the method.
        /// </summary>
        GetDefaultPositionAndList GetDefaultPositionAndList(string area, string lineId);

        /// <summary>
        /// Takes area, line and position as plain strings.
        /// </summary>
        string UpdateDefaultPosition(string area, string line, string position);

        List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingList(string workOrder, string separatorLine);

        List<Ruler_SeparatorRuleSetting_defect_group> GetRulerSeparatorRuleSettingDefectGroupList();

        string AddRulerSeparatorRuleSetting(AddSeparatorRuleSettingModel model);

        string AddSeparatorRuleSettingMultiple(AddSeparatorRuleSettingMultipleModel model);

        string DeleteRulerSeparatorRuleSetting(DeleteSeparatorRuleSettingModel model);

        string AddRule(AddRuleModel model);

        string EditRule(AddRuleModel model);

        string LockRule(string ruleCode);

        string UnLockRule(string ruleCode);

        /// <summary>
        /// LockRule, UnLockRule and ChangeRuleStatus all key by ruleCode, and ChangeRuleStatus adds
        /// a long flag.
        /// </summary>
        string ChangeRuleStatus(string ruleCode, long flag);

        string UpdateRuleSection(UpdateRuleSectionModel model);

        //------------------------分割机工位获取工序代码----------------------

        List<object> GetProcessCode(string code);


        /// <summary>
        /// 工位释放
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        string ReleaseWorkstation(string wksId);

        /// <summary>
        /// Takes a username besides the rule code, unlike LockRule and UnLockRule.
        /// </summary>
        string DeleteRule(string ruleCode, string username);

        /// <summary>
        /// 获取扫描枪配置列表
        /// </summary>
        /// <returns></returns>
        ConfigNetScanner[] ListNetScanner();

        /// <summary>
        /// Returns an array, as ListNetScanner does, rather than a List.
        /// </summary>
        config_workstation_plc[] ListPlcSettings();

        /// <summary>
        /// 添加新条码枪配置
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        string AddNetScanner(ConfigNetScanner record = null);

        /// <summary>
        /// record defaults to null, so callers may omit it, the same as with AddNetScanner.
        /// </summary>
        string AddPlcSetting(config_workstation_plc record = null);

        /// <summary>
        /// 获取指定条码枪配置
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        ConfigNetScanner GetNetScanner(string key);

        /// <summary>
        /// PLC settings mirror the scanner members: Get and Delete by a string key, and Update with
        /// a full record.
        /// </summary>
        config_workstation_plc GetPlcSetting(string key);

        /// <summary>
        /// 删除并释放条码枪
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string DeleteNetScanner(string key);

        string DeletePlcSetting(string key);

        /// <summary>
        /// 更新条码枪配置
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        string UpdateNetScanner(ConfigNetScanner record);

        string UpdatePlcSetting(config_workstation_plc record);

        List<object> GetTempGradeGear(string workOrder);
        List<object> ListSeparatorPosition(string line_id);
        List<object> ListSeparatorPositionSerial(string line_id, string serial_nbr, string position);
        string DeleteSeparatorPositionSerial(string id);
        string UpdateSeparatorPosition(string separator_position_id, int full_qty);
        /// <summary>
        /// Takes a serial number and workstation id and returns a laminat_dividing_line_result.
        /// </summary>
        laminat_dividing_line_result SaveDividing(string serial_nbr, string wks_id);
        /// <summary>
        /// Both copy members return Ruler_SeparatorRuleSetting arrays for a separator line and work
        /// order. One takes a reference string, the other an array of outs.
        /// </summary>
        Ruler_SeparatorRuleSetting[] CopySeparatorRuleSetting(string separatorLine, string workorder, string reference, string username);
        Ruler_SeparatorRuleSetting[] CopySeparatorRuleOutSetting(string separatorLine,string[] outs, string workorder, string username);
        List<config_wks_attribute> GetIVWorkStationAttribute(string wks_id);

        /// <summary>
        /// Writes an array of UpdateStationAttributeModel and returns bool, unlike the void
        /// UpdateStationAttributes.
        /// </summary>
        bool SaveIVWorkStationAttribute(UpdateStationAttributeModel[] list);

    }
}
