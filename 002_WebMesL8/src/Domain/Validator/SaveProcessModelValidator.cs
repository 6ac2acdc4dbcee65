/*
 * Validates a SaveProcessModel with a single rule: GroupId must be greater than 0.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class SaveProcessModelValidator : AbstractValidator<SaveProcessModel>
    {
        public SaveProcessModelValidator()
        {
            RuleFor(x => x.GroupId).GreaterThan(0).WithMessage(Lang.KH2(20380,"请选择流程组"));
        }
    }
}
