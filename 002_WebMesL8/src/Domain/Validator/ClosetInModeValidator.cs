/*
 * Checks a ClosetInMode request: the constructor registers four NotEmpty rules, and
 * FluentValidation evaluates every rule and collects each failure with its own Lang.KH2 message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 模组拼柜入柜/柜号验证模型
    /// </summary>
    public class ClosetInModeValidator : FluentValidation.AbstractValidator<ClosetInMode>
    {
       
        public ClosetInModeValidator()
        {
            // NotEmpty rejects null, empty or whitespace-only strings, and the default value of a
            // value type.
            this.RuleFor(x => x.palletNbr)
                .NotEmpty()
                .WithMessage(Lang.KH2(130650, "托盘号不能为空"));

            this.RuleFor(x => x.ruleString)
              .NotEmpty()
              .WithMessage(Lang.KH2(20528, "拼柜规则不能为空"));

            this.RuleFor(x => x.shift_type)
             .NotEmpty()
             .WithMessage(Lang.KH2(20529, "班组类型不能为空"));

            this.RuleFor(x => x.v_prefix_string)
             .NotEmpty()
             .WithMessage(Lang.KH2(20530, "柜号不能为空"));
        }
    }
}
