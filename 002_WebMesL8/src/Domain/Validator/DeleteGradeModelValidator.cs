/*
 * Requires Customer, ExGrade and ElGrade on a DeleteGradeModel, using the same Lang.KH2 codes as
 * AddFinalGradeModelValidator.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class DeleteGradeModelValidator : AbstractValidator<DeleteGradeModel>
    {
        public DeleteGradeModelValidator()
        {
            RuleFor(x => x.Customer).NotEmpty().WithMessage(Lang.KH2(20578, "请选择客户"));
            RuleFor(x => x.ExGrade).NotEmpty().WithMessage(Lang.KH2(20579, "请选择组件等级"));
            // Unlike the add check, this validator does not require FinalGrade.
            RuleFor(x => x.ElGrade).NotEmpty().WithMessage(Lang.KH2(20580, "请选择EL等级"));
        }
    }
}
