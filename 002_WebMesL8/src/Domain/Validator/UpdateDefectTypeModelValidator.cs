/*
 * Checks an UpdateDefectTypeModel: Id must be positive and Desc must be non-blank.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateDefectTypeModelValidator : AbstractValidator<UpdateDefectTypeModel>
    {
        public UpdateDefectTypeModelValidator()
        {
            // Ids of 0 or below fail.
            RuleFor(x => x.Id).GreaterThan(0).WithMessage(Lang.KH2(20367,"请选择不良小类"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(20379,"请输入小类描述"));
        }
    }
}
