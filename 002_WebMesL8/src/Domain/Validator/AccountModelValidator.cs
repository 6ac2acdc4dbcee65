/*
 * Three FluentValidation validators check account forms: adding a user, changing a chosen user's
 * password, and changing one's own password. Each message comes from Lang.KH2, called with a
 * number and Chinese text when the validator is constructed, so an instance keeps the message it
 * got then.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddUserModelValidator : AbstractValidator<AddUserModel>
    {
        public AddUserModelValidator()
        {
            // NotEmpty rejects null, "" and whitespace-only text such as "  ".
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20663,"用户名不能为空"));

            RuleFor(x => x.Password).NotEmpty().WithMessage(Lang.KH2(20966,"密码不能为空"));

            RuleFor(x => x.Nickname).NotEmpty().WithMessage(Lang.KH2(21066,"姓名不能为空"));

            RuleFor(x => x.AreaCode).NotEmpty().WithMessage(Lang.KH2(20792,"车间编码不能为空"));

            RuleFor(x => x.AreaDesc).NotEmpty().WithMessage(Lang.KH2(20516,"车间描述不能为空"));

        }
    }


    public class ChangePasswordModelValidator : AbstractValidator<ChangePasswordModel>
    {
        public ChangePasswordModelValidator()
        {
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20657,"请选择用户"));
            RuleFor(x => x.OldPassword).NotEmpty().WithMessage(Lang.KH2(20658,"旧密码不能为空"));
            // Must receives the whole model, so the new value can be compared with OldPassword;
            // string comparison is ordinal and case-sensitive, so "Abc" after "abc" passes.
            RuleFor(x => x.NewPassword).NotEmpty().WithMessage(Lang.KH2(20659,"新密码不能为空")).Must(ValidatePassword).WithMessage(Lang.KH2(20660,"新旧密码不能相同"));

        }

        private bool ValidatePassword(ChangePasswordModel model, string value)
        {
            return value != model.OldPassword;
        }
    }



    public class ChangeSelfPasswordValidator : AbstractValidator<ChangeSelfPasswordModel>
    {
        public ChangeSelfPasswordValidator()
        {
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20657,"请选择用户"));
            RuleFor(x => x.OldPassword).NotEmpty().WithMessage(Lang.KH2(20658,"旧密码不能为空"));
            RuleFor(x => x.NewPassword).NotEmpty().WithMessage(Lang.KH2(20659,"新密码不能为空")).Must(ValidateOldPassword).WithMessage(Lang.KH2(20660,"新旧密码不能相同"));
            // ConfirmPassword must equal NewPassword exactly, so "abc" against "abc " fails.
            RuleFor(x => x.ConfirmPassword).NotEmpty().WithMessage(Lang.KH2(20661,"确认密码不能为空")).Must(ValidateConfirmPassword).WithMessage(Lang.KH2(20662,"两次输入密码不相同"));

        }

        private bool ValidateOldPassword(ChangeSelfPasswordModel model, string value)
        {
            return value != model.OldPassword;
        }

        private bool ValidateConfirmPassword(ChangeSelfPasswordModel model, string value)
        {
            return value == model.NewPassword;
        }
    }

}
