/*
 * Stores a work order's grading ranges and packing check conditions. Each write method returns an
 * empty string on success and a message string on any refusal or failure, so callers can show the
 * text as is. Grading rows are NormalGear records read and written through the gear repository. An
 * add is validated, checked for an exact duplicate, then checked for overlap against rows of the
 * same type and parent before it is inserted. Deleting a power range runs inside a unit-of-work
 * transaction, so the current ranges filed under that gear are removed with it or nothing is
 * removed. Packing conditions are one row per work order, updated when present and inserted
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public class WorkOrderSettingService : IWorkOrderSettingService
    {
        private readonly ILogger<WorkOrderSettingService> _logger;
        /// <summary>
        /// Shared transaction scope: DeleteSettingData begins it, then commits or rolls it back
        /// around the gear deletes.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly INormalGearRepository _normalGearRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWoPackConditionRepository _woPackConditionRepository;
        private readonly ICodeSectionRepository _codeSectionRepository;
        private readonly IProductAuthorizedStateRepository _productAuthorizedStateRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IConfigTransferWORepository _configTransferWORepository;
        private readonly ICodeRuleRepository _codeRuleRepository;
        private readonly IRuleCreateNewWorkOrderRepository _ruleCreateNewWorkOrderRepository;
        private readonly IDfSourceRepository _dfSourceRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        public WorkOrderSettingService(ILogger<WorkOrderSettingService> logger, IUnitOfWork unitOfWork,
            INormalGearRepository normalGearRepository,
            IAssemblyStatusRepository assemblyStatusRepository,
            IWoPackConditionRepository woPackConditionRepository,
            ICodeSectionRepository codeSectionRepository,
            IProductAuthorizedStateRepository productAuthorizedStateRepository,
            IWorkOrderRepository workOrderRepository,
            IConfigTransferWORepository configTransferWORepository,
            ICodeRuleRepository codeRuleRepository,
            IRuleCreateNewWorkOrderRepository ruleCreateNewWorkOrderRepository,
            IDfSourceRepository dfSourceRepository,
            IWorkOrderInfoRepository workOrderInfoRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _normalGearRepository = normalGearRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
            _woPackConditionRepository = woPackConditionRepository;
            _codeSectionRepository = codeSectionRepository;
            _productAuthorizedStateRepository = productAuthorizedStateRepository;
            _workOrderRepository = workOrderRepository;
            _configTransferWORepository = configTransferWORepository;
            _codeRuleRepository = codeRuleRepository;
            _ruleCreateNewWorkOrderRepository = ruleCreateNewWorkOrderRepository;
            _dfSourceRepository = dfSourceRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
        }

        /// <summary>
        /// Lists gear rows for one work order filtered by type. Any repository exception is logged
        /// and an empty list is returned, so an empty result does not tell "no rows" from "failed".
        /// </summary>
        public List<object> GetSettingData(GetWoSettingModel model)
        {
            List<object> result = new List<object>();

            try
            {
                result = _normalGearRepository.GetNormalGearList(model.WorkOrder,model.Type);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Lists gear rows of every type for the work order. Errors likewise give an empty list.
        /// </summary>
        public List<object> GetSettingData(string workOrder)
        {
            List<object> result = new List<object>();

            try
            {
                result = _normalGearRepository.GetNormalGearList(workOrder);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Adds one grading range and returns "" on success, otherwise the first message that
        /// stopped it.
        /// </summary>
        public string AddSettingData(AddWoSettingModel model)
        {
            string result = "";

            // Validation runs before anything else and only its first error is returned, so a
            // model with several problems shows them one per call.
            AddWoSettingModelValidator addWoSettingModelValidator = new AddWoSettingModelValidator();
            ValidationResult validationResults = addWoSettingModelValidator.Validate(model);
            if (!validationResults.IsValid)
            {
                return validationResults.Errors[0].ErrorMessage;
            }

            // Current ranges sit under a parent value held in ManagerData, so they must carry one.
            // Other types may leave it empty.
            if (model.Type == "NormalCurrentGear")
            {
                if (string.IsNullOrEmpty(model.ManagerData))
                {
                    return Lang.KH2(131925L, "上级参数不能为空");
                }
            }
            
            try
            {
                // An existing row with the same work order, type, gear and parent rejects the add
                // before any overlap test runs.
                if (_normalGearRepository.GetCheckSingle(model.WorkOrder, model.Type, model.Gear,model.ManagerData).Any())
                {
                    return  Lang.KH2(131926L, "此配置已存在，无法新增");
                }

                // Overlap is checked only for these four types. Any other type goes straight to
                // insert.
                if (model.Type == "NormalPowerGear" || model.Type == "NormalCurrentGear" || model.Type == "FallPowerGear" || model.Type == "FallCurrentGear")
                {
                    List<NormalGear> normalGearForCheck = _normalGearRepository.GetNormalGearForCheck(model.WorkOrder, model.Type);
                    foreach (NormalGear normalGear in normalGearForCheck)
                    {
                        // Two ranges clash only when they share the same parent and overlap under
                        // strict bounds, so ranges that just touch are allowed. Existing 400–405
                        // against new 405–410 gives 400 < 410 true but 405 > 405 false, so it is
                        // accepted, while new 404–410 is refused. decimal.Parse throws on text
                        // that is not a number, and the catch below turns that into the generic
                        // exception message.
                        if (normalGear.ManagerData == model.ManagerData && normalGear.Min < decimal.Parse(model.Max) && normalGear.Max > decimal.Parse(model.Min))
                        {
                            return Lang.KH2(131927L, "设置有交叉，无法新增");
                        }
                    }
                }

                // Min and Max are parsed again here, and CreateTime takes the server's local
                // clock.
                NormalGear normalGear2 = new NormalGear
                {
                    WorkOrder = model.WorkOrder,
                    Gear = model.Gear,
                    Min = decimal.Parse(model.Min),
                    Max = decimal.Parse(model.Max),
                    OptionId = model.OptionId,
                    Type = model.Type,
                    CreateTime = DateTime.Now,
                    CreateUser = model.UserName,
                    ManagerId = 0,
                    ManagerData = model.ManagerData,
                    FixedPackString = model.FixedPackString,
                };
                // An insert count of zero or less is treated as failure.
                if (_normalGearRepository.AddNormalGear(normalGear2) <= 0)
                {
                    return Lang.KH2(130605L, "新增失败");
                }
            }
            catch (Exception e)
            {
                // Any exception, parse errors included, is logged and reported as the generic
                // exception message instead of being rethrown.
                _logger.LogError(e, e.Message + "--" + e.StackTrace); 
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// Deletes one range by Id. For a power type it also removes the matching current ranges
        /// for the same work order and gear, all in one transaction.
        /// </summary>
        public string DeleteSettingData(DelWoSettingModel model)
        {
            string result = "";

            DelWoSettingModelValidator delWoSettingModelValidator = new DelWoSettingModelValidator();
            ValidationResult validationResults = delWoSettingModelValidator.Validate(model);
            if (!validationResults.IsValid)
            {
                return validationResults.Errors[0].ErrorMessage;
            }

            
            try
            {
                _unitOfWork.BeginTran();
                // The row is read before it is deleted so that its WorkOrder and Gear can locate
                // the dependent current ranges afterwards.
                List<NormalGear> normalGearById = _normalGearRepository.GetNormalGearById(model.Id);
                if(!normalGearById.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131928L, "此配置不存在，无法删除");
                }
                NormalGear normalGear = normalGearById.FirstOrDefault();
                bool flag = _normalGearRepository.DeleteNormalGear(model.Id);
                if (!flag)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131747L, "删除失败");
                }
                // The cascade follows model.Type as sent by the caller, not the Type stored on the
                // row. NormalPowerGear maps to NormalCurrentGear and FallPowerGear to
                // FallCurrentGear, while any other type deletes only the single row.
                if(model.Type== "NormalPowerGear")
                {
                    // Checking for dependents first skips the bulk delete when there are none. A
                    // false return from that delete is treated as failure and rolls back the power
                    // row's delete as well.
                    if (_normalGearRepository.GetNormalGearBlow(normalGear.WorkOrder, normalGear.Gear, "NormalCurrentGear").Any())
                    {
                        if (_normalGearRepository.DeleteNormalGearBlow(normalGear.WorkOrder, normalGear.Gear, "NormalCurrentGear") == false)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132649L, "删除电流失败");
                        }
                    }
                }
                else if (model.Type == "FallPowerGear")
                {
                    if (_normalGearRepository.GetNormalGearBlow(normalGear.WorkOrder, normalGear.Gear, "FallCurrentGear").Any())
                    {
                        if (_normalGearRepository.DeleteNormalGearBlow(normalGear.WorkOrder, normalGear.Gear, "FallCurrentGear") == false)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132649L, "删除电流失败");
                        }
                    }
                }
                // Commits only after the row and all its dependents have been removed.
                _unitOfWork.CommitTran();
                
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace); 
                // Rolling back here undoes a cascade that was only partly done when the exception
                // was thrown.
                _unitOfWork.RollBackTran();
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }


        /// <summary>
        /// No try block here, so repository exceptions reach the caller instead of giving an empty
        /// list.
        /// </summary>
        public List<WoPackCondition> GetWoPackCondition(string workOrder)
        {
            List<WoPackCondition> result = new List<WoPackCondition>();

            result = _woPackConditionRepository.GetWoPackCondition(workOrder);

            return result;
        }

        /// <summary>
        /// Saves the packing conditions as an upsert. Unlike the gear methods there is no try
        /// block, so repository exceptions propagate to the caller.
        /// </summary>
        public string UpdateWoPackCondition(UpdateWoPackConditionModel model)
        {
            string result = "";

            UpdateWoPackConditionModelValidator updateWoPackConditionModelValidator = new UpdateWoPackConditionModelValidator();
            ValidationResult validationResults = updateWoPackConditionModelValidator.Validate(model);
            if (!validationResults.IsValid)
            {
                return validationResults.Errors[0].ErrorMessage;
            }

            // The whole row is rebuilt from the model on every save, so an update writes every
            // check flag from the request, not only the ones that changed.
            WoPackCondition condition = new WoPackCondition
            {
                WorkOrder = model.WorkOrder,
                CheckProduct = model.CheckProduct,
                CheckColor = model.CheckColor,
                CheckJboxWireLength = model.CheckJboxWireLength,
                CheckGlassThickness = model.CheckGlassThickness,
                CheckPower = model.CheckPower,
                CheckCurrent = model.CheckCurrent,
                CheckGrade = model.CheckGrade,
                CheckSo = model.CheckSo,
                CheckCellColor = model.CheckCellColor,
                LastUpdateTime = DateTime.Now,
                LastUpdateUser = model.LastUpdateUser,
                CheckWo = model.CheckWo,
                CheckGlassSupplier = model.CheckGlassSupplier,
                CheckFrameThickness = model.CheckFrameThickness,
                CheckNyResult = model.CheckNyResult,
                CheckJBoxStatus= model.CheckJBoxStatus,
            };
            // Whether any row exists for the work order decides between update and insert.
            List<WoPackCondition> woPackCondition = _woPackConditionRepository.GetWoPackCondition(model.WorkOrder);
            if (woPackCondition.Any())
            {
                // A false result from the update is reported as an update failure.
                bool flag = _woPackConditionRepository.UpdateWoPackCondition(condition);
                if (!flag)
                {
                    return Lang.KH2(131909L, "更新失败");
                }
            }
            else
            {
                // A count of zero or less from the insert is reported as an add failure.
                int i = _woPackConditionRepository.AddWoPackCondition(condition);
                if (i<=0)
                {
                    return Lang.KH2(132362L, "新增失败");
                }
            }

            return result;
        }


        /// <summary>
        /// Deletes the work order's packing conditions after confirming some exist, so a missing
        /// row gets a different message from a failed delete.
        /// </summary>
        public string DeleteWoPackCondition(string workOrder)
        {
            string result = "";
            
            try
            {
                List<WoPackCondition> woPackCondition = _woPackConditionRepository.GetWoPackCondition(workOrder);
                if (!woPackCondition.Any())
                {
                    return Lang.KH2(131930L, "包装条件不存在，无法删除");
                }
                bool flag = _woPackConditionRepository.DelWoPackCondition(workOrder);
                if (!flag)
                {
                    return Lang.KH2(131747L, "删除失败");
                }
                

            }
            catch (Exception e)
            { 
                // Exceptions are logged and turned into the generic exception message, matching
                // the gear methods.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }
    }
}
