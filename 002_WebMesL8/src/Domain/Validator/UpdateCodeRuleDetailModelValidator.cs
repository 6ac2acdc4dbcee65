/*
 * Validates an update to a code rule detail: Id must exceed zero, and Remark and CheckData must be
 * non-empty, which in FluentValidation also rejects null and whitespace-only strings.
 */
using FluentValidation;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateCodeRuleDetailModelValidator : AbstractValidator<UpdateCodeRuleDetailModel>
    {
        public UpdateCodeRuleDetailModelValidator()
        {
            RuleFor(x => x.Id).GreaterThan(0).WithMessage(Lang.KH2(20761, "编码规则选择错误"));
            RuleFor(x => x.Remark).NotEmpty().WithMessage(Lang.KH2(20371, "编码不能为空"));
            RuleFor(x => x.CheckData).NotEmpty().WithMessage(Lang.KH2(20762, "验证编码不能为空"));
        }
    }
}
