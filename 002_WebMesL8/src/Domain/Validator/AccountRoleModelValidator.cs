/*
 * Six validators guard role, button-group and menu binding requests, each with a single rule on
 * the field that identifies the user, role or group.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateUserRoleModelValidator : AbstractValidator<UpdateUserRoleModel>
    {
        public UpdateUserRoleModelValidator()
        {
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20663,"用户名不能为空"));
        }
    }

    public class AddUserRoleBatchModelValidator : AbstractValidator<AddUserRoleBatchModel>
    {
        public AddUserRoleBatchModelValidator()
        {
            // GreaterThan(0) rejects 0 and negatives, so a RoleId left at its default of 0 fails
            // with the select-role message.
            RuleFor(x => x.RoleId).GreaterThan(0).WithMessage(Lang.KH2(20664,"必须选择角色"));
        }
    }

    public class UpdateBtnGroupUserModelValidator : AbstractValidator<UpdateBtnGroupUserModel>
    {
        public UpdateBtnGroupUserModelValidator()
        {
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20663,"用户名不能为空"));
        }
    }

    public class AddBtnGroupBatchModelValidator : AbstractValidator<AddBtnGroupBatchModel>
    {
        public AddBtnGroupBatchModelValidator()
        {
            // NotEmpty rejects null, blank text, or the default value of BtnGroupId's type, such
            // as 0 for a number.
            RuleFor(x => x.BtnGroupId).NotEmpty().WithMessage(Lang.KH2(20666,"必须选择按钮组"));
        }
    }

    public class UpdateGroupBindButtonValidator : AbstractValidator<UpdateGroupBindButton>
    {
        public UpdateGroupBindButtonValidator()
        {
            RuleFor(x => x.GroupId).NotEmpty().WithMessage(Lang.KH2(20665,"按钮组不能为空"));
        }
    }

    public class UpdateRoleBindMenuModelValidator : AbstractValidator<UpdateRoleBindMenuModel>
    {
        public UpdateRoleBindMenuModelValidator()
        {
            // Same bound as the batch rule above: RoleId 1 passes, 0 fails.
            RuleFor(x => x.RoleId).GreaterThan(0).WithMessage(Lang.KH2(20667,"请选择角色"));
        }
    }
}
