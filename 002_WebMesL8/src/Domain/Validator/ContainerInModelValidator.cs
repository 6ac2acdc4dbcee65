/*
 * Checks a ContainerInModel request: three fields must be non-empty and ContainerNum must be
 * positive. All rules are registered in the constructor, and each failing rule adds its own
 * Lang.KH2 message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 柜拼柜/柜号验证模型
    /// </summary>
    public class ContainerInModelValidator : FluentValidation.AbstractValidator<ContainerInModel>
    {
       
        public ContainerInModelValidator()
        {
            // If PalletList is a collection, a list with no items fails NotEmpty just as null
            // does.
            this.RuleFor(x => x.PalletList)
                .NotEmpty()
                .WithMessage(Lang.KH2(130650, "托盘号不能为空"));

            this.RuleFor(x => x.RuleString)
              .NotEmpty()
              .WithMessage(Lang.KH2(20528, "拼柜规则不能为空"));

            this.RuleFor(x => x.ContainerNbr)
             .NotEmpty()
             .WithMessage(Lang.KH2(20530, "柜号不能为空"));

            // Zero and negative counts fail, so 1 is the smallest count accepted.
            this.RuleFor(x => x.ContainerNum)
             .GreaterThan(0)
             .WithMessage(Lang.KH2(20531, "柜号数量必须大于0"));
        }
    }
}
