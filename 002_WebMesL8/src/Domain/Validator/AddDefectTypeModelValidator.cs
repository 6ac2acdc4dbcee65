/*
 * Checks an AddDefectTypeModel: Name and Desc must hold non-blank text, and GroupId must be
 * positive.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddDefectTypeModelValidator : AbstractValidator<AddDefectTypeModel>
    {
        public AddDefectTypeModelValidator()
        {
            RuleFor(x => x.Name).NotEmpty().WithMessage(Lang.KH2(20378,"请输入小类编码"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(20379,"请输入小类描述"));
            // GroupId values of 0 or below fail, for example 0 fails and 3 passes.
            RuleFor(x => x.GroupId).GreaterThan(0).WithMessage(Lang.KH2(20368,"请选择不良大类"));
        }
    }
}
