/*
 * Requires the user name, nickname, workshop code and workshop description of an UpdateUserModel
 * to be non-empty. Each failing rule adds its own message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateUserModelValidator: AbstractValidator<UpdateUserModel>
    {
        public UpdateUserModelValidator()
        {
            RuleFor(x => x.UserName).NotEmpty().WithMessage("用户名不能为空");
            RuleFor(x => x.Nickname).NotEmpty().WithMessage("姓名不能为空");
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage("车间编码不能为空");
            RuleFor(x => x.AreaDesc).NotEmpty().WithMessage("车间描述不能为空");
        }
    }
}
