/*
 * Checks an UpdateProcessGroupModel: Id must be positive, Flag must be 0 or 1, and Desc must be
 * non-blank.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateProcessGroupModelValidator : AbstractValidator<UpdateProcessGroupModel>
    {
        public UpdateProcessGroupModelValidator()
        {
            RuleFor(x => x.Id).GreaterThan(0).WithMessage(Lang.KH2(20380,"请选择流程组"));
            RuleFor(x => x.Flag).Must(ValidateCheckFlag).WithMessage(Lang.KH2(20381,"激活流程组选择错误"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(20382,"请输入流程组描述"));
        }

        /// <summary>
        /// Only 0 and 1 pass; for example 2 or -1 fails with the flag message.
        /// </summary>
        private bool ValidateCheckFlag(int value)
        {
            return value == 1 || value == 0;
        }
    }
}
