/*
 * Requires an AddProcessGroupModel to have non-blank Code and Desc values, each reported
 * separately when missing.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddProcessGroupModelValidator : AbstractValidator<AddProcessGroupModel>
    {
        public AddProcessGroupModelValidator()
        {
            RuleFor(x => x.Code).NotEmpty().WithMessage(Lang.KH2(20383,"请输入流程组编码"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(20382,"请输入流程组描述"));
        }
    }
}
