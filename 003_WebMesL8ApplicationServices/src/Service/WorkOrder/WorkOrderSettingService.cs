using FluentValidation;
using Microsoft.Extensions.Logging;
using NPOI.HSSF.Util;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {
        private readonly ILogger<WorkOrderSettingService> _logger;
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
        public WorkOrderSettingService(ILogger<WorkOrderSettingService> logger, IUnitOfWork unitOfWork, INormalGearRepository normalGearRepository, IAssemblyStatusRepository assemblyStatusRepository, IWoPackConditionRepository woPackConditionRepository, ICodeSectionRepository codeSectionRepository, IProductAuthorizedStateRepository productAuthorizedStateRepository, IWorkOrderRepository workOrderRepository, IConfigTransferWORepository configTransferWORepository, ICodeRuleRepository codeRuleRepository, IRuleCreateNewWorkOrderRepository ruleCreateNewWorkOrderRepository, IDfSourceRepository dfSourceRepository, IWorkOrderInfoRepository workOrderInfoRepository)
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
        /// A repository failure is logged and an empty list is returned, so callers cannot tell an
        /// error apart from a work order with no grades.
        /// </summary>
        public List<Object> GetSettingData(GetWoSettingModel model)
        {
            List<Object> result = new List<Object>();
            try
            {
                result = _normalGearRepository.GetNormalGearList(model.WorkOrder, model.Type);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }
        /// <summary>
        /// This overload lists every type for the work order. It has the same error behavior as the
        /// filtered overload above.
        /// </summary>
        public List<Object> GetSettingData(string workOrder)
        {
            List<Object> result = new List<Object>();
            try
            {
                result = _normalGearRepository.GetNormalGearList(workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        public string AddSettingData(AddWoSettingModel model)
        {
            // An empty string means success. Any other value is a localized error text for the
            // caller to show.
            string result = "";
            var validator = new AddWoSettingModelValidator();
            var validatorResult = validator.Validate(model);

            if (validatorResult.IsValid == false)
            {
                // Only the first validation error is returned, even when several rules fail.
                return validatorResult.Errors[0].ErrorMessage;
            }
            // A current grade must name the power grade it belongs to. Without one, it could not
            // be found by the cascade delete in DeleteSettingData.
            if (model.Type == "NormalCurrentGear" && string.IsNullOrEmpty(model.ManagerData))
            {
                return Lang.KH2(131925L, "上级参数不能为空");
            }
            try
            {
                // The exact-duplicate check runs before the overlap check, so an identical entry
                // reports "already exists" rather than "overlap".
                var checks = _normalGearRepository.GetCheckSingle(model.WorkOrder, model.Type, model.Gear, model.ManagerData);
                if (checks.Any())
                {
                    return Lang.KH2(131926L, "此配置已存在，无法新增");
                }
                // Only these four grade types get the overlap check. Other types only get the
                // exact-duplicate check above.
                if (model.Type == "NormalPowerGear" || model.Type == "NormalCurrentGear" || model.Type == "FallPowerGear" || model.Type == "FallCurrentGear")
                {
                    var currentGears = _normalGearRepository.GetNormalGearForCheck(model.WorkOrder, model.Type);
                    foreach (var item in currentGears)
                    {
                        // Overlap is only checked among grades with the same parent value, so
                        // different parents may reuse the same range.
                        if (item.ManagerData == model.ManagerData)
                        {
                            // Two ranges overlap when each starts below the other's end, so ranges
                            // that only touch are allowed. With an existing 400–410, a new 410–420
                            // passes because 410 > 410 is false, but 405–415 is rejected. A
                            // non-numeric Min or Max makes decimal.Parse throw, which ends in the
                            // generic error below.
                            if (item.Min < decimal.Parse(model.Max) && item.Max > decimal.Parse(model.Min))
                            {

                                return Lang.KH2(131927L, "设置有交叉，无法新增");
                            }
                        }


                    }
                }
                var data = new NormalGear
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
                var dataRow = _normalGearRepository.AddNormalGear(data);
                // AddNormalGear returns the number of rows written, and zero or less counts as
                // failure.
                if (dataRow <= 0)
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

        public string DeleteSettingData(DelWoSettingModel model)
        {
            string result = "";
            var validator = new DelWoSettingModelValidator();
            var validatorResult = validator.Validate(model);

            if (validatorResult.IsValid == false)
            {
                return validatorResult.Errors[0].ErrorMessage;
            }
            try
            {
                // The transaction covers the parent delete and the child delete so they succeed or
                // fail together.
                _unitOfWork.BeginTran();
                var checks = _normalGearRepository.GetNormalGearById(model.Id);
                if (!checks.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131928L, "此配置不存在，无法删除");
                }
                // The row is read before it is deleted because its WorkOrder and Gear are needed
                // afterwards to find its child current grades.
                var check = checks.FirstOrDefault();
                var targetResult = _normalGearRepository.DeleteNormalGear(model.Id);
                if (!targetResult)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131747L, "删除失败");
                }
                // The cascade is chosen by the request's Type. Deleting a power grade also removes
                // the current grades under the same work order and gear. Any other type deletes
                // only the single row.
                if (model.Type == "NormalPowerGear")
                {
                    var current = _normalGearRepository.GetNormalGearBlow(check.WorkOrder, check.Gear, "NormalCurrentGear");
                    if (current.Any())
                    {
                        var currentResult = _normalGearRepository.DeleteNormalGearBlow(check.WorkOrder, check.Gear, "NormalCurrentGear");
                        // Failing to remove the child rows rolls back the power-grade delete too,
                        // so a power grade is never removed while its current grades stay behind.
                        if (!currentResult)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132649L, "删除电流失败");
                        }
                    }

                }
                else if (model.Type == "FallPowerGear")
                {
                    var current = _normalGearRepository.GetNormalGearBlow(check.WorkOrder, check.Gear, "FallCurrentGear");
                    if (current.Any())
                    {
                        var currentResult = _normalGearRepository.DeleteNormalGearBlow(check.WorkOrder, check.Gear, "FallCurrentGear");
                        if (!currentResult)
                        {
                            _unitOfWork.RollBackTran();
                            return Lang.KH2(132649L, "删除电流失败");
                        }
                    }

                }
                // Nothing is persisted until this commit. Every failure path above ends the
                // transaction through a rollback.
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // An exception between BeginTran and the commit is undone here, so a partial
                // cascade is not kept.
                _unitOfWork.RollBackTran();
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// Exceptions from the repository are not caught here and propagate to the caller.
        /// </summary>
        public List<WoPackCondition> GetWoPackCondition(string workOrder)
        {
            List<WoPackCondition> result = new List<WoPackCondition>();
            result = _woPackConditionRepository.GetWoPackCondition(workOrder);
            return result;
        }

        /// <summary>
        /// This method has no try/catch, so repository exceptions reach the caller instead of
        /// becoming a message.
        /// </summary>
        public string UpdateWoPackCondition(UpdateWoPackConditionModel model)
        {
            string result = "";
            var validator = new UpdateWoPackConditionModelValidator();
            var validatorResult = validator.Validate(model);
            if (validatorResult.IsValid == false)
            {
                return validatorResult.Errors[0].ErrorMessage;
            }
            // The whole record is rebuilt from the request on every save, so any flag the caller
            // leaves out is stored with its default value.
            var data = new WoPackCondition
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
                CheckJBoxStatus = model.CheckJBoxStatus



            };
            // A work order has at most one pack-condition record, so an existing one is updated
            // and otherwise a new one is added.
            var check = _woPackConditionRepository.GetWoPackCondition(model.WorkOrder);

            if (check.Any())
            {
                var dataResult = _woPackConditionRepository.UpdateWoPackCondition(data);
                if (!dataResult)
                {
                    return Lang.KH2(131909L, "更新失败");
                }
            }
            else
            {
                var dataResult = _woPackConditionRepository.AddWoPackCondition(data);
                if (dataResult <= 0)
                {
                    return Lang.KH2(132362L, "新增失败");
                }
            }

            return result;
        }
        public string DeleteWoPackCondition(string workOrder)
        {
            string result = "";

            try
            {
                var check = _woPackConditionRepository.GetWoPackCondition(workOrder);
                // A missing record is reported as an error rather than treated as already deleted.
                if (!check.Any())
                {
                    return Lang.KH2(131930L, "包装条件不存在，无法删除");

                }
                var target = _woPackConditionRepository.DelWoPackCondition(workOrder);
                if (!target)
                {
                    return Lang.KH2(131747L, "删除失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666L, "执行异常");
            }
            return result;
        }
    }
}
