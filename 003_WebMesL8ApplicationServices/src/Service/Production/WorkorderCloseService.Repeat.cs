/*
 * Reads work order information and changes a work order's status inside a unit-of-work transaction
 * after validating the request. Both operations turn repository exceptions into a logged error
 * plus a fallback result, so callers get a value rather than an exception. Status changes return
 * text: an empty string on success, otherwise a validation, failure or exception message.
 */
#region
using System;
using System.Collections.Generic;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
#endregion


namespace WebMes_L8.Application.Services.Service.Production
{
    public class WorkorderCloseService : IWorkorderCloseService
    {
        private readonly ILogger<WorkorderCloseService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWorkOrderRepository _workOrderRepository;

        public WorkorderCloseService(ILogger<WorkorderCloseService> logger, IUnitOfWork unitOfWork,
            IWorkOrderRepository workOrderRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _workOrderRepository = workOrderRepository;
        }

        /// <summary>
        /// 取得工單資訊
        /// </summary>
        public List<object> GetWorkorderData(GetWoInfoModel model)
        {
            // Starts as an empty list so a repository exception still returns an empty, non-null
            // result.
            var infoData = new List<object>();
            try
            {
                infoData = _workOrderRepository.GetWoInfo(model.WorkOrder);

            }
            catch (Exception e)
            {
                // Swallowing the exception means callers cannot tell a failed lookup from a work
                // order with no data.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return infoData;
        }

        /// <summary>
        /// 工單關閉
        /// </summary>
        public string DisposeWorkorder(DisWoModel model)
        {
            var resultMsg = "";

            var wo_validator = new WoCloseValidator();
            ValidationResult results = wo_validator.Validate(model);
            if (!results.IsValid)
            {
                // Only the first validation error is reported, and no transaction has been opened
                // yet, so nothing needs rolling back.
                return results.Errors[0].ErrorMessage;
            }

            try
            {
                // The transaction opens before the update so both a false result and an exception
                // can undo it.
                _unitOfWork.BeginTran();

                var flag = _workOrderRepository.UpdateWoStatus(model);
                if (!flag)
                {
                    _unitOfWork.RollBackTran();
                    // Status "C" selects the close-failure text; any other status, including null,
                    // gets the restore-failure text.
                    if (model.Status=="C")
                    {
                        return "工单关闭执行失败";
                    }
                    else
                    {
                        return "工单恢复执行失败";
                    }
                    
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                _unitOfWork.RollBackTran();
                resultMsg = "执行异常";
            }

            // Still empty when the commit succeeded, which callers treat as success.
            return resultMsg;
        }
    }
}
