/*
 * Manages shop-floor configuration records (line-side material bindings, lookup values, defect
 * groups and types, process flows, time limits, final grades, label templates, workstations,
 * equipment parameters, shifts, sorting rules, serial-code rules, scanners and PLCs) by validating
 * input and delegating storage to injected repositories. Most write methods return an empty string
 * on success and a message text otherwise, and most list readers swallow exceptions, log them and
 * return an empty list. Multi-step writes that must succeed or fail together are bracketed by the
 * shared unit of work's BeginTran, CommitTran and RollBackTran. A few operations build T-SQL text
 * directly and pass it to ExecuteSql, escaping interpolated text through SqlText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer.Source;
using FluentValidation;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;

namespace WebMes_L8.Application.Services.Service.System
{
    /// <summary>
    /// Every method works on the injected repositories only and keeps no per-request state of its
    /// own, so one instance can serve successive calls as long as the repositories and unit of work
    /// allow it.
    /// </summary>
    public class SystemSettingService : ISystemSettingService
    {
        /// <summary>
        /// Every catch block in the class logs through this logger with the exception message and
        /// stack trace joined by "--".
        /// </summary>
        private readonly ILogger<SystemSettingService> _logger;
        /// <summary>
        /// Holds the transaction used by DeleteMaterialBindStation, SaveProcess, DeleteFinalGrade,
        /// UpdateRuleSection and AddSeparatorRuleSettingMultiple; every BeginTran on it is meant to
        /// be matched by a CommitTran or RollBackTran.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMaterialBindStationRepository _materialBindStationRepository;
        /// <summary>
        /// Reads and writes the lookup-value table; also supplies the colour lists used by the
        /// sorting-line screens.
        /// </summary>
        private readonly IDfSourceRepository _dfSourceRepository;
        private readonly IConfigDefectGroupRepository _configDefectGroupRepository;
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
        private readonly IProcessGroupRepository _processGroupRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        /// <summary>
        /// Consulted both for listing work orders and as a usage check before lookup values are
        /// deleted.
        /// </summary>
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly ICfgTimeCnstrntByWoRepository _cfgTimeCnstrntByWoRepository;
        private readonly ICfgTimeCnstrntByWksTypeRepository _cfgTimeCnstrntByWksTypeRepository;
        private readonly IConfigFinalGradeRepository _configFinalGradeRepository;
        private readonly IConfigMarkLabelsRepository _configMarkLabelsRepository;
        private readonly IMiscellaneousRepository _miscellaneousRepository;
        private readonly IConfigElGradeMappingRepository _configElGradeMappingRepository;
        /// <summary>
        /// Besides station rows, this repository runs the raw attribute and pack-rule seeding SQL
        /// in AddWorkStation and serves the separator position and dividing-line calls at the end
        /// of the class.
        /// </summary>
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IDfEquipmentParamRepository _dfEquipmentParamRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IDfUserRepository _dfUserRepository;
        private readonly ISeparatorLineRepository _separatorLineRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IConfigPowerCurrentRepository _configPowerCurrentRepository;
        private readonly IConfigPowerRepository _configPowerRepository;
        private readonly ISeparatorPositionsRepository _separatorPositionsRepository;
        /// <summary>
        /// Holds sorting rules, their change log and the rule-to-defect-group link rows.
        /// </summary>
        private readonly IRulerSeparatorRuleSettingRepository _rulerSeparatorRuleSettingRepository;
        private readonly ICodeRuleRepository _codeRuleRepository;
        private readonly ICodeSectionRepository _codeSectionRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        private readonly ICfgProductRepository _cfgProductRepository;
        private readonly IPartTypeRepository _partTypeRepository;
        private readonly ICustomerRepository _customerRepository;
        private readonly IConfigPackRuleRepository _configPackRuleRepository;
        private readonly ITraceComponnetLotRepository _traceComponnetLotRepository;
        private readonly ITraceWorkstationVisitRepository _traceWorkstationVisitRepository;
        private readonly ITraceWorkstationLaminateAutoRepository _traceWorkstationLaminateAutoRepository;
        private readonly ITraceComponnetEqpparaRepository _traceComponnetEqpparaRepository;
        private readonly IQcVisitRepository _qcVisitRepository;
        private readonly IDefectRepository _defectRepository;
        private readonly IConfigWksAttributeRepository _configWksAttributeRepository;
        /// <summary>
        /// Used for both the laminate branching table and the dividing-line table; the
        /// dividing-line operations reach their table through raw SQL on this same repository.
        /// </summary>
        private readonly IConfigLaminatBranchingRepository _configLaminatBranching;

        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly IConfigWorkstationIdleRepository _configWorkstationIdleRepository;
        /// <summary>
        /// The scanner repository returns its own message strings, so the scanner methods below
        /// pass results through unchanged.
        /// </summary>
        private readonly IConfigNetScannerRepository _configNetScanner;
        /// <summary>
        /// Like the scanner repository, returns message strings that are handed straight back to
        /// the caller.
        /// </summary>
        private readonly IConfigPlcSettingsRepository _configPlcSettings;
        private readonly IConfigDefectProcessRepository _configDefectProcessRepository;
        private readonly INormalGearRepository _normalGearRepository;
        

        /// <summary>
        /// All dependencies arrive through the constructor and are stored as given; no argument is
        /// checked for null here, so a missing registration only shows up when the first method
        /// uses that repository.
        /// </summary>
        public SystemSettingService(ILogger<SystemSettingService> logger, IUnitOfWork unitOfWork,
            IMaterialBindStationRepository materialBindStationRepository, IDfSourceRepository dfSourceRepository,
            IConfigDefectGroupRepository configDefectGroupRepository, IConfigDefectTypeRepository configDefectTypeRepository,
            IProcessGroupRepository processGroupRepository, ICfgProcessRepository cfgProcessRepository, IWorkOrderRepository workOrderRepository,
            ICfgTimeCnstrntByWoRepository cfgTimeCnstrntByWoRepository, ICfgTimeCnstrntByWksTypeRepository cfgTimeCnstrntByWksTypeRepository,
            IConfigFinalGradeRepository configFinalGradeRepository, IConfigMarkLabelsRepository configMarkLabelsRepository, IMiscellaneousRepository miscellaneousRepository,
            IConfigElGradeMappingRepository configElGradeMappingRepository, IConfigWorkStationRepository configWorkStationRepository, IDfEquipmentParamRepository dfEquipmentParamRepository,
            IDfShiftTypeRepository dfShiftTypeRepository, IDfUserRepository dfUserRepository, ISeparatorLineRepository separatorLineRepository,
            IAssemblyStatusRepository assemblyStatusRepository, IConfigPowerCurrentRepository configPowerCurrentRepository, IConfigPowerRepository configPowerRepository,
            ISeparatorPositionsRepository separatorPositionsRepository, IRulerSeparatorRuleSettingRepository rulerSeparatorRuleSettingRepository,
            ICodeRuleRepository codeRuleRepository, ICodeSectionRepository codeSectionRepository, IWorkOrderInfoRepository workOrderInfoRepository,
            ICfgProductRepository cfgProductRepository, IPartTypeRepository partTypeRepository, ICustomerRepository customerRepository,
            ITraceComponnetLotRepository traceComponnetLotRepository,ITraceWorkstationVisitRepository traceWorkstationVisitRepository, 
            ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository, ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository,
            IQcVisitRepository qcVisitRepository, IDefectRepository defectRepository, IConfigWksAttributeRepository configWksAttributeRepository,
            IConfigWorkstationIdleRepository configWorkstationIdleRepository, IConfigLaminatBranchingRepository configLaminatBranching,
            IConfigPackRuleRepository configPackRuleRepository, IPackPalletsRepository packPalletsRepository, IConfigNetScannerRepository configNetScanner,
            IConfigPlcSettingsRepository configPlcSettingsRepository, IConfigDefectProcessRepository configDefectProcessRepository,
            INormalGearRepository normalGearRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _materialBindStationRepository = materialBindStationRepository;
            _dfSourceRepository = dfSourceRepository;
            _configDefectGroupRepository = configDefectGroupRepository;
            _configDefectTypeRepository = configDefectTypeRepository;
            _processGroupRepository = processGroupRepository;
            _cfgProcessRepository = cfgProcessRepository;
            _workOrderRepository = workOrderRepository;
            _cfgTimeCnstrntByWoRepository = cfgTimeCnstrntByWoRepository;
            _cfgTimeCnstrntByWksTypeRepository = cfgTimeCnstrntByWksTypeRepository;
            _configFinalGradeRepository = configFinalGradeRepository;
            _configMarkLabelsRepository = configMarkLabelsRepository;
            _miscellaneousRepository = miscellaneousRepository;
            _configElGradeMappingRepository = configElGradeMappingRepository;
            _configWorkStationRepository = configWorkStationRepository;
            _dfEquipmentParamRepository = dfEquipmentParamRepository;
            _dfShiftTypeRepository = dfShiftTypeRepository;
            _dfUserRepository = dfUserRepository;
            _separatorLineRepository = separatorLineRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _configPowerCurrentRepository = configPowerCurrentRepository;
            _configPowerRepository = configPowerRepository;
            _separatorPositionsRepository = separatorPositionsRepository;
            _rulerSeparatorRuleSettingRepository = rulerSeparatorRuleSettingRepository;
            _codeRuleRepository = codeRuleRepository;
            _codeSectionRepository = codeSectionRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
            _cfgProductRepository = cfgProductRepository;
            _partTypeRepository = partTypeRepository;
            _customerRepository = customerRepository;
            _traceComponnetLotRepository = traceComponnetLotRepository;
            _traceWorkstationVisitRepository = traceWorkstationVisitRepository;
            _traceWorkstationLaminateAutoRepository = traceWorkstationLaminateAutoRepository;
            _traceComponnetEqpparaRepository = traceComponnetEqpparaRepository;
            _qcVisitRepository = qcVisitRepository;
            _defectRepository = defectRepository;
            _configWksAttributeRepository = configWksAttributeRepository;
            _configWorkstationIdleRepository = configWorkstationIdleRepository;
            _configLaminatBranching = configLaminatBranching;
            _configPackRuleRepository = configPackRuleRepository;
            _packPalletsRepository = packPalletsRepository;
            _configNetScanner = configNetScanner;

            _configPlcSettings = configPlcSettingsRepository;

            _configDefectProcessRepository = configDefectProcessRepository;
            _normalGearRepository = normalGearRepository;
        }

        /// <summary>
        /// 转义SQL字符串字面量中的单引号
        /// </summary>
        private static string SqlText(string value) => value?.Replace("'", "''");

        #region 线边物料配置

        /// <summary>
        /// 获取线边物料配置信息
        /// </summary>
        /// <returns></returns>
        public List<object> GetDataList()
        {
            List<object> dataList = new List<object>();
            // The repository list is returned directly without a try/catch, so unlike most list
            // readers here a repository exception reaches the caller instead of becoming an empty
            // list.
            return _materialBindStationRepository.GetDataList();
        }
        /// <summary>
        /// 新增从配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddMaterialBindStation(AddMaterialBindStationModel model)
        {
            // An empty string is the success result; any non-empty text is shown to the user as
            // the reason for failure.
            string response = "";
            // Validation runs before any database access, so invalid input never reaches the
            // repository.
            var valid = new AddMaterialBindStationModelValidator().Validate(model);

            // Only the first validation error is reported even when several rules fail.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // The duplicate check is by PartTypeCode alone, so a material can be bound to only
                // one process; binding the same material to a second process is rejected.
                if (_materialBindStationRepository.GetMaterialBindStation(model.PartTypeCode).Any())
                {
                    return Lang.KH2(131715L, "该材料已配置，无法新增");
                }

                // CreateTime uses server local time, not UTC.
                var materialBindStationRepository = new MaterialBindStation
                {
                    ProcessCode = model.ProcessCode,
                    PartTypeCode = model.PartTypeCode,
                    CreateUser = model.CreateUser,
                    CreateTime = DateTime.Now
                };

                // The repository result is treated as a row count or id; zero or a negative value
                // is reported as a failed insert.
                if (_materialBindStationRepository.AddMaterialBindStation(materialBindStationRepository) <= 0)
                {
                    return Lang.KH2(132572L, "新增配置失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // The exception detail stays in the log; the caller only receives the generic
                // execution-error message.
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }
        /// <summary>
        /// 删除从配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string DeleteMaterialBindStation(int id)
        {
            string response = "";
            // Ids of zero or below are rejected before a transaction is opened, so nothing needs
            // rolling back on that path.
            if (id <= 0)
            {
                return Lang.KH2(131717L, "选择错误");
            }

            try
            {
                // The transaction wraps the single delete so a false result or an exception can
                // roll it back.
                _unitOfWork.BeginTran();
                if (!_materialBindStationRepository.DeleteMaterialBindStation(id))
                {
                    // A false result from the repository rolls back before returning the
                    // delete-failure message.
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131747L, "删除失败");
                }
                // Reaching this commit means the delete returned true; the method then returns the
                // empty success string.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
                // Rollback runs after the error is logged and the response set, so the caller
                // still gets the execution-error text.
                _unitOfWork.RollBackTran();
            }
            return response;
        }
        #endregion

        #region 公共头数据配置 修改

        /// <summary>
        /// 绑定或者解绑
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateSourceFlag(UpdateSourceModel model)
        {
            string response = "";

            var valid = new UpdateSourceModelValidator().Validate(model);

            // Returns the first validation error; no database access happens for invalid input.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // The record must exist before its flag is changed, which separates "not found"
                // from "update failed" in the returned message.
                if (!_dfSourceRepository.GetSourceById(model.Id).Any())
                {
                    return Lang.KH2(132573L, "数据不存在，无法执行更新");
                }

                // Returns the empty success string when the repository reports true, otherwise the
                // update-failure message.
                return _dfSourceRepository.UpdateSourceFlag(model) ? "" : Lang.KH2(132574L, "执行更新失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 获取公共头数据列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<object> GetSourceList(GetSourceModel model)
        {
            List<object> sourceList = new List<object>();
            try
            {
                // Any repository exception leaves the list empty, so callers cannot tell a failed
                // query from a query with no rows.
                sourceList = _dfSourceRepository.GetSourceListBySql(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return sourceList;
        }

        /// <summary>
        /// 删除数据检查
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteSource(DeleteSourceModel model)
        {
            string response = "";

            var valid = new DeleteSourceModelValidator().Validate(model);

            // Validation runs first; the switch below assumes GroupName, SourceValue and
            // SourceDesc are already checked by the validator.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // GroupName decides which tables are searched for uses of the value; the first
                // table that still references it stops the delete and names that table in the
                // message, formatted with SourceDesc.
                switch (model.GroupName)
                {
                    // Product attributes are checked against products first and then work orders,
                    // so a value used by both reports only the product use.
                    case "BUSBAR" or "CRYS_TYPE" or "MOD_SIZE" or "CELL_QTY" or "CELL_COLOR" or "FEATURE_CODE" or "PROCESS_TYPE":
                        if (_cfgProductRepository.CheckOption(model).Any())
                        {
                            return Lang.KH2(132575L, "【{0}】已被产品使用", model.SourceDesc);
                        }
                        if (_workOrderRepository.CheckOption(model).Any())
                        {
                            return Lang.KH2(132576L, "【{0}】已被工单使用", model.SourceDesc);
                        }
                        break;
                    case "MAT_UOM":
                        // Units of measure are checked against materials by SourceValue rather
                        // than by the whole model.
                        if (_partTypeRepository.CheckUom(model.SourceValue).Any())
                        {
                            return Lang.KH2(132577L, "【{0}】已被材料使用", model.SourceDesc);
                        }
                        break;
                    // Customer values are checked in three places in order: customers, work order
                    // info, then work orders.
                    case "OEMCustomer":
                        if (_customerRepository.GetOptionCheck(model.SourceValue).Any())
                        {
                            return Lang.KH2(132578L, "【{0}】已被客户使用", model.SourceDesc);
                        }
                        if (_workOrderInfoRepository.GetOptionCheck(model.SourceValue).Any())
                        {
                            return Lang.KH2(132579L, "【{0}】已被工单Info使用", model.SourceDesc);
                        }
                        if (_workOrderRepository.CheckOption(model).Any())
                        {
                            return Lang.KH2(132576L, "【{0}】已被工单使用", model.SourceDesc);
                        }
                        break;
                    // These groups are only referenced from work orders, so a single work-order
                    // check decides whether the value can go.
                    case "JBoxCode" or "NotacoriaCode" or "Cell_Craft_Code" or "RS-AL_Thickness" or "PackboxType" or "CELL_TYPE"
                    or "SALE_ORDER" or "MOD_COLOR" or "MOD_TYPE" or "CustomerCode":
                        if (_workOrderRepository.CheckOption(model).Any())
                        {
                            return Lang.KH2(132576L, "【{0}】已被工单使用", model.SourceDesc);
                        }
                        break;
                    case "Department":
                        // Departments are checked against users by SourceValue.
                        if (_dfUserRepository.CheckOption(model.SourceValue).Any())
                        {
                            return Lang.KH2(132580L, "【{0}】已被用户使用", model.SourceDesc);
                        }
                        break;

                    case "EL_GRADE" or "EX_GRADE":
                        // Grade values are checked against assembly status records, the
                        // serial-code records that carry grades.
                        if (_assemblyStatusRepository.CheckOption(model).Any())
                        {
                            return Lang.KH2(132581L, "【{0}】已被生码使用", model.SourceDesc);
                        }
                        break;
                    // These groups are blocked outright: the method returns before any delete,
                    // whatever the usage.
                    case "CELL_SIZE" or "HuiLiu_Type" or "HuLian_Type" or "Principal_Material" or "Solder_Type":
                        return Lang.KH2(132582L, "删除功能暂未开放");
                }

                // Groups that match no case reach this delete without any usage check; DelOption
                // receives a one-element array holding SourceId.
                return _dfSourceRepository.DelOption(new[] { model.SourceId }) ? "" : "删除失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        #endregion

        #region 不良信息配置

        /// <summary>
        /// 获取大类列表
        /// </summary>
        /// <returns></returns>
        public List<config_defect_group> GetDefectGroupList()
        {
            List<config_defect_group> dataList = new List<config_defect_group>();
            try
            {
                // An exception is logged and an empty list returned instead.
                dataList = _configDefectGroupRepository.GetDefectGroupList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return dataList;
        }

        /// <summary>
        /// 添加大类
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddDefectGroup(AddDefectGroupModel model, out int id)
        {
            string response = "";
            // The out parameter is set to 0 before validation so every early return and the
            // exception path leave the caller with 0, never an unassigned or stale id.
            id = 0;
            var valid = new AddDefectGroupModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // New defect groups always start active with active_flag 1.
                var configDefectGroup = new config_defect_group
                {
                    active_flag = 1,
                    defect_group_desc = model.Desc,
                    defect_group_name = model.Name
                };
                // The repository returns the new id; a positive value means success and is passed
                // back to the caller through the out parameter.
                id = _configDefectGroupRepository.AddDefectGroup(configDefectGroup);
                return id > 0 ? "" : Lang.KH2(130605L, "新增失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 大类修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateDefectGroup(UpdateDefectGroupModel model)
        {
            string response = "";
            var valid = new UpdateDefectGroupModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // Returns the empty success string when the repository reports true; there is no
                // separate existence check here, so a missing group shows up as an update failure.
                return _configDefectGroupRepository.UpdateDefectGroup(model) ? "" : Lang.KH2(130753L, "更新失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 大类激活与挂起
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string ChangeDefectGroup(ChangeDefectTypeModel model)
        {
            // No validation or try/catch: the model goes straight to the repository and any
            // exception propagates to the caller.
            return !_configDefectGroupRepository.ChangeDefectGroup(model) ? Lang.KH2(130753L, "更新失败") : "";
        }

        /// <summary>
        /// 获取小类列表
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<object> GetDefectTypeList(int groupId)
        {
            List<object> dataList = new List<object>();

            // Returns the repository list directly for the given group, with no exception
            // handling.
            return _configDefectTypeRepository.GetDefectTypeList(groupId);
        }

        /// <summary>
        /// Parameterless overload returning all defect types as entities rather than projected
        /// objects.
        /// </summary>
        public List<config_defect_type> GetDefectTypeList()
        {
            return _configDefectTypeRepository.GetDefectTypeList();
        }

        /// <summary>
        /// 添加小类
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddDefectType(AddDefectTypeModel model, out int id)
        {
            string response = "";
            // Cleared to 0 up front so callers see 0 whenever no row was inserted.
            id = 0;
            var valid = new AddDefectTypeModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            // Defect type codes must be unique across all groups: a code already used in any group
            // blocks the insert.
            var CheckDefectTypes = _configDefectTypeRepository.QueryList(x => x.defect_type_name == model.Name);
            // Descriptions only need to be unique inside one group; the same description "Crack"
            // may exist in group 3 and group 5, but a second "Crack" in group 3 is rejected.
            var CheckDefectGroups = _configDefectTypeRepository.QueryList(x => x.defect_type_desc == model.Desc && x.defect_group_id == model.GroupId);
            // The code check is reported before the description check, so input duplicating both
            // gets the code message. These two queries run before the try block, so their
            // exceptions propagate to the caller.
            if (CheckDefectTypes.Count != 0) 
            {
                return Lang.KH2(131729L, "相同小类代码的数据已存在，无法重复添加");
            }
            if (CheckDefectGroups.Count != 0)
            {
                return Lang.KH2(20983L, "相同小类不良描述的数据已存在，无法重复添加");
            }

            try
            {
                // New defect types start active and with need_ChangeCell_flag set to true.
                var configDefectType = new config_defect_type
                {
                    active_flag = 1,
                    defect_type_desc = model.Desc,
                    defect_type_name = model.Name,
                    defect_group_id = model.GroupId,
                    need_ChangeCell_flag=true,
                };

                // The returned id goes back to the caller; zero or less is reported as an insert
                // failure.
                id = _configDefectTypeRepository.AddDefectType(configDefectType);
                return id > 0 ? "" : Lang.KH2(130605L, "新增失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 小类修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateDefectType(UpdateDefectTypeModel model)
        {
            string response = "";
            var valid = new UpdateDefectTypeModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // Returns the empty success string on true; no existence check precedes the
                // update.
                return _configDefectTypeRepository.UpdateDefectType(model) ? "" : Lang.KH2(130753L, "更新失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 小类激活与挂起
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool ChangeDefectType(ChangeDefectTypeModel model)
        {
            // Returns the repository's bool as is, with no validation or exception handling,
            // unlike the string-returning operations around it.
            return _configDefectTypeRepository.ChangeDefectType(model);

        }

        #endregion

        #region 仓库站点制程设置

        /// <summary>
        /// 组装组件制程设置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool ChangeProcessMakeupStation(ChangeProcessMakeupStationModel model)
        {
            // Passes the model to the repository unvalidated and returns its bool result directly.
            return _processGroupRepository.ChangeProcessMakeupStation(model);
        }

        #endregion

        #region 流程设置

        /// <summary>
        /// 获取流程列表
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public List<config_process_group> GetGroupList(int flag)
        {
            List<config_process_group> dataList = new List<config_process_group>();
            try
            {
                // An exception is logged and an empty list returned; flag is passed unchanged as
                // the repository's filter.
                dataList = _processGroupRepository.GetGroupList(flag);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return dataList;
        }

        /// <summary>
        /// 新增流程组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddProcessGroup(AddProcessGroupModel model, out int id)
        {
            string response = "";
            // Set to 0 first so early returns and exceptions report no new id.
            id = 0;
            var valid = new AddProcessGroupModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // New process groups always start active.
                var processGroup = new config_process_group
                {
                    process_group_code = model.Code,
                    descriptions = model.Desc,
                    active_flag = 1
                };

                // Any id of zero or less is reported with the generic execution-failure message.
                id = _processGroupRepository.AddData(processGroup);
                return id > 0 ? "" : Lang.KH2(132388L, "执行失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 流程组编辑
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateProcessGroup(UpdateProcessGroupModel model)
        {
            string response = "";
            var valid = new UpdateProcessGroupModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // The group must exist first; a missing group gets its own message rather than an
                // update failure.
                if (!_processGroupRepository.GetGroupListById(model.Id).Any())
                {
                    return Lang.KH2(132586L, "流程组不存在");
                }
                // A group with no processes cannot be edited: SaveProcess has to put at least one
                // process into it before UpdateProcessGroup succeeds.
                if (!_cfgProcessRepository.GetProcessListByGroupId(model.Id).Any())
                {
                    return Lang.KH2(132585L, "组内无流程，无法更新");
                }
                // Returns the empty success string when the repository update returns true.
                return _processGroupRepository.UpdateProcessGroup(model) ? "" : Lang.KH2(131909L, "更新失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 获取流程信息
        /// </summary>
        /// <param name="processGroupId"></param>
        /// <returns></returns>
        public List<object> GetProcess(int processGroupId)
        {
            List<object> processList = new List<object>();
            try
            {
                // Returns an empty list when the repository throws; the exception is only logged.
                processList = _cfgProcessRepository.GetProcessList(processGroupId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return processList;
        }

        /// <summary>
        /// 保存流程信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SaveProcess(SaveProcessModel model)
        {
            string response = "";
            var valid = new SaveProcessModelValidator().Validate(model);

            // Validation happens before the transaction opens, so an invalid model never starts
            // one.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // The save replaces the group's whole process list: existing processes are deleted
                // and the submitted list inserted inside one transaction, so a failure in any step
                // leaves the previous list intact.
                _unitOfWork.BeginTran();
                // The delete is only attempted when processes exist, so a false result from
                // deleting an empty group is never treated as a failure.
                if (_cfgProcessRepository.GetProcessListByGroupId(model.GroupId).Any())
                {
                    if (!_cfgProcessRepository.DeleteProcess(model.GroupId))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131733L, "删除流程失败");
                    }
                }

                // Materialized once so the emptiness check and the insert loop read the same
                // sequence.
                var dataList = model.DataList.ToList();
                // Saving an empty list clears the group and then calls UpdateProcessGroupById for
                // it; the failure text for that call speaks of setting the group inactive.
                if (!dataList.Any())
                {
                    if (!_processGroupRepository.UpdateProcessGroupById(model.GroupId))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132587L, "更新未激活失败");
                    }
                }
                foreach (var info in dataList)
                {
                    // The group id is cast to short; a GroupId above 32767 does not fit and wraps
                    // in an unchecked context. Each submitted Sort value becomes process_idx, so
                    // order comes from the client, not from list position.
                    var cfgProcess = new config_process
                    {
                        process_group_id = (short)model.GroupId,
                        process_code = info.Code,
                        process_idx = info.Sort
                    };
                    // Any single failed insert rolls back the whole save, including the delete of
                    // the old processes.
                    if (_cfgProcessRepository.AddData(cfgProcess) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132507L, "数据插入失败");
                    }
                }
                // Commit only after every insert succeeded; the empty response then signals
                // success.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
                // Rollback on exception restores the previous process list.
                _unitOfWork.RollBackTran();
            }
            return response;
        }

        #endregion

        #region QTime配置
        /// <summary>
        /// 获取时效控制工单
        /// </summary>
        /// <returns></returns>
        public List<wo_mfg> GetQTimeWo(string areaCode)
        {
            List<wo_mfg> response = new List<wo_mfg>();
            try
            {
                // Returns work orders eligible for time-limit rules in the given area, or an empty
                // list after a logged exception.
                response = _workOrderRepository.GetWoOrderByTime(areaCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 工单时效查询
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<object> GetWoControllerList(SearchQTimeModel model)
        {
            List<object> response = new List<object>();
            try
            {
                // An exception yields an empty list; the search model is passed to the repository
                // unchanged.
                response = _cfgTimeCnstrntByWoRepository.GetWoControllerList(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 综合时效查询
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public List<object> GetComprehensiveList(string areaCode)
        {
            List<object> response = new List<object>();
            try
            {
                // Lists area-wide time-limit rules; an exception yields an empty list.
                response = _cfgTimeCnstrntByWksTypeRepository.GetComprehensiveList(areaCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 新增工单时效配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWoController(AddQTimeWoModel model)
        {
            string response = "";
            var valid = new AddQTimeWoModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            // The duplicate check runs outside the try block, so a query exception here reaches
            // the caller instead of the execution-error message. The repository decides the
            // matching key from the model.
            var wkList = _cfgTimeCnstrntByWoRepository.GetWoControllerListByAreaCode(model);
            if (wkList.Count != 0) return Lang.KH2(131736L, "该站点卡控已存在");
            try
            {
                // Relation is stored as constraint_type, Time as constraint_time and IsOk as
                // active_flag; the client decides whether the new rule is active.
                var cfgTimeCnstrntByWo = new cfg_time_cnstrnt_by_wo
                {
                    workorder = model.WorkerOrder,
                    wks_type = model.WksCode,
                    constraint_type = model.Relation,
                    constraint_time = model.Time,
                    time_last = model.TimeLast,
                    uom = model.Uom,
                    active_flag = model.IsOk,
                    comments = model.Comments
                };
                // Returns the empty success string when the insert count is positive.
                return _cfgTimeCnstrntByWoRepository.AddData(cfgTimeCnstrntByWo) > 0 ? "" : Lang.KH2(132362L, "新增失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 新增综合时效配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWksController(AddQTimeWksModel model)
        {
            string response = "";
            var valid = new AddQTimeWksModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            // A rule for the same area and station type already existing blocks the insert; this
            // lookup also runs outside the try block.
            var wkList = _cfgTimeCnstrntByWksTypeRepository.GetComprehensiveList(model.AreaCode, model.WksCode);
            if (wkList.Count != 0) return Lang.KH2(131736L, "该站点卡控已存在");
            try
            {
                // Same mapping as the work-order rule but keyed by area instead of work order.
                var cfgTimeCnstrntByWo = new cfg_time_cnstrnt_by_wkstype
                {
                    wks_type = model.WksCode,
                    constraint_type = model.Relation,
                    constraint_time = model.Time,
                    time_last = model.TimeLast,
                    uom = model.Uom,
                    active_flag = model.IsOk,
                    comments = model.Comments,
                    area_code = model.AreaCode
                };
                // A positive insert result means success.
                return _cfgTimeCnstrntByWksTypeRepository.AddData(cfgTimeCnstrntByWo) > 0 ? "" : Lang.KH2(132362L, "新增失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 修改工单时效配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWoController(UpdateQTimeWoModel model)
        {
            string response = "";
            var valid = new UpdateQTimeWoModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // The rule to change is located by work order and station type; if none matches,
                // "not found" is returned before any update.
                var wkList = _cfgTimeCnstrntByWoRepository.GetWoControllerListByWks(model.WorkerOrder, model.WksCode);
                if (!wkList.Any()) return Lang.KH2(132588L, "获取不到数据");
                // The empty success string on true, otherwise the modify-failure text.
                return _cfgTimeCnstrntByWoRepository.UpdateWoController(model) ? "" : Lang.KH2(132365L, "修改失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 修改综合时效配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWksController(UpdateQTimeWksModel model)
        {
            string response = "";
            var valid = new UpdateQTimeWksModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // Existence is checked by area and station type, the same pair used when adding.
                var wkList = _cfgTimeCnstrntByWksTypeRepository.GetWksControllerListByWks(model.AreaCode, model.WksCode);
                if (!wkList.Any()) return Lang.KH2(132588L, "获取不到数据");
                // The empty success string on true, otherwise the modify-failure text.
                return _cfgTimeCnstrntByWksTypeRepository.UpdateWksController(model) ? "" : Lang.KH2(132365L, "修改失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 删除工单时效配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteWoController(DeleteQTimeWoModel model)
        {
            string response = "";
            var valid = new DeleteQTimeWoModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // The delete uses the same work order and station type lookup as the update, so
                // "not found" and "delete failed" stay separate messages.
                var wkList = _cfgTimeCnstrntByWoRepository.GetWoControllerListByWks(model.WorkerOrder, model.WksCode);
                if (!wkList.Any()) return Lang.KH2(132588L, "获取不到数据");
                return _cfgTimeCnstrntByWoRepository.DeleteWoController(model) ? "" : Lang.KH2(131747L, "删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 删除综合时效配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteWksController(DeleteQTimeWksModel model)
        {
            string response = "";
            var valid = new DeleteQTimeWksModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // Looked up by area and station type before deleting, giving a distinct "not
                // found" result.
                var wkList = _cfgTimeCnstrntByWksTypeRepository.GetWksControllerListByWks(model.AreaCode, model.WksCode);
                if (!wkList.Any()) return Lang.KH2(132588L, "获取不到数据");
                return _cfgTimeCnstrntByWksTypeRepository.DeleteWksController(model) ? "" : Lang.KH2(131747L, "删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        #endregion

        #region 最终档信息配置
        /// <summary>
        /// 最终档信息列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetFinalGradeList()
        {
            List<object> configFinalGrade = new List<object>();
            try
            {
                // An exception yields an empty list.
                configFinalGrade = _configFinalGradeRepository.GetFinalGradeList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configFinalGrade;
        }

        /// <summary>
        /// Adds a final-grade mapping for one customer and one pair of EL and exterior grades.
        /// </summary>
        public string AddFinalGrade(AddFinalGradeModel model)
        {
            string response = "";

            var valid = new AddFinalGradeModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            // A customer with the same EL grade and exterior grade combination may appear only
            // once; the check runs outside the try block, so its exceptions propagate.
            var wo = _configFinalGradeRepository.QueryList(s => s.customer == model.Customer && s.el_grade == model.ElGrade && s.exterior_grade == model.ExGrade);
            if (wo.Count > 0) return Lang.KH2(131740L, "该设置已存在，请勿重复添加");
            try
            {
                // The final grade and its code are stored for the customer and grade pair; the
                // combination is the lookup key used by update and delete.
                var configFinalGrade = new config_finalgrade
                {
                    customer = model.Customer,
                    el_grade = model.ElGrade,
                    exterior_grade = model.ExGrade,
                    final_grade = model.FinalGrade,
                    final_gradecode = model.FinalGradeCode
                };
                // A positive insert result means success.
                return _configFinalGradeRepository.AddData(configFinalGrade) > 0 ? "" : Lang.KH2(131988L, "新增失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }
        /// <summary>
        ///  最终档信息配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateFinalGrade(AddFinalGradeModel model)
        {
            string response = "";

            // Reuses the add validator because the update model is the same type.
            var valid = new AddFinalGradeModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // GetCheckUnique takes the exterior grade before the EL grade, the reverse of the
                // field order used when adding; a missing combination is reported as no data.
                var isNull = _configFinalGradeRepository.GetCheckUnique(model.Customer, model.ExGrade, model.ElGrade);
                if (!isNull.Any()) return Lang.KH2(131741L, "没有数据");
                // Returns the empty success string on true.
                return _configFinalGradeRepository.UpdateFinalGrade(model) ? "" : Lang.KH2(132365L, "修改失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 最终档信息配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteFinalGrade(DeleteGradeModel model)
        {
            string response = "";

            var valid = new DeleteGradeModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                _unitOfWork.BeginTran();
                // The customer, exterior grade and EL grade combination must exist before the
                // delete is attempted.
                var isNull = _configFinalGradeRepository.GetCheckUnique(model.Customer, model.ExGrade, model.ElGrade);
                if (!isNull.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131741L, "没有数据");
                }
                //检查主表是否使用根据客户名称
                var orderInfoList = _workOrderInfoRepository.GetOptionCheck(model.Customer);
                // The usage check is per customer, not per grade combination: if any of the
                // customer's work orders has assembly status records, no final grade of that
                // customer can be deleted.
                if (orderInfoList.Any())
                {
                    // ReSharper disable once ForeachCanBePartlyConvertedToQueryUsingAnotherGetEnumerator
                    // ReSharper disable once LoopCanBeConvertedToQuery
                    foreach (var item in orderInfoList)
                    {
                        // Work orders are checked one by one and the first one with assembly
                        // records stops the delete.
                        var workorder = item.workorder;
                        var isUsage = _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(workorder);
                        if (isUsage.Any())
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132590L, "已被使用，无法删除");
                        }
                    }
                }
                // Reached only when none of the customer's work orders has assembly records.
                if (!_configFinalGradeRepository.DeleteFinalGrade(model))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131747L, "删除失败");
                }
                _unitOfWork.CommitTran();
                return "";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
                _unitOfWork.RollBackTran();
            }
            return response;
        }

        #endregion

        #region 配置模板

        /// <summary>
        /// 获取模板配置
        /// </summary>
        /// <returns></returns>
        public List<object> GetMarkLabel()
        {
            List<object> response = new List<object>();
            try
            {
                // An exception yields an empty list.
                response = _configMarkLabelsRepository.GetMarkLabelList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 新增模板配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddMarkLabel(AddMarkLabelModel model)
        {
            string response = "";
            var valid = new AddMarkLabelModelValidator().Validate(model);
            // Returns the first validation error before any database access.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            // A template id that already exists is rejected; otherwise the insert runs in
            // AddMarkLabelData, which has its own exception handling.
            return _configMarkLabelsRepository.GetMarkLabelUnique(model.Id).Any() ? "数据已存在" : AddMarkLabelData(model);
        }

        /// <summary>
        /// 新增模板具体行为
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string AddMarkLabelData(AddMarkLabelModel model)
        {
            string response;
            try
            {
                // New templates start active; the template id comes from the client rather than
                // being generated.
                var configMarkLabel = new config_marklabels
                {
                    marklabel_id = model.Id,
                    marklabel_desc = model.Desc,
                    station_type = model.Type,
                    workorder = model.WorkOrder,
                    active_flag = 1
                };
                // A positive insert result means success.
                return _configMarkLabelsRepository.AddData(configMarkLabel) > 0 ? "" : Lang.KH2(132362L, "新增失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Exceptions from the insert end here, so AddMarkLabel itself never sees them.
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 修改模板配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateMarkLabel(UpdateMarkLabelModel model)
        {
            string response = "";
            var valid = new UpdateMarkLabelModelValidator().Validate(model);
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // A missing template is reported before the update; exceptions from the existence
                // check or from UpdateMarkLabelData are caught by this method.
                return !_configMarkLabelsRepository.GetMarkLabelUnique(model.Id).Any() ? Lang.KH2(131743L, "数据不存在") : UpdateMarkLabelData(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 修改模板具体行为
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string UpdateMarkLabelData(UpdateMarkLabelModel model)
        {
            // No try/catch of its own; its only caller wraps it, so exceptions are logged there.
            return _configMarkLabelsRepository.UpdateMarkLabel(model) ? "" : "更新失败";
        }

        /// <summary>
        /// 更改激活挂起
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string ChangeMarkLabel(UpdateMarkLabelStatusModel model)
        {
            string response = "";
            try
            {
                // QuerySingle yields null when no template matches, which the next check turns
                // into a not-found message naming the id.
                var result = _configMarkLabelsRepository.QuerySingle(t => t.marklabel_id == model.Id);
                if (result == null)
                {
                    return Lang.KH2(131744L, "未找到对应模板，模板id:【{0}】", model.Id);
                }
                // ActivityFlag is copied unchanged; no range check is made on the value.
                result.active_flag = model.ActivityFlag;
                // The whole entity is written back with only the flag changed.
                return _configMarkLabelsRepository.UpdateSingle(result) ? "" : Lang.KH2(131645L, "更新失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="markLabelId"></param>
        /// <returns></returns>

        public string DeleteMarkLabel(string markLabelId)
        {
            string response = "";

            // Null, empty and whitespace-only ids are rejected before any query.
            if (string.IsNullOrWhiteSpace(markLabelId))
            {
                return Lang.KH2(132592L, "未选择数据");
            }

            try
            {
                // The template must exist before its usage is checked.
                if (!_configMarkLabelsRepository.GetMarkLabelUnique(markLabelId).Any())
                {
                    return Lang.KH2(131743L, "数据不存在");
                }
                // A template already printed on any pack pallet cannot be deleted.
                var markLabels = _packPalletsRepository.GetPackPalletByMarkLabel(markLabelId);
                if (markLabels.Any())
                    return Lang.KH2(131746L, "已被使用");
                // Returns the empty success string when the delete reports true.
                return _configMarkLabelsRepository.DeleteMarkLabel(markLabelId) ? "" : Lang.KH2(131747L, "删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        #endregion

        #region 公用工具

        /// <summary>
        /// 根据大类获取数据
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public List<object> GetDfSourceListByGroupName(string groupName)
        {
            List<object> configDefectGroup = new List<object>();
            try
            {
                // An exception yields an empty list; groupName is passed as the filter unchanged.
                configDefectGroup = _dfSourceRepository.GetDfSourceListByGroupName(groupName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configDefectGroup;
        }

        /// <summary>
        /// 获取其他配置
        /// </summary>
        /// <returns></returns>
        public List<df_miscellaneous> GetMiscellaneousList()
        {
            List<df_miscellaneous> configMiscellaneous = new List<df_miscellaneous>();

            try
            {
                // An exception yields an empty list.
                configMiscellaneous = _miscellaneousRepository.GetMiscellaneousList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configMiscellaneous;
        }

        #endregion

        #region EL等级与雷云机组号对应

        /// <summary>
        /// 获取站点
        /// </summary>
        /// <returns></returns>
        public List<object> GetWorkStationList()
        {
            List<object> configWorkStation = new List<object>();
            try
            {
                // An exception yields an empty list.
                configWorkStation = _configWorkStationRepository.GetWorkStationList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configWorkStation;
        }

        /// <summary>
        /// EL等级与雷云机组号对应
        /// </summary>
        /// <returns></returns>
        public List<config_elgrade_mapping> GetElGradeMappingList()
        {
            List<config_elgrade_mapping> configElGradeMapping = new List<config_elgrade_mapping>();
            try
            {
                // An exception yields an empty list.
                configElGradeMapping = _configElGradeMappingRepository.GetElGradeMappingList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configElGradeMapping;
        }

        /// <summary>
        /// EL等级与雷云机组号对应新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddElGradeMapping(MappingAddModel model)
        {
            // Validation runs before the response variable is set up, so invalid input returns the
            // first error directly.
            var valid = new MappingAddModelValidator().Validate(model);

            if (!valid.IsValid)
            {
                return valid.Errors[0].ErrorMessage;
            }

            string response = "";

            try
            {
                // The entity is built before the uniqueness check; nothing is written until the
                // check passes.
                var getMappingData = new config_elgrade_mapping
                {
                    wks_id = model.WksId,
                    dir_name = model.DirName,
                    el_grade = model.Grade,
                };
                // Uniqueness is by station and directory name only; the grade is not part of the
                // key, so a second grade for the same station and directory is rejected.
                if (_configElGradeMappingRepository.GetElGradeMappingUnique(model.WksId, model.DirName).Any())
                {
                    return Lang.KH2(131695L, "数据已存在，无法新增");
                }

                // Zero or less from the insert is reported as failure; otherwise the empty
                // response signals success.
                if (_configElGradeMappingRepository.AddData(getMappingData) <= 0)
                {
                    return Lang.KH2(131696L, "新增失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 删除EL等级与雷云机组号
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteElGradeMapping(DelCfgElMappingModel model)
        {
            string response = "";

            var valid = new DelCfgElMappingModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // The mapping is located by the same station and directory key used when adding.
                var isNull = _configElGradeMappingRepository.GetElGradeMappingUnique(model.WksId, model.DirName);
                if (!isNull.Any()) return Lang.KH2(131743L, "数据不存在");
                // Returns the empty success string when the delete reports true.
                return _configElGradeMappingRepository.DeleteElGradeMapping(model) ? "" : "删除失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        #endregion

        #region 站点配置信息

        /// <summary>
        /// 站点配置列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetWorkStationListForShow(string areaCode, string LineId, string processCode)
        {
            List<object> workStationList = new List<object>();
            try
            {
                // Filters by area, line and process code; an exception yields an empty list.
                workStationList = _configWorkStationRepository.GetWorkStationListForShow(areaCode, LineId, processCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return workStationList;
        }
    
        /// <summary>
        /// 站点配置新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWorkStation(AddWorkStationModel model)
        {
            // Unlike most writers in this class, AddWorkStation has no try/catch, so exceptions
            // from the insert or the seeding SQL propagate to the caller.
            var valid = new AddWorkStationModelValidator().Validate(model);

            if (!valid.IsValid)
            {
                return valid.Errors[0].ErrorMessage;
            }

            // Station ids are unique: an existing WksId blocks the add.
            if (_configWorkStationRepository.GetWorkStationUnique(model.WksId).Any())
            {
                return Lang.KH2(131749L, "数据已存在");
            }

            // Work cell and sub-line ids are fixed to "1" and new stations always start active.
            config_workstation workstation = new()
            {
                wks_id = model.WksId,
                wks_desc = model.WksDesc,
                process_code = model.ProcessCode,
                area_code = model.AreaCode,
                line_id = model.LineCode,
                work_cell_id = "1",
                sub_line_id = "1",
                active_flag = 1,
                icb_ecode = model.IcbCode,
                M10_code = model.M10Code,
                agv_code = model.AGVCode,
            };
            // The insert result is read only at the end; the process-specific seeding below runs
            // before that check.
            var res = _configWorkStationRepository.AddData(workstation);

            // The station id is escaped once with SqlText, which doubles single quotes (so a value
            // such as A'1 becomes A''1), and the escaped text is reused in every SQL fragment
            // below.
            var wksId = SqlText(model.WksId);
            // Only a process code equal to "iv" after lower-casing reaches this branch; a code
            // such as "piv" fails the equality and is matched by the next branch instead.
            if (model.ProcessCode.Lower() =="iv")
            {
                // Each statement inserts one default attribute row into config_wks_attribute in
                // the mes_level2_iface database only if no row with that station id and parameter
                // name exists, so re-adding a station keeps any values already configured.
                string checkSql = $"if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='LAST_FILE')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'LAST_FILE', N'MDB文件', N'D:\\data\\2022-12-12.mdb', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='LAST_RUN_TIME') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'LAST_RUN_TIME', N'上次运行时间', NULL, '2020-01-01 15:28:29.000', NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='LIMIT_HIGH_TEMP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'LIMIT_HIGH_TEMP', N'上限温度', N'27', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='LIMIT_LOW_TEMP')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'LIMIT_LOW_TEMP', N'下限温度', N'24', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='LIMIT_TEST_COUNT')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'LIMIT_TEST_COUNT', N'测试记数', N'1000000000', NULL, 0);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='MAX_TIMESPAN') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'MAX_TIMESPAN', N'最长时间(小时)', NULL, NULL, 48);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='MAXPMAX')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'MAXPMAX', N'功率上限', N'445', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='MDB_CONN')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'MDB_CONN', N'MDB链接字符串(可选,无此记录即为默认)', N'Provider=Microsoft.ACE.OLEDB.12.0;Data Source=MDBPATH;Jet OLEDB:Database Password=<MDB_PASSWORD>', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='MINPMAX')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'MINPMAX', N'功率下限', N'444', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='SQL_STRING') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'SQL_STRING', N'Access 查询语句', N'SELECT SerialNo,CDate(date & '' ''& TTime),pm as Pmax,Voc,Isc,Vpm,Ipm,FF,EFF,Rs,Rp,RefTemp,temp as TMod,Peak,'''',devTemp  FROM testData where SerialNo is not null and CDate(date & '' ''& TTime) > #BEGINTIME# and CDate(date & '' ''& TTime)< #ENDTIME# order by CDate(date & '' ''& TTime)', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='SW_PMAX') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'SW_PMAX', N'功率开关(1开启,0关闭)', NULL, NULL, 0);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='SW_TEMP') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'SW_TEMP', N'温度开关(控制不在温度范围的数据是否上传)', NULL, NULL, 1);";
                // The batch runs as one ExecuteSql call; its result is not checked.
                _configWorkStationRepository.ExecuteSql(checkSql);
            }
            else if (model.ProcessCode.Lower().Contains("el") || model.ProcessCode.Lower().Contains("jxh") || model.ProcessCode.Lower().Contains("upload") || model.ProcessCode.Lower().Contains("piv") || model.ProcessCode.Lower().Contains("wg"))
            {
                // Seeds default backup, server, run-time, picture-type and station-type attributes
                // if absent; WKS_TYPE stores the escaped process code in its original case.
                string checkSql = $"if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='BACKUP_DIR') INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'BACKUP_DIR', N'备份路径', N'd:\\el_backup', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='FTP_SERVER')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'FTP_SERVER', N'FTP服务器', N'192.168.0.69', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='LAST_RUN_TIME')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'LAST_RUN_TIME', N'上次运行时间', NULL, '2020-10-28 23:42:40.000', NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='PIC_TYPE')INSERT INTO mes_level2_iface.[dbo].[config_wks_attribute]([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'PIC_TYPE', N'图片类型', N'jpg', NULL, NULL);\r\n" +
                                  $"                if not EXISTS (select * from mes_level2_iface.dbo.config_wks_attribute where wks_id='{wksId}' and parm_name='WKS_TYPE')INSERT INTO mes_level2_iface.dbo.config_wks_attribute([wks_id], [parm_name], [parm_desc], [parm_value_string], [parm_value_date], [parm_value_int]) VALUES (N'{wksId}', N'WKS_TYPE', N'EL类型', N'{SqlText(model.ProcessCode)}', NULL, NULL);\r\n                                ";
                // Executed as one batch; the return value is ignored.
                _configWorkStationRepository.ExecuteSql(checkSql);
            }
            else if (model.ProcessCode.Lower().Contains("p100") || model.ProcessCode.Lower().Contains("p101"))
            {
                // The pack rule row is written only if the station has none yet, with every check
                // flag set to 'N'.
                string checkSql = $"if not EXISTS (select * from config_pack_rule where wks_id='{wksId}') INSERT INTO [dbo].[config_pack_rule]([wks_id], [check_product], [check_wo], [check_power], [check_current], [check_color], [check_grade], [check_so], [check_glass_supplier], [check_glass_thickness], [check_frame_thickness], [check_jbox_wirelength], [pack_qty], [last_update_time], [last_update_user], [last_update_machinename], [check_cell_color], [check_isDemotion_module], [MinPower], [MaxPower], [PowerGrade], [IsWoFrist]) VALUES (N'{wksId}', N'N', N'N', N'N', N'N', N'N', N'N', N'N', N'N', N'N', N'N', N'N', 30, '2019-03-02 15:05:10.033', N'mesadmin', N'laptop01.example', NULL, NULL, NULL, NULL, NULL, NULL);";
                _configWorkStationRepository.ExecuteSql(checkSql);
               
            }
            // The outcome depends only on the station insert; the seeding results never change the
            // returned message.
            return res <= 0 ? Lang.KH2(132362L, "新增失败") : "";
        }

        /// <summary>
        /// 站点配置批量新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWorkStationBatch(AddWorkStationBatchModel model)
        {
            // Materialized once so the emptiness check and the loop read the same items.
            var dataL1List = model.DataList.ToList();
            if (!dataL1List.Any())
            {
                return Lang.KH2(131750L, "新增数据为空");
            }

            // Collects one message per failed station; stations that succeed add nothing.
            List<string> resultL1 = new List<string>();
            foreach (var info in dataL1List)
            {
                try
                {
                    // Each item is validated with the same validator as the single add; a failing
                    // item is reported and skipped while the rest continue.
                    var paramsValid = new AddWorkStationModelValidator().Validate(info);
                    if (!paramsValid.IsValid)
                    {
                        resultL1.Add($"【站点：{info.WksDesc}】新增失败。{paramsValid.Errors[0].ErrorMessage}");
                        continue;
                    }
                    // The batch path sets fewer fields than the single add (no IcbCode or
                    // M10Code), performs no duplicate-id check and runs no attribute seeding SQL.
                    config_workstation workstationInfo = new()
                    {
                        wks_id = info.WksId,
                        wks_desc = info.WksDesc,
                        process_code = info.ProcessCode,
                        area_code = info.AreaCode,
                        agv_code = info.AGVCode,
                        line_id = info.LineCode,
                        work_cell_id = "1",
                        sub_line_id = "1",
                        active_flag = 1,
                    };
                    // A failed insert is recorded, but the pack-rule step below still runs for
                    // that item.
                    if (_configWorkStationRepository.AddData(workstationInfo) <= 0)
                    {
                        resultL1.Add($"{Lang.KH2(132680L, "站点：【{0}】新增失败", info.WksDesc)}");
                    }
                    // P100 和 P101添加配置
                    if (info.ProcessCode == "P100" || info.ProcessCode == "P101")
                    {
                        // The pack rule is written through the typed entity with pack_qty 31 and
                        // IsWoFrist 0; the other columns keep the entity's defaults.
                        var configPackRule = new config_pack_rule
                        {
                            wks_id = info.WksId,
                            pack_qty = 31,
                            IsWoFrist = 0,
                        };
                        _configPackRuleRepository.Insert(configPackRule);
                    }
                }
                catch (Exception)
                {
                    resultL1.Add($"{Lang.KH2(132697L, "站点：【{0}】新增失败,请检查数据", info.WksDesc)}");
                }
            }

            // Messages are joined with commas; an empty string means every station was added.
            return string.Join(",", resultL1);
        }

        /// <summary>
        /// 站点配置修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWorkStation(UpdateWorkStationModel model)
        {
            string response = "";

            var valid = new UpdateWorkStationModelValidator().Validate(model);
            // Returns the first validation error before any database access.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // The station must exist before the update is attempted.
                if (!_configWorkStationRepository.GetWorkStationUnique(model.WksId).Any())
                {
                    return Lang.KH2(131743L, "数据不存在");
                }
                // Returns the empty success string on true.
                return _configWorkStationRepository.UpdateWorkStation(model) ? "" : "更新失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 站点配置删除
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public string DeleteWorkStation(string wksId)
        {
            string response = "";
            // Null or empty ids are rejected before any query; whitespace-only ids pass through.
            if (string.IsNullOrEmpty(wksId))
            {
                return Lang.KH2(132352L, "参数异常");
            }
            try
            {
                // The station must exist before usage checks run.
                if (!_configWorkStationRepository.GetWorkStationUnique(wksId).Any())
                {
                    return Lang.KH2(131743L, "数据不存在");
                }

                // Usage is checked table by table in a fixed order and the first table that still
                // references the station stops the delete; the message names that table.
                var checkData1 = _traceComponnetLotRepository.GetCheckDataByWks(wksId); //检查耗材LOT
                if (checkData1.Any())
                {
                    return Lang.KH2(131752L, "已被耗材（traceComponnetLot）使用");
                }
                // Workstation visit records block the delete.
                var checkData2 = _traceWorkstationVisitRepository.GetCheckDataByWks(wksId); //检查过站
                if (checkData2.Any())
                {
                    return Lang.KH2(131753L, "已被过站（traceWorkstationVisit）使用");
                }
                // Automatic laminate visit records block the delete.
                var checkData3 = _traceWorkstationLaminateAutoRepository.GetCheckDataByWks(wksId); //检查层压过站
                if (checkData3.Any())
                {
                    return Lang.KH2(131754L, "已被层压过站（traceWorkstationLaminateAuto）使用");
                }
                // Component equipment-parameter trace records block the delete.
                var checkData4 = _traceComponnetEqpparaRepository.GetCheckDataByWks(wksId); //检查耗材参数
                if (checkData4.Any())
                {
                    return Lang.KH2(131755L, "已被（traceWorkstationLaminateAuto）使用");
                }
                // QC visit records block the delete.
                var checkData5 = _qcVisitRepository.GetCheckDataByWks(wksId); //检查QC
                if (checkData5.Any())
                {
                    return Lang.KH2(131756L, "已被QC（qcVisit）使用");
                }
                // Defect records block the delete.
                var checkData6 = _defectRepository.GetCheckDataByWks(wksId); //检查不良
                if (checkData6.Any())
                {
                    return Lang.KH2(131757L, "已被不良（defects）使用");
                }
                // Station attribute rows block the delete as well.
                var checkData7 = _configWksAttributeRepository.GetCheckDataByWks(wksId); //检查IV机台配置
                if (checkData7.Any())
                {
                    return Lang.KH2(131758L, "已被IV机台配置（configWksAttribute）使用");
                }
                // The station row is deleted first; the idle-binding row is deleted only if that
                // succeeded.
                var resFlag = _configWorkStationRepository.DeleteWorkStation(wksId);
                if (resFlag)
                {
                    // Both deletes must report true for the empty success string.
                    return _configWorkStationRepository.DeleteWorkStationidel(wksId) ? "" : Lang.KH2(131747L, "删除失败");
                }
                else
                {
                    // resFlag is false on this path, so this always returns the delete-failure
                    // message.
                    return resFlag ? "" : Lang.KH2(131747L, "删除失败");
                }
               
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        #endregion

        #region 设备参数

        /// <summary>
        /// 获取设备参数信息
        /// </summary>
        /// <returns></returns>
        public List<df_eqp_paraconfig> GetEquipmentParamList()
        {
            List<df_eqp_paraconfig> dataList = new List<df_eqp_paraconfig>();
            try
            {
                // An exception yields an empty list.
                dataList = _dfEquipmentParamRepository.GetEquipmentParamList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return dataList;
        }

        /// <summary>
        /// 设备参数新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddEquipmentParam(AddEquipmentParamModel model)
        {
            string response = "";

            var valid = new AddEquipmentParamModelValidator().Validate(model);

            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // Parameters are keyed by equipment id and parameter name; the same pair may not
                // be added twice.
                if (_dfEquipmentParamRepository.GetEquipmentParamUnique(model.EqpId, model.ParaName).Any())
                {
                    return Lang.KH2(131695L, "数据已存在，无法新增");
                }
                // LastUpDateTime is stamped with server local time at insert.
                var dfEqpParaconfig = new df_eqp_paraconfig
                {
                    EqpID = model.EqpId,
                    ParaName = model.ParaName,
                    StandardValues = model.StandardValues,
                    CurrentValues = model.CurrentValues,
                    LastUpDateTime = DateTime.Now,
                };
                // Returns the empty success string on a positive insert result.
                return _dfEquipmentParamRepository.AddData(dfEqpParaconfig) > 0 ? "" : "新增失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        ///机台属性列表
        /// </summary>
        /// <returns></returns>
        public List<config_wks_attribute> GetStationAttribute()
        {
            List<config_wks_attribute> dataList = new List<config_wks_attribute>();
            try
            {
                // An exception yields an empty list.
                dataList = _configWksAttributeRepository.GetStationAttribute();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return dataList;
        }

        /// <summary>
        /// 实效配置属性
        /// </summary>
        /// <returns></returns>
        public string UpdateStationAttribute(UpdateStationAttributeModel model)
        {
            string response = "";

            try
            {
                // No validator runs here; existence is checked by station id only, so any
                // attribute row for the station satisfies it.
                if (!_configWksAttributeRepository.GetCheckDataByWks(model.WksId).Any())
                {
                    return "数据不存在";
                }
                // Returns the empty success string on true.
                return _configWksAttributeRepository.UpdateStationAttribute(model) ? "" : "更新失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + " -- " + ex.StackTrace);
                response = "执行异常";
            }
            return response;
        }
        /// <summary>
        /// 层压分支设置
        /// </summary>
        /// <returns></returns>
        public string insertOrUpdateData(LaminatRequest model)
        {
            string response = "";
            try
            {
                // One T-SQL batch upserts the branching row keyed by work order in mes_main: if a
                // row exists it is updated, otherwise inserted; every interpolated value goes
                // through SqlText first.
                string checkSql = $@"if EXISTS(SELECT 1 from  mes_main.[dbo].[config_laminat_branching] WHERE  [workorder] = '{SqlText(model.workorder)}'  )
UPDATE mes_main.[dbo].[config_laminat_branching] SET [areacode] = '{SqlText(model.areacode)}', [areaName] = '{SqlText(model.areaName)}', [linecode] =  '{SqlText(model.linecode)}', [linename] =  '{SqlText(model.lineName)}' WHERE [workorder] = '{SqlText(model.workorder)}';
else
INSERT INTO mes_main.[dbo].[config_laminat_branching]([workorder], [areacode], [areaName], [linecode], [linename]) VALUES ( '{SqlText(model.workorder)}',  '{SqlText(model.areacode)}',  '{SqlText(model.areaName)}',  '{SqlText(model.linecode)}',  '{SqlText(model.lineName)}'); ";
                // ExecuteSql returns the affected row count; a successful update or insert affects
                // at least one row, so a count below 1 is reported as a failed write.
                if (_configLaminatBranching.ExecuteSql(checkSql) < 1)
                {
                    return "数据录入失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = "执行异常";
            }
            return response;
        }
        /// <summary>
        /// Same upsert pattern as the branching record, applied to the dividing-line table and also
        /// carrying a destination, still through the branching repository.
        /// </summary>
        public string insertOrUpdateLaminatDestinationData(LaminatDestinationRequest model)
        {
            string response = "";
            try
            {
                // Keyed by work order; the update branch rewrites area, line and destination
                // together.
                string checkSql = $@"if EXISTS(SELECT 1 from  mes_main.[dbo].[config_laminat_dividing_line] WHERE  [workorder] = '{SqlText(model.workorder)}'  )
UPDATE mes_main.[dbo].[config_laminat_dividing_line] SET [areacode] = '{SqlText(model.areacode)}', [areaName] = '{SqlText(model.areaName)}', [linecode] =  '{SqlText(model.linecode)}', [linename] =  '{SqlText(model.lineName)}', [destination] =  '{SqlText(model.destination)}' WHERE [workorder] = '{SqlText(model.workorder)}';
else
INSERT INTO mes_main.[dbo].[config_laminat_dividing_line]([workorder], [areacode], [areaName], [linecode], [linename], [destination]) VALUES ( '{SqlText(model.workorder)}',  '{SqlText(model.areacode)}',  '{SqlText(model.areaName)}',  '{SqlText(model.linecode)}',  '{SqlText(model.lineName)}', '{SqlText(model.destination)}'); ";
                // A count below 1 is reported as a failed write.
                if (_configLaminatBranching.ExecuteSql(checkSql) < 1)
                {
                    return "数据录入失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = "执行异常";
            }
            return response;
        }
        /// <summary>
        /// Deletes the branching row for one work order; other model fields are ignored.
        /// </summary>
        public string DeletelaminatData(LaminatRequest model)
        {
            string response = "";
            try
            {
                string checkSql = $@" delete from  mes_main.[dbo].[config_laminat_branching] WHERE [workorder] = '{SqlText(model.workorder)}'  ";
                // Zero affected rows is reported with one message covering both a failed delete
                // and a row that was already gone.
                if (_configLaminatBranching.ExecuteSql(checkSql) < 1)
                {
                    return "数据删除失败或者数据已被删除";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = "执行异常";
            }
            return response;
        }
        /// <summary>
        /// Deletes the dividing-line row for one work order through the branching repository.
        /// </summary>
        public string DeleteLaminatDestinationSetting(LaminatDestinationRequest model)
        {
            string response = "";
            try
            {
                string checkSql = $@" delete from  mes_main.[dbo].[config_laminat_dividing_line] WHERE [workorder] = '{SqlText(model.workorder)}'  ";
                // Zero affected rows gives the same combined message as the branching delete.
                if (_configLaminatBranching.ExecuteSql(checkSql) < 1)
                {
                    return "数据删除失败或者数据已被删除";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = "执行异常";
            }
            return response;
        }
        /// <summary>
        /// Returns every branching row; an exception yields an empty list.
        /// </summary>
        public List<config_laminat_branching> GetLaminatList()
        {
            List<config_laminat_branching> dataList = new List<config_laminat_branching>();
            try
            {
                dataList = _configLaminatBranching.GetAllList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return dataList;
        }
        /// <summary>
        /// Reads the dividing-line table through the branching repository's generic Query.
        /// </summary>
        public List<config_laminat_dividing_line> GetLaminatDestinationList()
        {
            List<config_laminat_dividing_line> dataList = new List<config_laminat_dividing_line>();
            try
            {
                // Unfiltered select of all dividing-line rows.
                var sql = $@" select * from  mes_main.[dbo].[config_laminat_dividing_line] ";
                dataList = _configLaminatBranching.Query<config_laminat_dividing_line>(sql).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return dataList;
        }
        /// <summary>
        /// 设备参数修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateEquipmentParam(UpdateEquipmentParamModel model)
        {
            string response = "";

            var valid = new UpdateEquipmentParamModelValidator().Validate(model);
            // Returns the first validation error before any database access.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // The equipment id and parameter name pair must exist before updating.
                if (!_dfEquipmentParamRepository.GetEquipmentParamUnique(model.EqpId, model.ParaName).Any())
                {
                    return Lang.KH2(131743L, "数据不存在");
                }
                // Returns the empty success string on true.
                return _dfEquipmentParamRepository.UpdateEquipmentParam(model) ? "" : Lang.KH2(131909L, "更新失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 设备参数删除
        /// </summary>
        /// <param name="eqpId"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        public string DeleteEquipmentParam(string eqpId,string paramName)
        {
            string response = "";
            // Only the equipment id is checked for null or empty; paramName goes to the repository
            // as given.
            if (string.IsNullOrEmpty(eqpId))
            {
                return Lang.KH2(131763L, "未选择参数");
            }
            try
            {
                // The pair must exist, so "not found" and "delete failed" stay separate messages.
                if (!_dfEquipmentParamRepository.GetEquipmentParamUnique(eqpId, paramName).Any())
                {
                    return Lang.KH2(131743L, "数据不存在");
                }
                // Returns the empty success string on true.
                return _dfEquipmentParamRepository.DeleteEquipmentParam(eqpId, paramName) ? "" : Lang.KH2(131747L, "删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        #endregion

        #region 班次设置

        /// <summary>
        /// 班次类型列表
        /// </summary>
        /// <returns></returns>
        public List<df_shift_type> GetShiftTypeList(int shiftType)
        {
            List<df_shift_type> configShiftType = new List<df_shift_type>();
            try
            {
                // Filters by the numeric shift type; an exception yields an empty list.
                configShiftType = _dfShiftTypeRepository.GetShiftTypeList(shiftType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configShiftType;
        }

        /// <summary>
        /// 班次时间列表
        /// </summary>
        /// <returns></returns>
        public List<df_shift_type> GetShiftList()
        {
            List<df_shift_type> configShiftType = new List<df_shift_type>();
            try
            {
                // Lists shifts without a filter; an exception yields an empty list.
                configShiftType = _dfShiftTypeRepository.GetShiftList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configShiftType;
        }

        /// <summary>
        /// 班次类型显示
        /// </summary>
        /// <param name="shiftType">0：代表作业员班次；1：代表维修员班次</param>
        /// <returns></returns>
        public List<object> GetShiftTypeShowList(string shiftType)
        {
            List<object> configShiftType = new List<object>();
            try
            {
                // Takes the shift type as a string, unlike the int-based readers; an exception
                // yields an empty list.
                configShiftType = _dfShiftTypeRepository.GetShiftTypeShowList(shiftType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configShiftType;
        }

        /// <summary>
        /// 班次时间列表
        /// </summary>
        /// <returns></returns>
        public List<df_shift_type> GetShiftTypeTimeList(int shiftType)
        {
            List<df_shift_type> configShiftType = new List<df_shift_type>();
            try
            {
                // Makes the same repository call as GetShiftTypeList, so both methods return the
                // same rows for the same shift type.
                configShiftType = _dfShiftTypeRepository.GetShiftTypeList(shiftType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configShiftType;
        }

        /// <summary>
        /// 修改班次时间
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateShiftType(UpdateShiftTimeModel model)
        {
            string response = "";

            var valid = new UpdateShiftTimeModelValidator().Validate(model);

            // Returns the first validation error before any database access.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            try
            {
                // At least one shift of the given type must exist; otherwise the update is not
                // attempted.
                if (!_dfShiftTypeRepository.GetShiftTypeList(model.ShiftType).Any())
                {
                    return Lang.KH2(131743L, "数据不存在");
                }
                // Returns the empty success string on true.
                return _dfShiftTypeRepository.UpdateShiftType(model) ? "" : Lang.KH2(132365L, "修改失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 批量修改用户班次
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateUserShift(UpdateSelectionModel model)
        {
            var valid = new UpdateSelectionModelValidator().Validate(model);

            if (!valid.IsValid)
            {
                return valid.Errors[0].ErrorMessage;
            }

            // Materialized once so the emptiness check and the loop see the same names.
            var list = model.UserNameList.ToList();

            // An empty selection is rejected before any update.
            if (!list.Any())
            {
                return Lang.KH2(131764L, "未选择用户");
            }

            // Collects per-user messages; users updated without problems add nothing.
            List<string> returnList = new List<string>();
            foreach (var userInfo in list)
            {
                try
                {
                    var isHas = _dfUserRepository.GetUserByName(userInfo);
                    if (isHas == null)
                    {
                        returnList.Add($"【用户：{userInfo}】不存在");
                    }
                    // Type selects which user attribute changes: "车间" sets area code and
                    // description, "部门" the department code, "站点" station code and description,
                    // "班次" the shift code; any other value gives every user a failure message.
                    switch (model.Type)
                    {
                        case "车间":
                            if (!_dfUserRepository.UpdateUserShiftArea(model.ChangeCode, model.ChangeDesc, userInfo))
                            {
                                returnList.Add(Lang.KH2(130424L, "【用户：【{0}】】1更新失败", userInfo));
                            }
                            break;
                        case "部门":
                            if (!_dfUserRepository.UpdateUserShiftDepartment(model.ChangeCode, userInfo))
                            {
                                returnList.Add(Lang.KH2(130424L, "【用户：【{0}】】1更新失败", userInfo));
                            }
                            break;
                        case "站点":
                            if (!_dfUserRepository.UpdateUserShiftStation(model.ChangeCode, model.ChangeDesc, userInfo))
                            {
                                returnList.Add(Lang.KH2(130424L, "【用户：【{0}】】1更新失败", userInfo));
                            }
                            break;
                        case "班次":
                            if (!_dfUserRepository.UpdateUserShift(model.ChangeCode, userInfo))
                            {
                                returnList.Add(Lang.KH2(130424L, "【用户：【{0}】】1更新失败", userInfo));
                            }
                            break;
                        default:
                            returnList.Add(Lang.KH2(130424L, "【用户：【{0}】】1更新失败", userInfo));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    returnList.Add(Lang.KH2(130426L, "【用户：【{0}】】更新异常", userInfo));
                }

            }

            // Messages are joined with commas; an empty string means every user was updated.
            return string.Join(",", returnList);
        }
        #endregion


        #region 分隔线厂家设置

        /// <summary>
        /// 分隔机产线列表
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public List<separator_lines> GetSeparatorLineList(string areaCode)
        {
            List<separator_lines> configSeparatorLines = new List<separator_lines>();
            try
            {
                // Filters lines by area; an exception yields an empty list.
                configSeparatorLines = _separatorLineRepository.GetSeparatorLineList(areaCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return configSeparatorLines;
        }

        /// <summary>
        /// 工单
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public List<wo_mfg> GetWoOrderForSeparator(string areaCode)
        {
            List<wo_mfg> response = new List<wo_mfg>();
            try
            {
                // Work orders offered on the sorting-rule screens; an exception yields an empty
                // list.
                response = _workOrderRepository.GetWoOrderForSeparator(areaCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 生码等级列表
        /// </summary>
        /// <returns></returns>
        public List<assembly_status> GetStatusForSeparator()
        {
            List<assembly_status> response = new List<assembly_status>();
            try
            {
                // Assembly status values for the sorting rules; an exception yields an empty list.
                response = _assemblyStatusRepository.GetStatusForSeparator();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 等级（EL）接口
        /// </summary>
        /// <returns></returns>
        public List<config_finalgrade> GetElForSeparator(string workOrder, string type)
        {
            List<config_finalgrade> response = new List<config_finalgrade>();
            try
            {
                // Final-grade rows for the work order and type; an exception yields an empty list.
                response = _configFinalGradeRepository.GetElForSeparator(workOrder, type);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 组件颜色列表
        /// </summary>
        /// <returns></returns>
        public List<df_source> GetColorForSeparator()
        {
            List<df_source> response = new List<df_source>();
            try
            {
                // Module colour lookup values; an exception yields an empty list.
                response = _dfSourceRepository.GetColorForSeparator();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 硅片颜色列表
        /// </summary>
        /// <returns></returns>
        public List<df_source> GetColorForCell()
        {
            List<df_source> response = new List<df_source>();
            try
            {
                // Cell colour lookup values; an exception yields an empty list.
                response = _dfSourceRepository.GetColorForCell();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 电流等级列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<config_power_current> GetCurrentForSeparator(string workOrder)
        {
            List<config_power_current> response = new List<config_power_current>();
            try
            {
                // Current grades for the work order; an exception yields an empty list.
                response = _configPowerCurrentRepository.GetCurrentForSeparator(workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 功率等级列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<object> GetPowerForSeparator(string workOrder)
        {
            List<object> response = new List<object>();
            try
            {
                // Power grades for the work order; an exception yields an empty list.
                response = _configPowerRepository.GetPowerForSeparator(workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 位置配置
        /// </summary>
        /// <param name="lineId"></param>
        /// <returns></returns>
        public List<separator_positions> GetPositionsList(string lineId)
        {
            List<separator_positions> response = new List<separator_positions>();
            try
            {
                // Positions of one sorting line; an exception yields an empty list.
                response = _separatorPositionsRepository.GetPositionsList(lineId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 获取系统默认放置位置和一放多理列表
        /// </summary>
        /// <param name="lineId"></param>
        /// <returns></returns>
        public GetDefaultPositionAndList GetDefaultPositionAndList(string area, string lineId)
        {
            GetDefaultPositionAndList response = new GetDefaultPositionAndList();
            try
            {
                // An exception returns a freshly constructed result object, so callers always get
                // a non-null value.
                response = _separatorPositionsRepository.GetDefaultPositionAndList(area, lineId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 更新系统默认放置位置
        /// </summary>
        /// <param name="area"></param>
        /// <param name="line"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public string UpdateDefaultPosition(string area, string line, int position)
        {
            try
            {
                // The repository call returns nothing that is checked; only an exception counts as
                // failure.
                _separatorPositionsRepository.UpdateDefaultPosition(area, line, position);
                return "";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Unlike the other writers, the raw exception message is returned to the caller
                // instead of a localized text.
                return ex.Message;
            }
        }

        /// <summary>
        /// 分隔机分选规则列表
        /// </summary>
        /// <param name="workOrder"></param>
        /// <param name="separatorLine"></param>
        /// <returns></returns>
        public List<Ruler_SeparatorRuleSetting> GetRulerSeparatorRuleSettingList(string workOrder, string separatorLine)
        {
            List<Ruler_SeparatorRuleSetting> response = new List<Ruler_SeparatorRuleSetting>();
            try
            {
                // Filters by work order and sorting line; an exception yields an empty list.
                response = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingList(workOrder, separatorLine);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 分隔机分选规则不良类型列表
        /// </summary>
        /// <returns></returns>
        public List<Ruler_SeparatorRuleSetting_defect_group> GetRulerSeparatorRuleSettingDefectGroupList()
        {
            List<Ruler_SeparatorRuleSetting_defect_group> response = new List<Ruler_SeparatorRuleSetting_defect_group>();
            try
            {
                // An exception yields an empty list.
                response = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingDefectGroupList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// 分隔机分选规则新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddRulerSeparatorRuleSetting(AddSeparatorRuleSettingModel model)
        {
            string response = "";
            var valid = new AddSeparatorRuleSettingModelValidator().Validate(model);
            // Returns the first validation error before any database access.
            if (!valid.IsValid)
            {
                return valid.Errors[0].ErrorMessage;
            }
            try
            {
                // The single-add rule carries only the core grade, colour, area, line and position
                // fields.
                var insertData = new Ruler_SeparatorRuleSetting
                {
                    workorder = model.WorkOrder,
                    Serial_status = model.SerialStatus,
                    El_Grade = model.ElGrade,
                    Exterior_grade = model.ExteriorGrade,
                    Final_grade = model.FinalGrade,
                    Power_grade = model.PowerGrade,
                    Current_grade = model.CurrentGrade,
                    Work_areas = model.WorkAreas,
                    Separator_lines = model.SeparatorLines,
                    Separator_positions = model.SeparatorPositions,
                    Module_Color = model.ModuleColor
                };
                // A rule with the same field values already stored blocks the insert.
                if (_rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingUnique(insertData).Any())
                {
                    return Lang.KH2(132391L, "已存在，无法新增");
                }
                // Zero or less from the insert is reported as failure, and no log row is written
                // in that case.
                if (_rulerSeparatorRuleSettingRepository.AddData(insertData) <= 0)
                {
                    return Lang.KH2(132362L, "新增失败");
                }

                // Each added rule is mirrored into the log table with the operator and the
                // operation "新增"; the timestamp is server local time passed through Lucid.
                var insertLog = new Ruler_SeparatorRuleSetting_Log
                {
                    workorder = model.WorkOrder,
                    Serial_status = model.SerialStatus,
                    El_Grade = model.ElGrade,
                    Exterior_grade = model.ExteriorGrade,
                    Final_grade = model.FinalGrade,
                    Power_grade = model.PowerGrade,
                    Current_grade = model.CurrentGrade,
                    Work_areas = model.WorkAreas,
                    Separator_lines = model.SeparatorLines,
                    Separator_positions = model.SeparatorPositions,
                    Module_Color = model.ModuleColor,
                    Create_time = DateTime.Now.Lucid(true, true, true, false),
                    Operate = "新增",
                    Operator = model.User
                };

                // The rule and its log entry are written separately without a transaction: when
                // only the log insert fails, the rule stays saved and the log-failure text is
                // returned.
                return _rulerSeparatorRuleSettingRepository.AddLog(insertLog) > 0 ? "" : "日志新增失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 分隔机分选规则新增（批量新增）
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddSeparatorRuleSettingMultiple(AddSeparatorRuleSettingMultipleModel model)
        {
            // Materialized once before the existing rules are removed.
            var itemList = model.Data.ToList();
            // Existing rules for the work order, area and line are deleted before any item is
            // looked at, so the call replaces the whole rule set for that combination; the delete
            // is not inside a transaction.
            var delFlag = _rulerSeparatorRuleSettingRepository.DeleteSeparatorRuleSetting(model.workOrder, model.areaCode, model.lineId);//删除已存在数据；料号，产线，产地
            if (!delFlag)
            {
                // If the delete fails, nothing else runs and no items are inserted.
                return Lang.KH2(40211L, "删除失败");
            }
            // Called without arguments and its result is not checked; the rule-to-defect-group
            // link rows it removes are rebuilt below for each inserted rule.
            _rulerSeparatorRuleSettingRepository.DeleteRuler_SeparatorRuleSetting_defect_group();//删除不良类型表

            // Loaded once and shared by every item, so every item is matched against the same set
            // of configured defect groups.
            var DefectGroup = _rulerSeparatorRuleSettingRepository.GetDefectGroup();
            List<string> returnList = new List<string>();
            foreach (var item in itemList)
            {
                try
                {
                    // Names of the defect groups the item should be linked to; they are matched to
                    // configured groups and joined into the log text.
                    var items = item.DefectGroup;//资格件/不良类型
                    var groupFlag = new List<config_defect_group>();
                    // 检查不良类型是否符合配置
                    if (!items.IsNull())
                    {
                        // Each name is looked up by exact defect_group_name in the configured
                        // groups.
                        foreach (var defect in items)
                        {
                            config_defect_group checkDefect = DefectGroup.Where(x => x.defect_group_name == defect).FirstOrDefault();
                            if (checkDefect != null)
                            {
                                groupFlag.Add(checkDefect);
                            }
                        }
                    }
                 
                    // 分隔符连接
                    var defectString = items.Join("|");
                    // The batch rule carries more fields than the single add: battery colour,
                    // temperature gear, multi-code check, the detection flags, Jxh grade and ny
                    // result.
                    var updateData = new Ruler_SeparatorRuleSetting
                    {
                        workorder = item.WorkOrder,
                        Serial_status = item.SerialStatus,
                        El_Grade = item.ElGrade,
                        Exterior_grade = item.ExteriorGrade,
                        Final_grade = item.FinalGrade,
                        Power_grade = item.PowerGrade,
                        Current_grade = item.CurrentGrade,
                        Work_areas = item.WorkAreas,
                        Separator_lines = item.SeparatorLines,
                        Separator_positions = item.SeparatorPositions,
                        Module_Color = item.ModuleColor,
                        Battery_Color = item.BatteryColor,
                        Temp_Gear = item.TempGear,
                        MoreCode_Check = item.MoreCodeCheck,
                        Nameplate_detection = item.Nameplatedetection,
                        Energy_detection = item.Energydetection,
                        Color_detection = item.Colordetection,
                        Jxh_grade = item.Jxhgrade,
                        ny_result = item.NyResult
                    };

                    // The log row records the batch operator and create time from the request,
                    // with the group names joined by "|"; names ["A","B"] give "A|B".
                    var insertLog = new Ruler_SeparatorRuleSetting_Log
                    {
                        workorder = item.WorkOrder,
                        Serial_status = item.SerialStatus,
                        El_Grade = item.ElGrade,
                        Exterior_grade = item.ExteriorGrade,
                        Final_grade = item.FinalGrade,
                        Power_grade = item.PowerGrade,
                        Current_grade = item.CurrentGrade,
                        Work_areas = item.WorkAreas,
                        Separator_lines = item.SeparatorLines,
                        Separator_positions = item.SeparatorPositions,
                        Module_Color = item.ModuleColor,
                        Battery_Color = item.BatteryColor,
                        Temp_Gear = item.TempGear,
                        Create_time = model.create_time,
                        Operate = "批量新增",
                        Operator = model.user,
                        MoreCode_Check = item.MoreCodeCheck,
                        Nameplate_detection = item.Nameplatedetection,
                        Energy_detection = item.Energydetection,
                        Color_detection = item.Colordetection,
                        Jxh_grade = item.Jxhgrade,
                        ny_result = item.NyResult,
                        Defect_Group_String = defectString
                    };
                    // Finds stored rules with the same field values as the new rule.
                    var isNull = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingUnique(updateData);
                    List<Ruler_SeparatorRuleSetting> isHasGroup = new List<Ruler_SeparatorRuleSetting>();
                    // When such rules exist and defect groups are configured, a rule counts as a
                    // duplicate only if its linked groups also match; with no configured groups,
                    // matching fields alone make it a duplicate.
                    if (isNull.Any() && DefectGroup.Count() > 0)
                    {
                        isHasGroup = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingGroupUnique(isNull, groupFlag);
                    }
                    else
                    {
                        isHasGroup = isNull;
                    }

                    // Duplicates are reported by position and skipped entirely, including the log
                    // row.
                    if (isHasGroup.Any())
                    {
                        returnList.Add(
                            Lang.KH2(130418L, "【位置：【{0}】】已存在，无法新增", item.SeparatorPositions));
                        continue;
                    }
                    // An insert failure is recorded and the item is skipped, so no links or log
                    // are attached to another rule with the same fields.
                    if (_rulerSeparatorRuleSettingRepository.AddData(updateData) <= 0)
                    {
                        returnList.Add(Lang.KH2(130419L, "【位置：【{0}】】数据新增失败", item.SeparatorPositions));
                        continue;
                    }
                    // Re-queried to obtain the id of the newly inserted rule for the defect-group
                    // links.
                    var result = _rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingUnique(updateData);
                    if (result.Count() > 0)
                    {
                        // The defect-group link inserts for this item are grouped in one
                        // transaction.
                        _unitOfWork.BeginTran();
                        //批量绑定
                        foreach (var info in groupFlag)
                        {
                            var defectGroup = new Ruler_SeparatorRuleSetting_defect_group();
                            // The link uses the id of the last row returned by the lookup.
                            defectGroup.setting_id = result.LastOrDefault().id;
                            defectGroup.defect_group_id = info.defect_group_id;
                            defectGroup.defect_group_name = info.defect_group_name;
                            var flag = _rulerSeparatorRuleSettingRepository.InsertRuler_SeparatorRuleSetting_defect_group(defectGroup);
                            if (flag < 1)
                            {
                                returnList.Add(Lang.KH2(21122L, "【位置：【{0}】】不良类型数据绑定未找到档位", item.SeparatorPositions));
                                _unitOfWork.RollBackTran();
                                break;
                            }
                        }
                        _unitOfWork.CommitTran();
                    }
                    else
                    {
                        returnList.Add(Lang.KH2(21122L, "【位置：【{0}】】不良类型数据绑定未找到档位", item.SeparatorPositions));
                    }
                    // A log row is written for every item that was stored, whether or not its
                    // links were saved.
                    if (_rulerSeparatorRuleSettingRepository.AddLog(insertLog) <= 0)
                    {
                        returnList.Add("【位置：" + item.SeparatorPositions + "】日志数据新增失败");
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    _unitOfWork.RollBackTran();
                    returnList.Add(Lang.KH2(130420L, "【位置：【{0}】】数据新增异常", item.SeparatorPositions));
                }
            }

            // Messages are joined with commas; an empty string means every item was saved.
            return String.Join(",", returnList);
        }

        /// <summary>
        /// 分隔机分选规则删除
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteRulerSeparatorRuleSetting(DeleteSeparatorRuleSettingModel model)
        {
            // Materialized once so the emptiness check and the loop read the same ids.
            var itemList = model.IdList.ToList();

            // An empty id list is rejected before any query.
            if (!itemList.Any())
            {
                return Lang.KH2(132592L, "未选择数据");
            }
            List<string> returnList = new List<string>();
            foreach (var item in itemList)
            {
                try
                {
                    // Each id is checked separately; unknown ids are reported and skipped while
                    // the others are still deleted.
                    if (!_rulerSeparatorRuleSettingRepository.GetRulerSeparatorRuleSettingUnique(item).Any())
                    {
                        returnList.Add(
                            Lang.KH2(130421L, "【数据id：【{0}】】不存在", item.ToString()));
                        continue;
                    }

                    // A false result from the delete is reported with the id and the loop
                    // continues.
                    if (!_rulerSeparatorRuleSettingRepository.DeleteRulerSeparatorRuleSetting(item))
                    {
                        returnList.Add(
                            Lang.KH2(130422L, "【数据id：【{0}】】执行失败", item.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    returnList.Add(
                        Lang.KH2(130423L, "【数据id：【{0}】】执行异常", item.ToString()));
                }
            }

            // Messages are joined with commas; an empty string means every id was deleted.
            return string.Join(",", returnList);
        }

        #endregion

        #region 编码规则配置

        /// <summary>
        /// 新增规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddRule(AddRuleModel model)
        {
            string response = "";
            var valid = new AddRuleModelValidator().Validate(model);
            // Returns the first validation error before any database access.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // Rule codes are unique; an existing code blocks the add.
                if (_codeRuleRepository.GetRuleByCode(model.RuleCode).Any())
                {
                    return Lang.KH2(131768L, "规则已存在");
                }

                // New rules always start unlocked.
                var insertRule = new rule_CodeRuleConfig
                {
                    CodingRule_Code = model.RuleCode,
                    CodingRule_Describe = model.RuleDesc,
                    CodingRule_Type = model.RuleType,
                    CodingRule_Length = model.RuleLength,
                    StartingSerialNbr = model.StartingSerialNbr,
                    isLocking_Flag = false
                    
                };
                // 添加规则失败
                if (!_codeRuleRepository.AddRule(insertRule))
                {
                    return Lang.KH2(132362L, "新增失败");
                }
                // 复制规则
                if (model.CopyRuleCode.NotEmpty())
                {
                    // The sections of the rule named in CopyRuleCode are loaded and re-pointed at
                    // the new rule code, with their ids cleared to 0 before insertion.
                    var copyRuleCode = _codeSectionRepository.GetCodeSectionByCodeRule(model.CopyRuleCode);
                    copyRuleCode.ForEach(item =>
                    {
                        item.id = 0;
                        item.CodingRule_Code = model.RuleCode;
                    });
                    // The copy runs after the rule is saved and outside any transaction; its
                    // result is not checked, so the method reports success even when no section
                    // was copied.
                    _codeSectionRepository.AddList(copyRuleCode);
                }
                // Empty string: the rule was added, with or without copied sections.
                return "";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 编辑规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string EditRule(AddRuleModel model)
        {
            string response = "";
            var valid = new AddRuleModelValidator().Validate(model);
            // Uses the add validator because add and edit share the model type.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;
            try
            {
                // The rule must exist before it is edited.
                var checkRuleCode = _codeRuleRepository.GetRuleByCode(model.RuleCode);
                if (checkRuleCode.Count == 0)
                {
                    return Lang.KH2(131770L, "规则不存在");
                }

                // The edit entity is built with the same fields as a new rule, including
                // isLocking_Flag set to false.
                var editRule = new rule_CodeRuleConfig
                {
                    CodingRule_Code = model.RuleCode,
                    CodingRule_Describe = model.RuleDesc,
                    CodingRule_Type = model.RuleType,
                    CodingRule_Length = model.RuleLength,
                    StartingSerialNbr = model.StartingSerialNbr,
                    isLocking_Flag = false
                };
                // A false result from the repository is reported as an edit failure.
                if (!_codeRuleRepository.EditRule(editRule))
                {
                    return Lang.KH2(21111L, "编辑失败");
                }
                return "";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 锁定规则
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <returns></returns>
        public string LockRule(string ruleCode)
        {
            string response = "";
            // Null or empty codes are rejected before any query.
            if (string.IsNullOrEmpty(ruleCode))
            {
                return Lang.KH2(131769L, "请选择规则");
            }
            try
            {
                // The rule must exist before it is locked.
                if (!_codeRuleRepository.GetRuleByCode(ruleCode).Any())
                {
                    return Lang.KH2(131770L, "规则不存在");
                }

                // Returns the empty success string on true.
                return _codeRuleRepository.LockRule(ruleCode) ? "" : Lang.KH2(131771L, "锁定失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 解锁规则
        /// </summary>
        /// <param name="ruleCode"></param>
        /// <returns></returns>
        public string UnLockRule(string ruleCode)
        {
            string response = "";
            // Null or empty codes are rejected before any query.
            if (string.IsNullOrEmpty(ruleCode))
            {
                return Lang.KH2(131769L, "请选择规则");
            }
            try
            {
                if (!_codeRuleRepository.GetRuleByCode(ruleCode).Any())
                {
                    return Lang.KH2(131770L, "规则不存在");
                }
                // When Config.Profile equals "valbenex", the work-order and product usage checks
                // are skipped and the rule is unlocked directly.
                if (Config.Profile != "valbenex")
                {
                    // Work orders still using the rule block the unlock; their numbers are joined
                    // with commas, for example "WO1,WO2", into the message.
                    var workOrder = _workOrderInfoRepository.CheckCodeRule(ruleCode);
                    if (workOrder.Any())
                    {
                        var workOrderString = workOrder.Select(it => it.workorder).ToList();
                        var workOrderCode = String.Join(",", workOrderString);
                        return Lang.KH2(131772L, "【规则【{0}】】已被工单【{1}】使用", ruleCode, workOrderCode);
                    }

                    // Products still using the rule block the unlock in the same way, listing
                    // product codes.
                    var product = _cfgProductRepository.CheckCodeRule(ruleCode);
                    if (product.Any())
                    {
                        var productString = product.Select(it => it.product_code).ToList();
                        var productCode = String.Join(",", productString);
                        return Lang.KH2(131773L, "【规则【{0}】】已被产品【{1}】使用", ruleCode, productCode);
                    }
                }
                
                // Returns the empty success string on true.
                return _codeRuleRepository.UnLockRule(ruleCode) ? "" : Lang.KH2(131774L, "解锁失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 修改规则是否激活
        /// </summary>
        /// <param name="ruleCode">规则</param>
        /// <param name="flag">1为激活0为挂起</param>
        /// <returns></returns>
        public string ChangeRuleStatus(string ruleCode, long flag)
        {
            string response = "";
            // Null or empty codes are rejected before any query.
            if (string.IsNullOrEmpty(ruleCode))
            {
                return Lang.KH2(131769L, "请选择规则");
            }
            // Values above 3 are rejected; 0 and 1 pass, and 2 and 3 also pass but need the usage
            // checks below.
            if (flag > 3)
            {
                return Lang.KH2(131775L, "状态参数无效");
            }
            try
            {
                // The rule must exist; its first match is updated below.
                var ruleList = _codeRuleRepository.GetRuleByCode(ruleCode);
                if (!ruleList.Any())
                {
                    return Lang.KH2(131770L, "规则不存在");
                }

                // Flags 2 and 3 are refused while any work order or product still uses the rule; 0
                // and 1 skip these checks.
                if (flag == 2 || flag == 3)
                {
                    var workOrder = _workOrderInfoRepository.CheckCodeRule(ruleCode);
                    if (workOrder.Any())
                    {
                        var workOrderString = workOrder.Select(it => it.workorder).ToList();
                        var workOrderCode = String.Join(",", workOrderString);
                        return Lang.KH2(131776L, "【规则【{0}】】已被工单【{1}】使用，无法删除", ruleCode, workOrderCode);
                    }

                    var product = _cfgProductRepository.CheckCodeRule(ruleCode);
                    if (product.Any())
                    {
                        var productString = product.Select(it => it.product_code).ToList();
                        var productCode = String.Join(",", productString);
                        return Lang.KH2(131777L, "【规则【{0}】】已被产品【{1}】使用，无法删除", ruleCode, productCode);
                    }

                }
                // Only the first rule returned for the code is updated, with the new flag written
                // back through UpdateSingle.
                var ruleSingle = ruleList.First();
                ruleSingle.flag = flag;
                // Failure uses the delete-failure message for every flag value.
                return _codeRuleRepository.UpdateSingle(ruleSingle) ? "" : Lang.KH2(131747L,"删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 删除规则
        /// </summary>
        /// <param name="ruleCode">规则字符串</param>
        /// <returns></returns>
        public string DeleteRule(string ruleCode, string userName)
        {
            string response = "";
            // Null or empty codes are rejected before any query.
            if (string.IsNullOrEmpty(ruleCode))
            {
                return Lang.KH2(131769L, "请选择规则");
            }
            try
            {
                // The rule must exist before usage is checked.
                if (!_codeRuleRepository.GetRuleByCode(ruleCode).Any())
                {
                    return Lang.KH2(131770L, "规则不存在");
                }

                // Work orders still using the rule block deletion; their numbers are listed in the
                // message.
                var workOrder = _workOrderInfoRepository.CheckCodeRule(ruleCode);
                if (workOrder.Any())
                {
                    var workOrderString = workOrder.Select(it => it.workorder).ToList();
                    var workOrderCode = String.Join(",", workOrderString);
                    return Lang.KH2(131776L, "【规则【{0}】】已被工单【{1}】使用，无法删除", ruleCode, workOrderCode);
                }

                // Products still using the rule block deletion; their codes are listed in the
                // message.
                var product = _cfgProductRepository.CheckCodeRule(ruleCode);
                if (product.Any())
                {
                    var productString = product.Select(it => it.product_code).ToList();
                    var productCode = String.Join(",", productString);
                    return Lang.KH2(131777L, "【规则【{0}】】已被产品【{1}】使用，无法删除", ruleCode, productCode);
                }

                // The rule row is removed first; its details and the deletion log follow only if
                // this delete succeeded.
                var resFlag = _codeRuleRepository.Delete(x => x.CodingRule_Code == ruleCode);
                if (resFlag)
                {
                    // If the rule row is gone but the detail delete fails, the method returns a
                    // detail-failure message without writing the log.
                    if (!_codeRuleRepository.DeleteRuleDetail(ruleCode))
                        return "编码规则明细删除失败";
                    // The log row records the rule code, the user passed in and the server local
                    // time passed through Lucid.
                    var delete_Rule_log = new delete_Rule_log
                    {
                        CodingRule = ruleCode,
                        username = userName,
                        delete_time = DateTime.Now.Lucid(true, true, true, false),

                    };
                    // A zero result from the log insert is reported after the rule and its details
                    // are already deleted.
                    if (_codeRuleRepository.Inserlogtable(delete_Rule_log) == 0)
                        return "删除日志保存失败";
                } 
                // resFlag decides the final message when the detail delete and the log both
                // succeeded or the rule delete failed.
                return resFlag ? "" : Lang.KH2(131747L, "删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// 编辑规则码段
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateRuleSection(UpdateRuleSectionModel model)
        {
            string response = "";
            var valid = new UpdateRuleSectionModelValidator().Validate(model);
            // Returns the first validation error before the section list is read.
            if (!valid.IsValid) return valid.Errors[0].ErrorMessage;

            // Materialized once for the emptiness check, the length sum and the insert loop.
            var list = model.SectionCode.ToList();
            if (!list.Any())
            {
                return Lang.KH2(131778L, "未选择规则");
            }
            try

            {
                // The rule must exist before its sections are replaced.
                var ruleInfo = _codeRuleRepository.GetRuleByCode(model.RuleCode);
                if (!ruleInfo.Any())
                {
                    return Lang.KH2(131779L, "编码规则不存在");
                }

                var rule = ruleInfo.FirstOrDefault();
                // Locked rules cannot have their sections changed.
                if (rule.isLocking_Flag)
                {
                    return Lang.KH2(131780L, "编码规则已锁定，无法修改");
                }
                var ruleLength = rule.CodingRule_Length;
                // The section lengths must fit into the rule length: a rule of length 20 accepts
                // sections of 8+6+4=18 but rejects 8+6+8=22. A shorter total is allowed.
                var sectionLength = list.Sum(it => it.SectionCodeLength);

                if (ruleLength < sectionLength)
                {
                    return Lang.KH2(131781L, "规则长度不匹配");
                }
                // The transaction starts only after the read-only checks, so early returns above
                // leave nothing open.
                _unitOfWork.BeginTran();
                // The rule's existing sections are replaced as a whole: they are deleted here and
                // the submitted list inserted below.
                var ruleCodeList = _codeSectionRepository.GetCodeSectionByCodeRule(model.RuleCode);
                if (ruleCodeList.Any())
                {
                    // The delete is attempted only when sections exist, so an empty rule never
                    // produces a delete failure.
                    if (!_codeSectionRepository.DeleteSection(model.RuleCode))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131782L, "修改前，执行删除失败");
                    }
                }

                foreach (var info in list)
                {
                    // Each section is validated inside the transaction; an invalid section rolls
                    // back, so the old sections survive.
                    var validInfo = new SectionCodeModelValidator().Validate(info);
                    if (!validInfo.IsValid)
                    {
                        _unitOfWork.RollBackTran();
                        return validInfo.Errors[0].ErrorMessage;
                    }
                    // SectionCodeChange is an integer flag: only 1 becomes true and any other
                    // value false.
                    var insertData = new rule_CodeSectionConfig
                    {
                        CodingRule_Code = model.RuleCode,
                        CodeSection_Code = info.SectionCode,
                        CodeSection_Decs = info.SectionDesc,
                        remark = info.Remark,
                        CodeSection_Lenght = info.SectionCodeLength,
                        CodeSection_Change = info.SectionCodeChange == 1,
                        CodeSection_Seq = info.SectionCodeSeq,
                        CodeCategory = info.CodeAttributes,
                        startfrom = info.startfrom,
                        Sqlstring = info.codeSqlString,
                        Message = info.Message,
                        operation = info.operation,
                        replace = info.replace

                };
                    // A single failed insert rolls back the delete and every insert before it.
                    if (!_codeSectionRepository.AddSection(insertData))
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131783L, "执行插入失败");
                    }
                }

                // Commit only after every section is inserted; the empty response then means
                // success.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Rollback on exception restores the previous sections.
                _unitOfWork.RollBackTran();
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }

        /// <summary>
        /// Returns process codes matching the given code; an exception yields an empty list.
        /// </summary>
        public List<object> GetProcessCode(string code)
        {
            List<object> dataList = new List<object>();
            try
            {
                dataList = _configWorkStationRepository.GetProcessCode(code);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return dataList;
        }

        #endregion

        #region 站点释放

        /// <summary>
        /// 站点释放
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public string ReleaseWorkstation(string wksId)
        {
            string response = "";
            try
            {
                // QuerySingle yields null when the station has no idle-binding row.
                config_workstation_idle workWstation = _configWorkstationIdleRepository.QuerySingle(x => x.wks_id == wksId);
                if (workWstation == null)
                {
                    return Lang.KH2(131784L, "机台绑定不存在");
                }
                // Releasing clears the bound user name from the row.
                workWstation.username = null;
                // The released state is stored as idle_flag 1.
                workWstation.idle_flag = 1;//1代表释放
                // The whole row is written back with the user cleared and the flag set.
                return _configWorkstationIdleRepository.UpdateSingle(workWstation) ? "" : Lang.KH2(131785L, "释放失败");

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                response = Lang.KH2(130666L, "执行异常");
            }
            return response;
        }
        #endregion

        #region 网络扫码枪

        /// <summary>
        /// Returns the repository's array directly, with no exception handling.
        /// </summary>
        public ConfigNetScanner[] ListNetScanner()
        {
            // Passes straight through to the repository.
            return this._configNetScanner.List();
        }
        /// <summary>
        /// 添加网络扫码枪
        /// </summary>
        public string AddNetScanner(ConfigNetScanner record = null) => _configNetScanner.Add(record);
        
        /// <summary>
        /// Looks up one scanner by key; the repository decides what a missing key returns.
        /// </summary>
        public ConfigNetScanner GetNetScanner(string key) => _configNetScanner.Get(key);
        
        /// <summary>
        /// 删除网络扫码枪
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string DeleteNetScanner(string key) => _configNetScanner.SetFlag(key, (long)2);

        /// <summary>
        /// The repository's message string is returned unchanged.
        /// </summary>
        public string UpdateNetScanner(ConfigNetScanner record) => _configNetScanner.Update(record);

        #endregion

        #region 设备通讯PLC设置
        /// <summary>
        /// 列出通讯PLC设备
        /// </summary>
        public config_workstation_plc[] ListPlcSettings()
        {
            // Returns the repository's array directly, with no exception handling.
            return this._configPlcSettings.List();
        }
        /// <summary>
        /// 添加通讯PLC设备
        /// </summary>
        public string AddPlcSetting(config_workstation_plc record = null) => _configPlcSettings.Add(record);
        /// <summary>
        /// 按ID取出通讯PLC设备
        /// </summary>
        public config_workstation_plc GetPlcSetting(string key) => _configPlcSettings.Get(key);
        /// <summary>
        /// 删除通讯PLC设备
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string DeletePlcSetting(string key) => _configPlcSettings.SetFlag(key, (long)2);

        /// <summary>
        /// The repository's message string is returned unchanged.
        /// </summary>
        public string UpdatePlcSetting(config_workstation_plc record) => _configPlcSettings.Update(record);

        #endregion

        #region 不良工序关联设置
        /// <summary>
        /// 更新工序不良管理操作
        /// </summary>
        /// <param name="defect_type_id"></param>
        /// <param name="processcode"></param>
        /// <returns></returns>
        public List<config_defect_process> GetProcessDefect(int defect_type_id,string processcode)
        {
            // Finds the first link row for the defect type and process code, which decides between
            // toggling an existing row and creating a new one.
            var defectProcess = _configDefectProcessRepository.QueryList(s => s.defect_type_id == defect_type_id && s.process_code == processcode).FirstOrDefault();
            if (defectProcess!=null)
            {
                // Toggles the link state: flag 1 becomes 2 and flag 2 becomes 1; any other stored
                // value becomes 0. So an active link (1) leaves the returned list after the call
                // and a disabled one (2) rejoins it.
                int ProcessFlag = (int)(defectProcess.flag == 1 ? 2 : defectProcess.flag == 2 ? 1 : 0);
                // The flag is written back with raw SQL; the process code is escaped with SqlText
                // and the integer defect type id is interpolated as a number.
                var upSql = $@"UPDATE config_defect_process set flag ={ProcessFlag} where defect_type_id = {defect_type_id} and process_code='{SqlText(processcode)}';";
                _configDefectProcessRepository.ExecuteSql(upSql);
                // After the toggle, returns every link of the process whose flag is 1, which is
                // the process's active defect list.
                return _configDefectProcessRepository.QueryList(s => s.process_code == processcode && s.flag == 1);
            }
            else
            {
                // A pair with no row yet is created active with flag 1, so it appears in the
                // returned list straight away.
                var configDefectProcess = new config_defect_process();
                configDefectProcess.defect_type_id = defect_type_id;
                configDefectProcess.process_code = processcode;
                configDefectProcess.flag = 1;
                // The result of Add is not checked before the list is read back.
                _configDefectProcessRepository.Add(configDefectProcess);
                return _configDefectProcessRepository.QueryList(s => s.process_code == processcode && s.flag == 1);
            }
        }
        /// <summary>
        /// 查询工序不良
        /// </summary>
        /// <param name="processcode"></param>
        /// <returns></returns>
        public List<config_defect_process> GetProcessDefect(string processcode) => _configDefectProcessRepository.QueryList(s => s.process_code == processcode).ToList();
        #endregion

        #region 温度档位设置
        /// <summary>
        /// 根据工单获取温度等级和档位
        /// </summary>
        /// <returns></returns>
        public List<object> GetTempGradeGear(string workOrder)
        {
            List<object> response = new List<object>();
            try
            {
                // Returns temperature grades and gears for the work order; an exception yields an
                // empty list.
                response = _normalGearRepository.GetTempGradeGear(workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }
        #endregion

        #region 放置位置列表设置

        /// <summary>
        /// Lists the separator positions of one line; an exception yields an empty list.
        /// </summary>
        public List<object> ListSeparatorPosition(string line_id)
        {
            List<object> response = new List<object>();
            try
            {
                // The query lives in the workstation repository.
                response = _configWorkStationRepository.ListSeparatorPosition(line_id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }
        /// <summary>
        /// Lists serial entries at one separator position filtered by line, serial and position; an
        /// exception yields an empty list.
        /// </summary>
        public List<object> ListSeparatorPositionSerial(string line_id, string serial_nbr, string position)
        {
            List<object> response = new List<object>();
            try
            {
                // The three filters are passed to the repository unchanged.
                response = _configWorkStationRepository.ListSeparatorPositionSerial(line_id, serial_nbr, position);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return response;
        }

        /// <summary>
        /// Deletes one serial entry from a separator position.
        /// </summary>
        public string DeleteSeparatorPositionSerial(string id)
        {
            try
            {
                bool isRes = _configWorkStationRepository.DeleteSeparatorPositionSerial(id);
                if (!isRes)
                {
                    return "删除失败";
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and reported as a failed delete.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return "删除失败";
            }
            return "";
        }
        /// <summary>
        /// Sets the full quantity of one separator position.
        /// </summary>
        public string UpdateSeparatorPosition(string separator_position_id, int full_qty)
        {
            try
            {
                bool isRes = _configWorkStationRepository.UpdateSeparatorPosition(separator_position_id, full_qty);
                if (!isRes)
                {
                    return "更新失败";
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and reported as a failed update.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return "更新失败";
            }
            return "";
        }

        /// <summary>
        /// Passes the serial number and station id straight to the repository and returns its
        /// result object, with no validation or exception handling.
        /// </summary>
        public laminat_dividing_line_result SaveDividing(string serial_nbr, string wks_id)
        {
            return _configWorkStationRepository.SaveDividing(serial_nbr, wks_id);
        }

        #endregion
    }
}
