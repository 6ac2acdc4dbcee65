/*
 * Requires Id and Desc on an UpdateMarkLabelModel, while Type, required when adding, is not
 * checked.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateMarkLabelModelValidator : AbstractValidator<UpdateMarkLabelModel>
    {
        public UpdateMarkLabelModelValidator()
        {
            // Id uses code 20582 here, not the 20575 used for Id when adding.
            RuleFor(x => x.Id).NotEmpty().WithMessage(Lang.KH2(20582, "请选择模板"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(20576, "请输入描述"));
        }
    }
}
