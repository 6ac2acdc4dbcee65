/*
 * Requires Id, Desc and Type on an AddMarkLabelModel, and reports a Lang.KH2 message for each one
 * left empty.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddMarkLabelModelValidator : AbstractValidator<AddMarkLabelModel>
    {
        public AddMarkLabelModelValidator()
        {
            RuleFor(x => x.Id).NotEmpty().WithMessage(Lang.KH2(20575, "请输入模板名"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(20576, "请输入描述"));
            // Type reuses code 40131, which the station checks in the other validators also use.
            RuleFor(x => x.Type).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
        }
    }
}
