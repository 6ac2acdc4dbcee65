using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.Auth;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.ViewModel;
using FluentValidation;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPack;

namespace WebMes_L8.Application.Services.Service.System
{
    /// <summary>
    /// 系统设置(包括System配置)
    /// </summary>
    public partial class SystemSettingService : ISystemSettingService
    {
        private readonly ILogger<SystemSettingService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMaterialBindStationRepository _materialBindStationRepository;
        private readonly IDfSourceRepository _dfSourceRepository;
        private readonly IConfigDefectGroupRepository _configDefectGroupRepository;
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;
        private readonly IProcessGroupRepository _processGroupRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly IWorkOrderRepository _workOrderRepository;

        private readonly ICfgTimeCnstrntByWoRepository _cfgTimeCnstrntByWoRepository;
        private readonly ICfgTimeCnstrntByWksTypeRepository _cfgTimeCnstrntByWksTypeRepository;
        private readonly IConfigFinalGradeRepository _configFinalGradeRepository;
        private readonly IConfigMarkLabelsRepository _configMarkLabelsRepository;
        private readonly IMiscellaneousRepository _miscellaneousRepository;
        private readonly IConfigElGradeMappingRepository _configElGradeMappingRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;
        private readonly IDfEquipmentParamRepository _dfEquipmentParamRepository;
        private readonly IDfShiftTypeRepository _dfShiftTypeRepository;
        private readonly IDfUserRepository _dfUserRepository;
        private readonly ISeparatorLineRepository _separatorLineRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IConfigPowerCurrentRepository _configPowerCurrentRepository;
        private readonly IConfigPowerRepository _configPowerRepository;
        private readonly ISeparatorPositionsRepository _separatorPositionsRepository;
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
        private readonly IConfigLaminatBranchingRepository _configLaminatBranching;
        private readonly IPackPalletsRepository _packPalletsRepository;
        private readonly IConfigWorkstationIdleRepository _configWorkstationIdleRepository;
        private readonly IConfigNetScannerRepository _configNetScanner;
        private readonly IConfigPlcSettingsRepository _configPlcSettings;
        private readonly IConfigDefectProcessRepository _configDefectProcessRepository;
        private readonly INormalGearRepository _normalGearRepository;
        public SystemSettingService(ILogger<SystemSettingService> logger
            , IUnitOfWork unitOfWork
            , IMaterialBindStationRepository materialBindStationRepository            
            , IDfSourceRepository dfSourceRepository
            , IConfigDefectGroupRepository configDefectGroupRepository
            , IConfigDefectTypeRepository configDefectTypeRepository
            , IProcessGroupRepository processGroupRepository
            , ICfgProcessRepository cfgProcessRepository
            , IWorkOrderRepository workOrderRepository
            , ICfgTimeCnstrntByWoRepository cfgTimeCnstrntByWoRepository
            , ICfgTimeCnstrntByWksTypeRepository cfgTimeCnstrntByWksTypeRepository
            , IConfigFinalGradeRepository configFinalGradeRepository
            , IConfigMarkLabelsRepository configMarkLabelsRepository
            , IMiscellaneousRepository miscellaneousRepository
            , IConfigElGradeMappingRepository configElGradeMappingRepository
            , IConfigWorkStationRepository configWorkStationRepository
            , IDfEquipmentParamRepository dfEquipmentParamRepository
            , IDfShiftTypeRepository dfShiftTypeRepository
            , IDfUserRepository dfUserRepository
            , ISeparatorLineRepository separatorLineRepository
            , IAssemblyStatusRepository assemblyStatusRepository
            , IConfigPowerCurrentRepository configPowerCurrentRepository
            , IConfigPowerRepository configPowerRepository
            , ISeparatorPositionsRepository separatorPositionsRepository
            , IRulerSeparatorRuleSettingRepository rulerSeparatorRuleSettingRepository
            , ICodeRuleRepository codeRuleRepository
            , ICodeSectionRepository codeSectionRepository
            , IWorkOrderInfoRepository workOrderInfoRepository
            , ICfgProductRepository cfgProductRepository
            , IPartTypeRepository partTypeRepository
            , ICustomerRepository customerRepository
            , ITraceComponnetLotRepository traceComponnetLotRepository
            , ITraceWorkstationVisitRepository traceWorkstationVisitRepository
            , ITraceWorkstationLaminateAutoRepository traceWorkstationLaminateAutoRepository
            , ITraceComponnetEqpparaRepository traceComponnetEqpparaRepository
            , IQcVisitRepository qcVisitRepository
            , IDefectRepository defectRepository
            , IConfigWksAttributeRepository configWksAttributeRepository
            , IConfigWorkstationIdleRepository configWorkstationIdleRepository
            , IConfigLaminatBranchingRepository configLaminatBranching
            , IConfigPackRuleRepository configPackRuleRepository
            , IPackPalletsRepository packPalletsRepository
            , IConfigNetScannerRepository configNetScanner
            , IConfigPlcSettingsRepository configPlcSettingsRepository
            , IConfigDefectProcessRepository configDefectProcessRepository
            , INormalGearRepository normalGearRepository
            )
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



        #region 物料绑定工站设置

        /// <summary>
        /// 获取物料绑定工站数据集合
        /// </summary>
        /// <returns></returns>
        public List<object> GetDataList()
        {
            List<object> list = new List<object>();
            list = _materialBindStationRepository.GetDataList();
            return list;
        }

        /// <summary>
        /// 新增物料绑定工站配置
        /// </summary>
        /// <returns></returns>
        public string AddMaterialBindStation(AddMaterialBindStationModel model)
        {
            // An empty string means success; every failure path returns a localized message
            // instead.
            string result = "";
            var validator = new AddMaterialBindStationModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {

                // A material may be bound to only one process; any existing binding for the part
                // type blocks the insert. The check and the insert are separate calls with no
                // transaction around them.
                var bind = _materialBindStationRepository.GetMaterialBindStation(model.PartTypeCode);
                if (bind.Any())
                {
                    return Lang.KH2(131715L, "该材料已配置，无法新增");
                }

                var materialBindStation = new MaterialBindStation
                {
                    ProcessCode = model.ProcessCode,
                    PartTypeCode = model.PartTypeCode,
                    CreateUser = model.CreateUser,
                    CreateTime = DateTime.Now
                };
                int flag = _materialBindStationRepository.AddMaterialBindStation(materialBindStation);
                // A non-positive return from the insert is treated as failure; a positive one
                // leaves the result empty, which callers read as success.
                if (flag <= 0)
                {
                    return Lang.KH2(132572L, "新增配置失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 删除物料绑定工站配置
        /// </summary>
        /// <param name="id">主键id</param>
        public string DeleteMaterialBindStation(int id)
        {
            string result = "";
            // Zero or negative ids are rejected before a transaction is opened.
            if (id <= 0)
            {
                return Lang.KH2(131717L, "选择错误");
            }
            try
            {
                // The delete runs inside a transaction so a failed delete or an exception is
                // rolled back rather than left partly applied.
                _unitOfWork.BeginTran();
                if (!_materialBindStationRepository.DeleteMaterialBindStation(id))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131747L, "删除失败");
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
                // Rollback runs after logging; the exception is not rethrown, so the caller only
                // sees the generic message.
                _unitOfWork.RollBackTran();
            }

            return result;
        }
        #endregion
        #region 数据来源
        /// <summary>
        /// 更新数据状态
        /// </summary>
        /// <returns></returns>
        public string UpdateSourceFlag(UpdateSourceModel model)
        {
            string result = "";
            var validator = new UpdateSourceModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {
                // The update goes ahead only if a record with this id exists; an empty result
                // stops it with a not-found message.
                var bind = _dfSourceRepository.GetSourceById(model.Id);
                if (!bind.Any())
                {
                    return Lang.KH2(132573L, "数据不存在，无法执行更新");
                }

                bool res = _dfSourceRepository.UpdateSourceFlag(model);
                if (!res)
                {
                    return Lang.KH2(132574L, "执行更新失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }

            return result;
        }

        /// <summary>
        /// 获取数据列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetSourceList(GetSourceModel model)
        {
            List<object> list = new List<object>();
            try
            {
                // On an exception the error is logged and an empty list is returned, so callers
                // cannot tell a failure from no data.
                list = _dfSourceRepository.GetSourceListBySql(model);

               
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }

            return list;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <returns></returns>
        public string DeleteSource(DeleteSourceModel model)
        {
            string result = "";
            var validator = new DeleteSourceModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {
                // The group name picks which tables are checked for use of the option before it
                // may be deleted; each check returns on the first hit, so the delete below only
                // runs when no listed table uses the value.
                switch (model.GroupName)
                {
                    // These product attributes can be referenced by both products and work orders,
                    // so both are checked, products first; the message reports whichever is found
                    // first.
                    case "BUSBAR":
                    case "CRYS_TYPE":
                    case "MOD_SIZE":
                    case "CELL_QTY":
                    case "CELL_COLOR":
                    case "FEATURE_CODE":
                    case "PROCESS_TYPE":
                        var pro = _cfgProductRepository.CheckOption(model);
                        if (pro.Any())
                        {
                            return Lang.KH2(132575L, "【{0}】已被产品使用", model.SourceDesc);
                        }

                        var wo = _workOrderRepository.CheckOption(model);
                        if (wo.Any())
                        {
                            return Lang.KH2(132576L, "【{0}】已被工单使用", model.SourceDesc);
                        }
                        break;
                    // Units of measure are matched against material types by the raw source value
                    // rather than the whole model.
                    case "MAT_UOM":
                        var part = _partTypeRepository.CheckUom(model.SourceValue);
                        if (part.Any())
                        {
                            return Lang.KH2(132577L, "【{0}】已被材料使用", model.SourceDesc);
                        }
                        break;
                    // A customer option is checked against customers, work order info and work
                    // orders in turn; all three must be clear before deletion.
                    case "OEMCustomer":
                        var cus = _customerRepository.GetOptionCheck(model.SourceValue);
                        if (cus.Any())
                        {
                            return Lang.KH2(132578L, "【{0}】已被客户使用", model.SourceDesc);
                        }
                        var workOrderInfo = _workOrderInfoRepository.GetOptionCheck(model.SourceValue);
                        if (workOrderInfo.Any())
                        {
                            return Lang.KH2(132579L, "【{0}】已被工单Info使用", model.SourceDesc);
                        }
                        var wo1 = _workOrderRepository.CheckOption(model);
                        if (wo1.Any())
                        {
                            return Lang.KH2(132576L, "【{0}】已被工单使用", model.SourceDesc);
                        }
                        break;
                    // These options are only checked against work orders.
                    case "CELL_TYPE":
                    case "MOD_COLOR":
                    case "MOD_TYPE":
                    case "JBoxCode":
                    case "SALE_ORDER":
                    case "CustomerCode":
                    case "PackboxType":
                    case "NotacoriaCode":
                    case "Cell_Craft_Code":
                    case "RS-AL_Thickness":
                        var wo2 = _workOrderRepository.CheckOption(model);
                        if (wo2.Any())
                        {
                            return Lang.KH2(132576L, "【{0}】已被工单使用", model.SourceDesc);
                        }
                        break;
                    // Departments are checked against users by source value.
                    case "Department":
                        var userInfo = _dfUserRepository.CheckOption(model.SourceValue);
                        if (userInfo.Any())
                        {
                            return Lang.KH2(132580L, "【{0}】已被用户使用", model.SourceDesc);
                        }
                        break;
                    // Both grade groups are checked against assembly status records.
                    case "EL_GRADE":
                    case "EX_GRADE":
                        var assStas = _assemblyStatusRepository.CheckOption(model);
                        if (assStas.Any())
                        {
                            return Lang.KH2(132581L, "【{0}】已被生码使用", model.SourceDesc);
                        }
                        break;
                    // These groups are refused outright, whether or not the value is in use.
                    case "CELL_SIZE":
                    case "HuiLiu_Type":
                    case "HuLian_Type":
                    case "Solder_Type":
                    case "Principal_Material":
                        return Lang.KH2(132582L, "删除功能暂未开放");
                    // Any group not listed here is deleted without a usage check.
                    default:
                        break;
                }
                // Only a single id is passed, although the repository accepts an array.
                bool res = _dfSourceRepository.DelOption(new int[] { model.SourceId});
                if (!res)
                {
                    // This message is returned as a literal string, not through Lang.KH2, so it is
                    // not localized.
                    return  "删除失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }

            return result;
        }


        #endregion
        #region 缺陷大类
        /// <summary>
        /// 获取缺陷大类列表
        /// </summary>
        /// <returns></returns>
        public List<config_defect_group> GetDefectGroupList()
        {
            List<config_defect_group> list = new List<config_defect_group>();
            try
            {
                // A failed read is logged and an empty list is returned instead of throwing.
                list = _configDefectGroupRepository.GetDefectGroupList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

        /// <summary>
        /// 新增缺陷大类
        /// </summary>
        /// <returns></returns>
        public string AddDefectGroup(AddDefectGroupModel model,out int id)
        {
            string result = "";
            // The out id is zeroed first so that it stays 0 on a validation failure or an
            // exception.
            id = 0;
            var validator = new AddDefectGroupModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {
                // New groups always start active.
                var addData = new config_defect_group() { active_flag = 1, defect_group_desc = model.Desc, defect_group_name = model.Name };
                id = _configDefectGroupRepository.AddDefectGroup(addData);
                // The repository returns the new key; a value of zero or less means the insert
                // failed and is reported as such.
                if (id <= 0)
                {
                    return Lang.KH2(130605L, "新增失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }
        /// <summary>
        /// 更新缺陷大类
        /// </summary>
        /// <returns></returns>
        public string UpdateDefectGroup(UpdateDefectGroupModel model)
        {
            string result = "";
            var validator = new UpdateDefectGroupModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {
                var falg = _configDefectGroupRepository.UpdateDefectGroup(model);
                if (!falg)
                {
                    return Lang.KH2(130753L, "更新失败");
                }
                
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }


        /// <summary>
        /// 停用启用缺陷大类
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string ChangeDefectGroup(ChangeDefectTypeModel model)
        {
            // This method has no validation and no try/catch, so a repository exception reaches
            // the caller.
            var falg = _configDefectGroupRepository.ChangeDefectGroup(model);
            if (!falg)
            {
                return Lang.KH2(130753L, "更新失败");
            }

            return "";
        }

        #endregion
        #region 缺陷小类
        /// <summary>
        /// 获取缺陷小类列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetDefectTypeList(int groupId)
        {
            List<object> list = new List<object>();
            list = _configDefectTypeRepository.GetDefectTypeList(groupId);
            return list;
        }
        /// <summary>
        /// 获取缺陷小类列表,有缺陷大类信息
        /// </summary>
        /// <returns></returns>
        public List<config_defect_type> GetDefectTypeList()
        {
            return _configDefectTypeRepository.GetDefectTypeList();
        }
        /// <summary>
        /// 新增缺陷小类
        /// </summary>
        /// <returns></returns>
        public string AddDefectType(AddDefectTypeModel model, out int id)
        {
            string result = "";
            id = 0;
            var validator = new AddDefectTypeModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            // Type codes must be unique across all groups, while descriptions only need to be
            // unique within one group. Both lookups run outside the try block, so an exception
            // here is not logged.
            var repoName = _configDefectTypeRepository.QueryList(x => x.defect_type_name == model.Name);
            var repoDesc = _configDefectTypeRepository.QueryList(x => x.defect_type_desc == model.Desc && x.defect_group_id == model.GroupId);
            // The code check comes before the description check, so a duplicate code is reported
            // even when the description is also a duplicate.
            if (repoName.Count != 0)
            {
                return Lang.KH2(131729L, "相同小类代码的数据已存在，无法重复添加");
            }
            if (repoDesc.Count != 0)
            {
                return Lang.KH2(20983L, "相同小类不良描述的数据已存在，无法重复添加");
            }
            try
            {
                // New types start active and with need_ChangeCell_flag set to true.
                var addData = new config_defect_type() { active_flag = 1, defect_type_desc = model.Desc, defect_type_name = model.Name, defect_group_id = model.GroupId,need_ChangeCell_flag=true };
                id = _configDefectTypeRepository.AddDefectType(addData);
                // As for groups, an id of zero or less means the insert failed; id then holds that
                // value rather than 0.
                if (id <= 0)
                {
                    return Lang.KH2(130605L, "新增失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }
        #endregion
    }
}
