/*
 * Checks an UpdateSourceModel: Id must be positive and Flag must be exactly 0 or 1.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;
namespace WebMes_L8.Domain.Validator
{
    public class UpdateSourceModelValidator:AbstractValidator<UpdateSourceModel>
    {
        public UpdateSourceModelValidator()
        {
            RuleFor(x => x.Id).GreaterThan(0).WithMessage(Lang.KH2(20374, "请选择选项数据源"));
            RuleFor(x => x.Flag).Must(ValidateCheckFlag).WithMessage(Lang.KH2(20375, "激活选项选择错误"));
        }

        /// <summary>
        /// Accepts just 0 and 1, so a Flag of 2 fails.
        /// </summary>
        private bool ValidateCheckFlag(int value)
        {
            return value == 1 || value == 0;
        }
    }
}
