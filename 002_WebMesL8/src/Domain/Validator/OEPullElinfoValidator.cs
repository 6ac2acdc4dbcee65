/*
 * Requires panltId and elPicPath on an OEPullElinfo to be non-empty. Both rules are checked even
 * when the first fails, so up to two messages are returned.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// EL质检数据(OE)验证模型
    /// </summary>
    public class OEPullElinfoValidator : FluentValidation.AbstractValidator<OEPullElinfo>
    {
       
        public OEPullElinfoValidator()
        {
            this.RuleFor(x => x.panltId)
                .NotEmpty()
                .WithMessage(Lang.KH2(130750, "请选择代工厂"));

            this.RuleFor(x => x.elPicPath)
              .NotEmpty()
              .WithMessage(Lang.KH2(20532, "请传入EL路径"));
        }
    }
}
