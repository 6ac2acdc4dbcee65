/*
 * Requires PalletOrSerial on a PalletTransToWoModel to be non-empty. It is the only rule, so any
 * value that is present passes validation, whatever its content.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 托盘/序列号更改工单验证模型
    /// </summary>
    public class PalletTransToWoModelValidator : FluentValidation.AbstractValidator<PalletTransToWoModel>
    {
       

        /// <summary>
        /// 实例化托盘验证模型
        /// </summary>
        public PalletTransToWoModelValidator()
        {
            this.RuleFor(x => x.PalletOrSerial)
                .NotEmpty()
                .WithMessage(Lang.KH2(21064,"托盘/序列号不能为空，请先输入托盘/序列号"));
        }
    }
}
