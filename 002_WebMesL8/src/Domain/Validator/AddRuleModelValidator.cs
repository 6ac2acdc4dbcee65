/*
 * Validates a new rule: the code, description and type must be non-empty, and the length must be
 * above zero, so a length of 0 or below fails.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddRuleModelValidator: AbstractValidator<AddRuleModel>
    {
        public AddRuleModelValidator()
        {
            RuleFor(x => x.RuleCode).NotEmpty().WithMessage("规则编码不能为空");
            RuleFor(x => x.RuleDesc).NotEmpty().WithMessage("规则描述不能为空");
            RuleFor(x => x.RuleType).NotEmpty().WithMessage("规则类型不能为空");
            RuleFor(x => x.RuleLength).GreaterThan(0).WithMessage("规则长度必须大于0");
        }
    }
}
