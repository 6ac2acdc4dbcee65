/*
 * Looks up work order rows and closes or reopens a work order through the repository. The lookup
 * needs no transaction. The status change first passes WoCloseValidator, then runs inside a
 * unit-of-work transaction that commits on success and rolls back on failure. Both methods log
 * exceptions instead of throwing them.
 */
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Production
{
    public class WorkorderCloseService : IWorkorderCloseService
    {
        private readonly ILogger<WorkorderCloseService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWorkOrderRepository _workOrderRepository;

        public WorkorderCloseService(ILogger<WorkorderCloseService> logger,IUnitOfWork unitOfWork, IWorkOrderRepository workOrderRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _workOrderRepository = workOrderRepository;
        }

        /// <summary>
        /// On any exception this logs and returns the empty list it started with, so callers cannot
        /// tell a failed lookup from a work order with no rows.
        /// </summary>
        public List<Object> GetWorkorderData(GetWoInfoModel model)
        {
            List<Object> result = new List<object>();
            try
            {
                result = _workOrderRepository.GetWoInfo(model.WorkOrder);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// An empty string means success; any other return value is a message for the caller.
        /// Validation runs before the transaction opens, so invalid input never reaches the
        /// database.
        /// </summary>
        public string DisposeWorkorder(DisWoModel model)
        {
            string result = "";

            #region 验证
            var validator = new WoCloseValidator();
            ValidationResult results = validator.Validate(model);
            if (!results.IsValid)
            {
                // Only the first validation error is returned, even when several rules fail.
                return results.Errors[0].ErrorMessage;
            }
            #endregion

            try
            {
                _unitOfWork.BeginTran();
                // A false result rolls back and picks the message by Status: "C" gets the
                // close-failure text, and any other value gets the reopen-failure text.
                if (!_workOrderRepository.UpdateWoStatus(model))
                {
                    _unitOfWork.RollBackTran();
                    if (model.Status == "C")
                        return "工单关闭执行失败";
                    else
                        return "工单恢复执行失败";
                }

                _unitOfWork.CommitTran();

            }
            catch (Exception ex)
            {
                // The exception is logged, the transaction rolled back, and a generic error
                // message returned instead of propagating the exception.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                _unitOfWork.RollBackTran();
                result = "执行异常";
            }

            return result;
        }

    }
}
