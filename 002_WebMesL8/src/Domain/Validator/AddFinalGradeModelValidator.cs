/*
 * Rejects an AddFinalGradeModel unless Customer, ExGrade, ElGrade and FinalGrade are all filled
 * in, and gives each empty property its own message built by Lang.KH2.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddFinalGradeModelValidator : AbstractValidator<AddFinalGradeModel>
    {
        public AddFinalGradeModelValidator()
        {
            RuleFor(x => x.Customer).NotEmpty().WithMessage(Lang.KH2(20578, "请选择客户"));
            RuleFor(x => x.ExGrade).NotEmpty().WithMessage(Lang.KH2(20579, "请选择组件等级"));
            RuleFor(x => x.ElGrade).NotEmpty().WithMessage(Lang.KH2(20580, "请选择EL等级"));
            // A null, empty or whitespace-only value fails NotEmpty.
            RuleFor(x => x.FinalGrade).NotEmpty().WithMessage(Lang.KH2(20581, "请输入最终等级"));
        }
    }
}
