/*
 * Requires a rule code when a rule section is updated. The message is built by Lang.KH2 from a
 * number and Chinese text.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateRuleSectionModelValidator : AbstractValidator<UpdateRuleSectionModel>
    {
        public UpdateRuleSectionModelValidator()
        {
            RuleFor(x => x.RuleCode).NotEmpty().WithMessage(Lang.KH2(20568, "规则编码不能为空"));
        }
    }
}
