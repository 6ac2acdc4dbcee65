/*
 * Validates an ActiveUserModel: the user name must be non-empty, and the IsActive flag must be
 * exactly 0 or 1.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class ActiveUserModelValidator: AbstractValidator<ActiveUserModel>
    {
        public ActiveUserModelValidator()
        {
            RuleFor(x => x.UserName).NotEmpty().WithMessage("用户名不能为空");
            RuleFor(x => x.IsActive).Must(ValidateCheckFlag).WithMessage("禁用选项选择错误");
        }

        /// <summary>
        /// Accepts only 0 and 1, so a value such as 2 or -1 makes the IsActive rule fail.
        /// </summary>
        private bool ValidateCheckFlag(int value)
        {
            return value == 1 || value == 0;
        }
    }
}
