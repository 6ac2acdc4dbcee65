/*
 * Validates a work-order setting request: work order, type, gear and user must be set, and the
 * option id must be positive. Max and Min are strings, and ValidateMin compares them numerically
 * against each other.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 创建工单设置验证
    /// </summary>
    public class AddWoSettingModelValidator : AbstractValidator<AddWoSettingModel>
    {
        #region 构ç

        public AddWoSettingModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(131916, "工单不能为空"));
            RuleFor(x => x.Type).NotEmpty().WithMessage(Lang.KH2(20818, "类别不能为空"));
            RuleFor(x => x.Max).NotEmpty().WithMessage(Lang.KH2(20820, "最大值不能为空"));
            // Must comes before NotEmpty here. ValidateMin returns true for an empty value, so a
            // blank Min reports only the "cannot be empty" message.
            RuleFor(x => x.Min).Must(ValidateMin).WithMessage(Lang.KH2(20819, "最小值不能大于或等于最大值")).NotEmpty().WithMessage(Lang.KH2(20821, "最小值不能为空"));
            RuleFor(x => x.Gear).NotEmpty().WithMessage(Lang.KH2(20822, "档位不能为空"));
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20811, "操作人不能为空"));
            RuleFor(x => x.OptionId).GreaterThan(0).WithMessage(Lang.KH2(20823, "比对类型选择错误"));
        }
        #endregion


        #region 工单验证
        private bool ValidateMin(AddWoSettingModel model, string value)
        { 
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(model.Max)) return true;
            // If either side is not a decimal, the check fails. For example, "5" against "5" fails
            // because equal values are rejected, while "3" against "5.5" passes.
            return decimal.TryParse(value, out var min) && decimal.TryParse(model.Max, out var max) && min < max;
        }
        #endregion
    }
}
