/*
 * Checks an UpdateDefectGroupModel: Id must be positive and Desc must be non-blank.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateDefectGroupModelValidator : AbstractValidator<UpdateDefectGroupModel>
    {
        public UpdateDefectGroupModelValidator()
        {
            // An Id of 0 or below fails this rule.
            RuleFor(x => x.Id).GreaterThan(0).WithMessage(Lang.KH2(20368,"请选择不良大类"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(20376,"请输入大类描述"));
        }
    }
}
