/*
 * Requires both a user name and a password on a login model; whitespace-only input counts as
 * empty, and both failures can be reported together.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class LoginPostValidator: AbstractValidator<LoginModel>
    {
        public LoginPostValidator()
        {
            RuleFor(c => c.UserName).NotEmpty().WithMessage(Lang.KH2(20663, "用户名不能为空"));
            RuleFor(c => c.PassWord).NotEmpty().WithMessage(Lang.KH2(20966, "密码不能为空"));
        }
    }
}
