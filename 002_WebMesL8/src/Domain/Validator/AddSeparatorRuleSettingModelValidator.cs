/*
 * Requires each of the eleven fields of an AddSeparatorRuleSettingModel to be non-empty. These
 * cover the work order, status, grades, colour, power, current, workshop, line and position. Each
 * failing rule reports its own message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddSeparatorRuleSettingModelValidator : AbstractValidator<AddSeparatorRuleSettingModel>
    {
        public AddSeparatorRuleSettingModelValidator()
        {
            // FluentValidation's NotEmpty treats null, empty or whitespace strings, empty
            // collections and a type's default value as missing.
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单不能为空");
            RuleFor(x => x.SerialStatus).NotEmpty().WithMessage("状态不能为空");
            RuleFor(x => x.ElGrade).NotEmpty().WithMessage("El等级不能为空");
            RuleFor(x => x.ExteriorGrade).NotEmpty().WithMessage("外观等级不能为空");
            RuleFor(x => x.FinalGrade).NotEmpty().WithMessage("最终等级不能为空");
            RuleFor(x => x.ModuleColor).NotEmpty().WithMessage("组件颜色不能为空");
            RuleFor(x => x.PowerGrade).NotEmpty().WithMessage("功率不能为空");
            RuleFor(x => x.CurrentGrade).NotEmpty().WithMessage("电流不能为空");
            RuleFor(x => x.WorkAreas).NotEmpty().WithMessage("车间不能为空");
            RuleFor(x => x.SeparatorLines).NotEmpty().WithMessage("产线不能为空");
            RuleFor(x => x.SeparatorPositions).NotEmpty().WithMessage("位置不能为空");
        }
    }
}
