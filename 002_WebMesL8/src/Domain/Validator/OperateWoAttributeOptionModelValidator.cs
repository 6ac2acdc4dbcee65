/*
 * Requires a non-empty Name and a positive Id on an OperateWoAttributeOptionModel. Unlike the
 * other validators here, its messages are plain strings and do not go through Lang.KH2.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 工单属性选择验证模型
    /// </summary>
    public class OperateWoAttributeOptionModelValidator : FluentValidation.AbstractValidator<OperateWoAttributeOptionModel>
    {
       
        public OperateWoAttributeOptionModelValidator()
        {
            this.RuleFor(c => c.Name)
                    .NotEmpty()
                    .WithMessage("请输入属性名称");
            // An Id of 0, the default for a numeric value, is rejected, as is any negative Id.
            this.RuleFor(x => x.Id)
                .GreaterThan(0)
                .WithMessage("请正确选择工单");
        }
    }
}
