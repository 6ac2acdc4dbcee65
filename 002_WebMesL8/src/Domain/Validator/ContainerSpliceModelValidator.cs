/*
 * Checks a ContainerSpliceModel request with the same rules as ContainerInModelValidator, except
 * that a single PalletNbr is required instead of a pallet list. Failures are collected per rule
 * with Lang.KH2 messages.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 柜拼柜/柜号验证模型
    /// </summary>
    public class ContainerSpliceModelValidator : FluentValidation.AbstractValidator<ContainerSpliceModel>
    {
       
        public ContainerSpliceModelValidator()
        {
            this.RuleFor(x => x.PalletNbr)
                .NotEmpty()
                .WithMessage(Lang.KH2(130650, "托盘号不能为空"));

            this.RuleFor(x => x.RuleString)
              .NotEmpty()
              .WithMessage(Lang.KH2(20528, "拼柜规则不能为空"));

            this.RuleFor(x => x.ContainerNbr)
             .NotEmpty()
             .WithMessage(Lang.KH2(20530, "柜号不能为空"));

            // GreaterThan(0) is strict, so a count of 0 is rejected.
            this.RuleFor(x => x.ContainerNum)
             .GreaterThan(0)
             .WithMessage(Lang.KH2(20531, "柜号数量必须大于0"));
        }
    }
}
