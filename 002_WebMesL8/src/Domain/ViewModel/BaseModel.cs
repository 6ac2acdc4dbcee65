/*
 * Request models for the base-data maintenance screens, grouped by region. The regions cover
 * defect groups and types, process groups, Q-Time rules, final-grade mapping, label fields, grade
 * mappings, workstations, equipment parameters, station attributes, laminate routing, shift times,
 * user bindings, sorting rules and material code rules. Every class holds properties only and has
 * no behaviour, so values are whatever the code building the object sets. Unset reference
 * properties stay null and unset numbers stay zero, except where an initializer gives a default
 * such as WorkOrder = "ALL". Several batch models wrap an array of a single-row model so that one
 * request can carry many rows.
 */
using System;
using System.Collections.Generic;

namespace WebMes_L8.Domain.ViewModel
{
    #region 缺陷表其他模块查询
    /// <summary>
    /// Update request for a defect group: Id selects the row and Desc is the new description. The
    /// model has no name field, so a group's name is not changed through it.
    /// </summary>
    public class UpdateDefectGroupModel
    {
        public int Id { get; set; }
        public string Desc { get; set; }
    }

    /// <summary>
    /// Create request for a defect group; it carries no Id, only the name and description to store.
    /// </summary>
    public class AddDefectGroupModel
    {
        public string Name { get; set; }
        public string Desc { get; set; }
    }
    /// <summary>
    /// Same shape as UpdateDefectGroupModel but addressed to a defect type: Id selects the type and
    /// Desc replaces its description.
    /// </summary>
    public class UpdateDefectTypeModel
    {
        public int Id { get; set; }
        public string Desc { get; set; }
    }
    /// <summary>
    /// Switches a defect type's activity: Id selects the type and active_flage holds the new
    /// integer flag, which is 0 when the caller does not set it.
    /// </summary>
    public class ChangeDefectTypeModel
    {
        public int Id { get; set; }
        public int active_flage { get; set; }
    }

    /// <summary>
    /// Pairs a message text with a list of untyped objects; because list is List&lt;object&gt;, the
    /// model does not fix the element shape, so readers must cast the elements or serialize them as
    /// they are.
    /// </summary>
    public class ChangeDefectProcessModel
    {
        public string msg { get; set; }
        public List<object> list { get; set; }
    }

    /// <summary>
    /// Create request for a defect type; GroupId links the new type to a defect group by that
    /// group's integer Id.
    /// </summary>
    public class AddDefectTypeModel
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public int GroupId { get; set; }
    }
    /// <summary>
    /// Update request for a process group: Id selects the group, and Flag is an integer stored
    /// alongside the new Desc.
    /// </summary>
    public class UpdateProcessGroupModel
    {
        public int Id { get; set; }
        public int Flag { get; set; }
        public string Desc { get; set; }
    }

    /// <summary>
    /// Create request for a process group, identified by a string Code rather than a numeric Id.
    /// </summary>
    public class AddProcessGroupModel
    {
        public string Code { get; set; }
        public string Desc { get; set; }
    }

    /// <summary>
    /// Saves the processes of one group in a single request: GroupId names the group and DataList
    /// holds the member process codes with their order. A null or empty DataList carries no
    /// processes.
    /// </summary>
    public class SaveProcessModel
    {
        public int GroupId { get; set; }
        public InsertProcessModel[] DataList { get; set; }
    }
    public class InsertProcessModel
    {
        public string Code { get; set; }
        /// <summary>
        /// Sort is a byte, so ordering positions range from 0 to 255; a position such as 300 cannot
        /// be held here.
        /// </summary>
        public byte Sort { get; set; }
    }

    /// <summary>
    /// Sets the integer is_makeup_station flag on the process row selected by Id.
    /// </summary>
    public class ChangeProcessMakeupStationModel
    {
        public int Id { get; set; }
        public int is_makeup_station { get; set; }
    }
    #endregion

    #region Q-Time设备管理
    /// <summary>
    /// Search filter for Q-Time settings by area code and station code.
    /// </summary>
    public class SearchQTimeModel
    {
        public string AreaCode { get; set; }
        public string WksCode { get; set; }
    }
    /// <summary>
    /// Q-Time rule tied to one work order at one station. The limit is split between Time and
    /// TimeLast. Uom is a string, so its unit codes arrive as the text "1" or "2" rather than as
    /// numbers.
    /// </summary>
    public class AddQTimeWoModel
    {
        /// <summary>
        /// 车间
        /// </summary>
        public string AreaCode { get; set; }
        /// <summary>
        /// 工站
        /// </summary>
        public string WksCode { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkerOrder { get; set; }
        /// <summary>
        /// 关系
        /// </summary>
        public string Relation { get; set; }
        /// <summary>
        /// 小时
        /// </summary>
        public int Time { get; set; }
        /// <summary>
        /// 分钟
        /// </summary>
        public int TimeLast { get; set; }
        /// <summary>
        /// 单位 1 小时 2 分钟
        /// </summary>
        public string Uom { get; set; }
        public string IsOk { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comments { get; set; }
    }
    /// <summary>
    /// Same fields as AddQTimeWoModel without WorkerOrder, so this rule is keyed by area and
    /// station only.
    /// </summary>
    public class AddQTimeWksModel
    {
        /// <summary>
        /// 车间
        /// </summary>
        public string AreaCode { get; set; }
        /// <summary>
        /// 工站
        /// </summary>
        public string WksCode { get; set; }
        /// <summary>
        /// 关系
        /// </summary>
        public string Relation { get; set; }
        /// <summary>
        /// 小时
        /// </summary>
        public int Time { get; set; }
        /// <summary>
        /// 分钟
        /// </summary>
        public int TimeLast { get; set; }
        /// <summary>
        /// 单位 1 小时 2 分钟
        /// </summary>
        public string Uom { get; set; }
        public string IsOk { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comments { get; set; }
    }
    /// <summary>
    /// Update counterpart of AddQTimeWoModel: WksCode and WorkerOrder identify the rule. It carries
    /// neither Uom nor Comments, so those values cannot be changed through this model.
    /// </summary>
    public class UpdateQTimeWoModel
    {
        /// <summary>
        /// 工位
        /// </summary>
        public string WksCode { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkerOrder { get; set; }
        /// <summary>
        /// 关系
        /// </summary>
        public string Relation { get; set; }
        /// <summary>
        /// 小时
        /// </summary>
        public int Time { get; set; }
        /// <summary>
        /// 分钟
        /// </summary>
        public int TimeLast { get; set; }
        public string IsOk { get; set; }
    }
    /// <summary>
    /// Update counterpart of AddQTimeWksModel, keyed by WksCode and AreaCode; like the work-order
    /// variant, it omits Uom and Comments.
    /// </summary>
    public class UpdateQTimeWksModel
    {
        /// <summary>
        /// 工位
        /// </summary>
        public string WksCode { get; set; }
        /// <summary>
        /// 车间
        /// </summary>
        public string AreaCode { get; set; }
        /// <summary>
        /// 关系
        /// </summary>
        public string Relation { get; set; }
        /// <summary>
        /// 小时
        /// </summary>
        public int Time { get; set; }
        /// <summary>
        /// 分钟
        /// </summary>
        public int TimeLast { get; set; }
        public string IsOk { get; set; }
    }
    /// <summary>
    /// Delete key for a work-order Q-Time rule: the station plus the work order.
    /// </summary>
    public class DeleteQTimeWoModel
    {
        /// <summary>
        /// 工站
        /// </summary>
        public string WksCode { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkerOrder { get; set; }
    }
    /// <summary>
    /// Delete key for a station Q-Time rule: the station plus the area.
    /// </summary>
    public class DeleteQTimeWksModel
    {
        /// <summary>
        /// 工位
        /// </summary>
        public string WksCode { get; set; }
        /// <summary>
        /// 车间
        /// </summary>
        public string AreaCode { get; set; }
    }
    #endregion
    #region 最终等级配置
    /// <summary>
    /// Maps one customer's combination of exterior grade and electrical grade to a final grade name
    /// and its code.
    /// </summary>
    public class AddFinalGradeModel
    {
        /// <summary>
        /// 客户
        /// </summary>
        public string Customer { get; set; }
        /// <summary>
        /// 外观
        /// </summary>
        public string ExGrade { get; set; }
        /// <summary>
        /// 电性
        /// </summary>
        public string ElGrade { get; set; }
        /// <summary>
        /// 最终等级
        /// </summary>
        public string FinalGrade { get; set; }
        /// <summary>
        /// 最终等级编码
        /// </summary>
        public string FinalGradeCode { get; set; }
    }
    /// <summary>
    /// Delete key for a final-grade mapping; the three fields together select the row and match the
    /// first three fields of AddFinalGradeModel.
    /// </summary>
    public class DeleteGradeModel
    {
        /// <summary>
        /// 客户
        /// </summary>
        public string Customer { get; set; }
        /// <summary>
        /// 外观
        /// </summary>
        public string ExGrade { get; set; }
        /// <summary>
        /// 电性
        /// </summary>
        public string ElGrade { get; set; }
    }
    #endregion
    #region 标签字段配置
    /// <summary>
    /// Edits a label field selected by its string Id. WorkOrder falls back to "ALL" when the caller
    /// does not set it. DataType is a byte that takes the codes listed on it.
    /// </summary>
    public class UpdateMarkLabelModel
    {
        /// <summary>
        /// 字段编码
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 字段描述
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrder { get; set; } = "ALL";
        /// <summary>
        /// 0 字符串 1 数字 2 时间
        /// </summary>
        public byte DataType { get; set; }
    }
    /// <summary>
    /// Switches a label field on or off, selected by its string Id, using the byte ActivityFlag.
    /// </summary>
    public class UpdateMarkLabelStatusModel
    {
        /// <summary>
        /// 字段编码
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 0 未激活 1 激活
        /// </summary>
        public byte ActivityFlag { get; set; }
    }
    /// <summary>
    /// Creates a label field with the same shape as UpdateMarkLabelModel plus a free-text Type.
    /// WorkOrder has the same "ALL" default.
    /// </summary>
    public class AddMarkLabelModel
    {
        /// <summary>
        /// 字段编码
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 字段描述
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrder { get; set; } = "ALL";
        /// <summary>
        /// 类型 
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 0 字符串 1 数字 2 时间
        /// </summary>
        public byte DataType { get; set; }
    }
    #endregion
    #region 配置电性档位mapping和车间名称mapping
    /// <summary>
    /// Delete key for an electrical grade mapping: a workstation plus a direction name.
    /// </summary>
    public class DelCfgElMappingModel
    {
        /// <summary>
        /// 工作站
        /// </summary>
        public string WksId { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public string DirName { get; set; }
    }

    /// <summary>
    /// Adds a mapping from a station and a direction to a grade string; WksId and DirName are the
    /// same key fields that DelCfgElMappingModel uses to delete it.
    /// </summary>
    public class MappingAddModel
    {
        /// <summary>
        /// 工站
        /// </summary>
        public string WksId { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public string DirName { get; set; }
        /// <summary>
        /// 档位
        /// </summary>
        public string Grade { get; set; }
    }
    #endregion

    #region 工站管理
    /// <summary>
    /// Edits the workstation selected by WksId. Unlike AddWorkStationModel it has no AreaCode, so a
    /// station's area is not changed through this model.
    /// </summary>
    public class UpdateWorkStationModel
    {
        public string WksId { get; set; }
        public string WksDesc { get; set; }
        public string ProcessCode { get; set; }
        public string LineCode { get; set; }
        public string IcbCode { get; set; }
        public string M10Code { get; set; }
        public string AGVCode { get; set; }
    }

    /// <summary>
    /// Creates one workstation with its process, area and line, plus three further codes, all kept
    /// as plain strings.
    /// </summary>
    public class AddWorkStationModel
    {
        public string WksId { get; set; }
        public string WksDesc { get; set; }
        public string ProcessCode { get; set; }
        public string AreaCode { get; set; }
        public string LineCode { get; set; }
        public string IcbCode { get; set; }
        public string M10Code { get; set; }
        public string AGVCode { get; set; }
    }
    /// <summary>
    /// Batch create in which each element of DataList is one AddWorkStationModel; a null or empty
    /// DataList carries no rows.
    /// </summary>
    public class AddWorkStationBatchModel
    {
        public AddWorkStationModel[] DataList { get; set; }
    }
    #endregion

    #region 设备参数
    /// <summary>
    /// Edits one equipment parameter identified by EqpId and ParaName. Both the standard and
    /// current values are strings, so numeric parameters arrive as text.
    /// </summary>
    public class UpdateEquipmentParamModel
    {
        public string EqpId { get; set; }
        public string ParaName { get; set; }
        public string StandardValues { get; set; }
        public string CurrentValues { get; set; }
    }
    /// <summary>
    /// Creates an equipment parameter with the same four fields as UpdateEquipmentParamModel.
    /// </summary>
    public class AddEquipmentParamModel
    {
        public string EqpId { get; set; }
        public string ParaName { get; set; }
        public string StandardValues { get; set; }
        public string CurrentValues { get; set; }
    }
    #endregion

    #region 工站属性
    /// <summary>
    /// Wraps several station-attribute updates so they can be sent in one request.
    /// </summary>
    public class UpdateStationAttributesModel
    {
        public UpdateStationAttributeModel[] Attributes { get; set; }
    }
    /// <summary>
    /// One attribute of one station: WksId and ParmName name it, ParmValue holds the value as text
    /// and ParmDesc its description.
    /// </summary>
    public class UpdateStationAttributeModel
    {
        public string WksId { get; set; }
        public string ParmName { get; set; }
        public string ParmDesc { get; set; }
        public string ParmValue { get; set; }
    }
    #endregion

    #region 击穿层压流转模块
    /// <summary>
    /// Laminate routing query: the area and the line are each given both as a name and as a code,
    /// together with a work order.
    /// </summary>
    public class LaminatRequest
    {
        public string areaName { get; set; }
        public string workorder { get; set; }
        public string lineName { get; set; }
        public string areacode { get; set; }
        public string linecode { get; set; }
    }

    /// <summary>
    /// Same fields as LaminatRequest plus a destination string.
    /// </summary>
    public class LaminatDestinationRequest
    {
        public string areaName { get; set; }
        public string workorder { get; set; }
        public string lineName { get; set; }
        public string areacode { get; set; }
        public string linecode { get; set; }
        public string destination { get; set; }
    }
    #endregion

    #region 班次时间
    /// <summary>
    /// Edits one shift's times. ShiftType picks the shift by its integer code, and the start and
    /// end times are strings. NextDay = 1 marks an end on the following day; for example, a start
    /// at 20:00 with an end at 08:00.
    /// </summary>
    public class UpdateShiftTimeModel
    {
        /// <summary>
        /// 白班1 中班2 夜班3 标准0 加班4
        /// </summary>
        public int ShiftType { get; set; }
        /// <summary>
        /// 班次开始时间
        /// </summary>
        public string ShiftTime { get; set; }
        /// <summary>
        /// 班次结束时间
        /// </summary>
        public string EndTime { get; set; }
        /// <summary>
        /// 跨天 0 当天 1 次日
        /// </summary>
        public int NextDay { get; set; }
    }
    #endregion

    #region 用户-工站-班组绑定
    /// <summary>
    /// Carries one code and one description meant for every user listed in UserNameList, with Type
    /// naming which binding the code belongs to.
    /// </summary>
    public class UpdateSelectionModel
    {
        /// <summary>
        /// 类型 user班组 wks工站 area部门
        /// </summary>
        public string Type { get; set; }
        public string[] UserNameList { get; set; }
        public string ChangeCode { get; set; }
        public string ChangeDesc { get; set; }
    }
    #endregion

    #region el规则配置
    /// <summary>
    /// One sorting-rule row. Almost every criterion is a string, while DefectGroup is a string
    /// array and ElDefectType an integer array. ElDefectType and NyResult are initialised to null,
    /// which is also the default, so omitted values stay null.
    /// </summary>
    public class AddSeparatorRuleSettingModel
    {
        public string WorkOrder { get; set; }
        public string SerialStatus { get; set; }
        public string ElGrade { get; set; }
        public string ExteriorGrade { get; set; }
        public string FinalGrade { get; set; }
        public string ModuleColor { get; set; }
        public string PowerGrade { get; set; }
        public string CurrentGrade { get; set; }
        public string WorkAreas { get; set; }
        public string SeparatorLines { get; set; }
        public string SeparatorPositions { get; set; }
        public string BatteryColor { get; set; }
        public string TempGear { get; set; }
        public string User { get; set; }
        public string MoreCodeCheck { get; set; }
        public string Nameplatedetection { get; set; }
        public string Energydetection { get; set; }
        public string Colordetection { get; set; }
        public string Jxhgrade { get; set; }
        public string[] DefectGroup { get; set; }
        public int[] ElDefectType { get; set; } = null;
        /// <summary>
        /// EL目视结果
        /// </summary>
        public string NyResult { get; set; } = null;
    }

    /// <summary>
    /// Batch of rule rows that share one area, line, work order, user and creation time.
    /// create_time is a string, so its format is whatever the caller sends.
    /// </summary>
    public class AddSeparatorRuleSettingMultipleModel
    {
        public AddSeparatorRuleSettingModel[] Data { get; set; }
        public string areaCode { get; set; }
        public string lineId { get; set; }
        public string workOrder { get; set; }
        public string user { get; set; }
        public string create_time { get; set; }

    }
    /// <summary>
    /// Deletes rule rows by integer id; each entry in IdList names one row.
    /// </summary>
    public class DeleteSeparatorRuleSettingModel
    {
        public int[] IdList { get; set; }
    }
    #endregion

    #region 物料编码规则
    /// <summary>
    /// Creates a material code rule: RuleLength is the integer code length, StartingSerialNbr is
    /// the first serial number as text, and CopyRuleCode names another rule by its code.
    /// </summary>
    public class AddRuleModel
    {
        public string RuleCode { get; set; }
        public string RuleDesc { get; set; }
        public string RuleType { get; set; }
        public int RuleLength { get; set; }
        public string CopyRuleCode { get; set; }
        public string StartingSerialNbr { get; set; }
    }
    /// <summary>
    /// Carries the section list for the rule named by RuleCode; each array element describes one
    /// section.
    /// </summary>
    public class UpdateRuleSectionModel
    {
        public string RuleCode { get; set; }
        public SectionCodeModel[] SectionCode { get; set; }
    }
    /// <summary>
    /// One section of a code rule with an integer length, change value and sequence position. The
    /// optional string settings after them are null when not sent.
    /// </summary>
    public class SectionCodeModel
    {
        public string SectionCode { get; set; }
        public string SectionDesc { get; set; }
        public string CodeAttributes { get; set; }
        public string Remark { get; set; }
        public int SectionCodeLength { get; set; }
        public int SectionCodeChange { get; set; }
        public int SectionCodeSeq { get; set; }
        public string codeSqlString { get; set; } = null;
        public string Message { get; set; } = null;
        public string startfrom { get; set; } = null;
        public string operation { get; set; } = null;
        public string replace { get; set; } = null;
    }
    #endregion
}
