/*
 * Validates requests that create a work order and requests that copy one. Each rejects empty
 * identifiers, a non-positive process group id or quantity, target or warning quantities above the
 * planned quantity, and a finish date earlier than the plan date. The two validators hold the same
 * rules, and the copy validator also requires the code of the work order being copied.
 */
using System;
using WebMes_L8.Domain.ViewModel;
using FluentValidation;

namespace WebMes_L8.Domain.Validator
{
    public class AddWorkOrderModelValidator : AbstractValidator<AddWorkOrderModel>
    {
        public AddWorkOrderModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单编码不能为空");
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage("车间编码不能为空");
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage("产品编码不能为空");
            RuleFor(x => x.WorkOrderType).NotEmpty().WithMessage("工单类型不能为空");
            RuleFor(x => x.Customer).NotEmpty().WithMessage("OEM客户不能为空");
            RuleFor(x => x.OrderType).NotEmpty().WithMessage("订单类型不能为空");
            RuleFor(x => x.UserName).NotEmpty().WithMessage("操作用户不能为空");
            RuleFor(x => x.ProcessGroupId).GreaterThan(0).WithMessage("流程组id必须大于0");
            RuleFor(x => x.PlanQty).GreaterThan(0).WithMessage("计划数量必须大于0");
            // Each WithMessage belongs to the check just before it, so the two failures get
            // different messages. With PlanQty 100, a value of 120 fails the first check, 0 fails
            // the second, and 100 passes both.
            RuleFor(x => x.TargetQty).Must(ValidateQty).WithMessage("目标数量不能大于计划数量").GreaterThan(0).WithMessage("目标数量必须大于0");
            RuleFor(x => x.WarningQty).Must(ValidateQty).WithMessage("预警数量不能大于计划数量").GreaterThan(0).WithMessage("预警数量必须大于0");
            RuleFor(x => x.PlanDate).NotEmpty().WithMessage("开始时间不能为空");
            // NotEmpty on a date rejects the default DateTime value. ValidateTime then requires
            // FinishDate to be on or after PlanDate, so equal dates pass.
            RuleFor(x => x.FinishDate).NotEmpty().WithMessage("结束时间不能为空").Must(ValidateTime).WithMessage("开始时间不能大于结束时间");
        }

        /// <summary>
        /// TargetQty and WarningQty both use this check. FluentValidation passes in the whole model
        /// along with the property value, which lets the bound compare against PlanQty.
        /// </summary>
        bool ValidateQty(AddWorkOrderModel model, int value)
        {
            return value <= model.PlanQty;
        }

        bool ValidateTime(AddWorkOrderModel model, DateTime value)
        {
            return value >= model.PlanDate;
        }


    }


    /// <summary>
    /// 复制类工单验证
    /// </summary>
    public class CopyWorkOrderModelValidator : AbstractValidator<CopyWorkOrderModelNew>
    {
        /// <summary>
        /// This class keeps its own copies of the quantity and date checks, so a change to the add
        /// rules has to be repeated here.
        /// </summary>
        public CopyWorkOrderModelValidator()
        {
            RuleFor(x => x.OldWorkOrder).NotEmpty().WithMessage("被复制的工单编码不能为空");
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单编码不能为空");
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage("车间编码不能为空");
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage("产品编码不能为空");
            RuleFor(x => x.WorkOrderType).NotEmpty().WithMessage("工单类型不能为空");
            RuleFor(x => x.Customer).NotEmpty().WithMessage("OEM客户不能为空");
            RuleFor(x => x.OrderType).NotEmpty().WithMessage("订单类型不能为空");
            RuleFor(x => x.UserName).NotEmpty().WithMessage("操作用户不能为空");
            RuleFor(x => x.ProcessGroupId).GreaterThan(0).WithMessage("流程组id必须大于0");
            RuleFor(x => x.PlanQty).GreaterThan(0).WithMessage("计划数量必须大于0");
            RuleFor(x => x.TargetQty).Must(ValidateQty).WithMessage("目标数量不能大于计划数量").GreaterThan(0).WithMessage("目标数量必须大于0");
            RuleFor(x => x.WarningQty).Must(ValidateQty).WithMessage("预警数量不能大于计划数量").GreaterThan(0).WithMessage("预警数量必须大于0");
            RuleFor(x => x.PlanDate).NotEmpty().WithMessage("开始时间不能为空");
            RuleFor(x => x.FinishDate).NotEmpty().WithMessage("结束时间不能为空").Must(ValidateTime).WithMessage("开始时间不能大于结束时间");
        }

        bool ValidateQty(CopyWorkOrderModelNew model, int value)
        {
            return value <= model.PlanQty;
        }

        bool ValidateTime(CopyWorkOrderModelNew model, DateTime value)
        {
            return value >= model.PlanDate;
        }


    }
}
