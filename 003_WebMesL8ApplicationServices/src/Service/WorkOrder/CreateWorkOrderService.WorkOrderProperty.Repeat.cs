/*
 * Two work-order operations that return a message string, where an empty string means success and
 * any other text is a localized error. SaveWorkOrderProperty first checks that the list is
 * non-empty, that the order exists and that it has no assembly status rows. It then, in one
 * unit-of-work call, deletes the order's master attribute rows, updates the order's summary fields
 * and inserts the new rows. UpdateWorkOrderCodeRule validates its model, confirms the order exists
 * and writes the new code rule, logging any exception and reporting it as text.
 */
using AutoMapper;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Helper;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.Validator;
using NPOI.XSSF.UserModel;
using System.Data.Common;
using NPOI.SS.UserModel;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class CreateWorkOrderService : ICreateWorkOrderService
    {
        public string SaveWorkOrderProperty(List<WoProperty> list)
        {
            if (list.Count==0)
            {
                return Lang.KH2(131901, $"请维护工单属性");
            }
            // The work order is taken from the first entry only, and every saved row is tagged
            // with that order whatever the other entries hold.
            if(!_workOrderRepository.GetWoListByWorkOrder(list.First()?.WorkOrder).Any())
            {
                return Lang.KH2(131898, $"工单不存在，无法执行操作");
            }
            // Any assembly status record for the order blocks the change, so properties are frozen
            // once codes have been generated.
            if (_assemblyStatusRepository.GetAssemblyStatusByWorkOrder(list.First()?.WorkOrder).Any())
            {
                return Lang.KH2(131899, $"工单已生码，无法操作");
            }
            var model = new WoPropertyModel();

            // Three codes feed summary columns on the order; a missing code leaves its field null,
            // so a list without MOD_COLOR updates ModColor as null.
            model.CellQty = list.Find(s => s.Code == "CELL_QTY")?.Value;
            model.CryType= list.Find(s => s.Code == "CRYS_TYPE")?.Value;
            model.WorkOrder= list.First()?.WorkOrder;
            model.ModColor = list.Find(s => s.Code == "MOD_COLOR")?.Value;

            var alist = new List<WoAttributeData>();

            // Each entry becomes one master attribute row with IsMaster 1, so duplicate codes in
            // the input produce duplicate rows.
            foreach (var s in list)
            {
                alist.Add(new WoAttributeData()
                {
                    AttributeId = 0,
                    Code = s.Code,
                    Description = s.Name,
                    Value = s.Value,
                    ValueDesc = s.ValueDesc,
                    WorkOrder=model.WorkOrder,
                    CreateUser=string.Empty,
                    CreateTime=DateTime.Now,
                IsMaster = 1});
            }
            var errmsg = string.Empty;
            _unitOfWork.InTran(() => {
                // Single quotes are doubled so the order number stays inside the SQL literal; only
                // master rows are removed, and rows with other IsMaster values are kept.
                var sql = $"DELETE from WoAttributeData where WorkOrder='{model.WorkOrder?.Replace("'", "''")}' and IsMaster = 1";
                _woAttributeDataRepository.ExecuteSql(sql);
                // The lambda captures errmsg, so the text set on a failed step is what the method
                // returns after InTran.
                if (!_workOrderRepository.UpdateProperty(model))
                {
                    errmsg = Lang.KH2(20812, $"修改工单数据失败");
                    return false;
                }
           
                if (!_woAttributeDataRepository.AddList(alist))
                {
                    errmsg = Lang.KH2(20813, $"属性列表录入失败");
                    return false;
                }
                return true;
            });
            return errmsg;
        }
        /// <summary>
        /// 更新工单编码规则
        /// </summary>
        /// <param name="model">工单编码规则模型</param>
        /// <returns>提示信息</returns>
        public string UpdateWorkOrderCodeRule(WoCodeRuleModel model)
        {
            string errmsg = "";

            var validator = new WoCodeRuleModelValidator();
            ValidationResult validatorResult = validator.Validate(model);
            if (validatorResult.IsValid == false)
            {
                // Only the first validation failure is reported, even when several rules fail.
                return validatorResult.Errors[0].ErrorMessage;
            }
            try
            {
                //判断工单是否存在
                bool IsExist = _workOrderInfoRepository.GetWorkOrderInfoByWo(model.WorkOrder).Any();
                if (!IsExist)
                {
                    return Lang.KH2(132341, $"工单不存在");
                }
                bool IsSuccess = _workOrderInfoRepository.UpdateWoRuleCode(model.WorkOrder, model.CodeRule);
                if (!IsSuccess)
                {
                    return Lang.KH2(131909, $"更新失败");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup or the update are logged with their stack trace and
                // replaced by a generic message, so the caller never receives the exception
                // itself.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                errmsg = Lang.KH2(130666, $"执行异常");
            }
            return errmsg;
        }
    }
}
