/*
 * Rejects a batch hold request whose HoldReason is null, empty or only whitespace, with a
 * localized message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
	public class BatchHoldModelValidator: AbstractValidator<BatchHoldModel>
	{
		public BatchHoldModelValidator() 
		{
            RuleFor(x => x.HoldReason).NotEmpty().WithMessage(Lang.KH2(21055, "请填写扣留原因"));
        }
    }
}
