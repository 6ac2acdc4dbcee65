/*
 * Requires a non-empty ToBatch, the batch number that receives the quantity, on a union model.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
	public class UnionModelValidator: AbstractValidator<UnionModel>
	{
		public UnionModelValidator() 
		{
            RuleFor(x => x.ToBatch).NotEmpty().WithMessage(Lang.KH2(20416, "接受数量的批次号不能为空"));
        }
    }
}
