/*
 * Holds three validators: one for adding a family entry, one for a work-order attribute option and
 * one for a rule attribute option. The first two also require a non-empty UserName and fail with a
 * login prompt when no operator is set. The third instead requires name, code and sql.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddDfFamilyModelValidator : AbstractValidator<AddDfFamilyModel>
    {
        public AddDfFamilyModelValidator()
        {
            RuleFor(c => c.UserName).NotEmpty().WithMessage("无法获取到操作人，请先登录");
            RuleFor(c => c.FamilyCode).NotEmpty().WithMessage("请输入标签编码");
            RuleFor(c => c.Description).NotEmpty().WithMessage("请输入标签描述");
        }
    }
    public class AddWoAttributeOptionModelValidator : AbstractValidator<AddWoAttributeOptionModel>
    {
        public AddWoAttributeOptionModelValidator()
        {
            RuleFor(c => c.UserName).NotEmpty().WithMessage("无法获取到操作人，请先登录");
            RuleFor(c => c.Name).NotEmpty().WithMessage("请输入属性名称");
            RuleFor(c => c.Code).NotEmpty().WithMessage("请输入属性代码");
        }
    }
    public class AddRuleAttributeOptionModelValidator : AbstractValidator<AddRuleAttributeOptionModel>
    {
        public AddRuleAttributeOptionModelValidator()
        {
            // This model's properties are lowercase, and the sql rule only checks that the text is
            // non-empty, not what it contains.
            RuleFor(c => c.name).NotEmpty().WithMessage("请输入属性名称");
            RuleFor(c => c.code).NotEmpty().WithMessage("请输入属性编码");
            RuleFor(c => c.sql).NotEmpty().WithMessage("请输入执行sql");
        }
    }
}
