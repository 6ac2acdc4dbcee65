/*
 * Validates a work-order update. Code, types and OEM customer must be set, quantities and the
 * process-group id must be positive, and both dates must be present. The shared ValidateQty checks
 * both TargetQty and WarningQty against PlanQty. ValidateTime checks FinishDate against PlanDate,
 * reading the other field from the model.
 */
using System;
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 更新工单验证
    /// </summary>
    public class UpdateWorkOrderModelValidator : AbstractValidator<UpdateWorkOrderModel>
    {
        #region 构ç

        public UpdateWorkOrderModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(20791, "工单编码不能为空"));
            RuleFor(x => x.PlanQty).GreaterThan(0).WithMessage(Lang.KH2(20799, "计划数量必须大于0"));
            // Both checks run in order. With a PlanQty of 100, a TargetQty of 120 fails the first
            // check, and a TargetQty of 0 fails the second.
            RuleFor(x => x.TargetQty).Must(ValidateQty).WithMessage(Lang.KH2(20800, "目标数量不能大于计划数量")).GreaterThan(0).WithMessage(Lang.KH2(20801, "目标数量必须大于0"));
            RuleFor(x => x.WarningQty).Must(ValidateQty).WithMessage(Lang.KH2(20802, "预警数量不能大于计划数量")).GreaterThan(0).WithMessage(Lang.KH2(20803, "预警数量必须大于0"));
            RuleFor(x => x.PlanDate).NotEmpty().WithMessage(Lang.KH2(20804, "开始时间不能为空"));
            RuleFor(x => x.FinishDate).NotEmpty().WithMessage(Lang.KH2(20805, "结束时间不能为空")).Must(ValidateTime).WithMessage(Lang.KH2(20806, "开始时间不能大于结束时间"));
            RuleFor(x => x.WorkOrderType).NotEmpty().WithMessage(Lang.KH2(20794, "工单类型不能为空"));
            RuleFor(x => x.OEMCustomer).NotEmpty().WithMessage(Lang.KH2(20795, "OEM客户不能为空"));
            RuleFor(x => x.OrderType).NotEmpty().WithMessage(Lang.KH2(20796, "订单类型不能为空"));
            RuleFor(x => x.ProcessGroupId).GreaterThan(0).WithMessage(Lang.KH2(20798, "流程组id必须大于0"));
        }
        #endregion


        #region 工单验证
        /// <summary>
        /// A value equal to PlanQty is allowed: a PlanQty of 50 with a value of 50 returns true.
        /// </summary>
        private bool ValidateQty(UpdateWorkOrderModel model, int value)
        { 
            return (value <= model.PlanQty);
        }

        /// <summary>
        /// 验证时间
        /// </summary>
        /// <returns></returns>
        private bool ValidateTime(UpdateWorkOrderModel model, DateTime value)
        { 
            // A finish date equal to the plan date passes.
            return (value >= model.PlanDate);
        }
        #endregion
    }
}
