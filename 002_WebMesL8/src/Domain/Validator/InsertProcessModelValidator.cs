/*
 * Validates an InsertProcessModel with one rule only: Code must be non-null and non-blank.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class InsertProcessModelValidator : AbstractValidator<InsertProcessModel>
    {
        public InsertProcessModelValidator()
        {
            RuleFor(x => x.Code).NotEmpty().WithMessage(Lang.KH2(20384,"请输入流程编码"));
            
        }
    }
}
