/*
 * Validates new-menu requests: name and path must be non-blank and ManagerId must not be negative.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddMenuModelValidator : AbstractValidator<AddMenuModel>
    {
        public AddMenuModelValidator()
        {
            RuleFor(x => x.Name).NotEmpty().WithMessage(Lang.KH2(20668,"菜单名不能为空"));
            RuleFor(x => x.Path).NotEmpty().WithMessage(Lang.KH2(20669,"菜单地址不能为空"));
            // GreaterThan(-1) lets 0 pass while -1 fails, so ManagerId must be zero or more.
            RuleFor(x => x.ManagerId).GreaterThan(-1).WithMessage(Lang.KH2(20670,"请选择上级菜单"));
        }

    }
}
