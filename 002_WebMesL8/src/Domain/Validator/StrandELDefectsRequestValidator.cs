/*
 * Requires equipKey, virtulBarcode and aiResult on a StrandELDefectsRequest to be non-empty. No
 * format or allowed-value check is made, so any non-blank aiResult passes.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// EL接口实体验证模型
    /// </summary>
    public class StrandELDefectsRequestValidator : FluentValidation.AbstractValidator<StrandELDefectsRequest>
    {
       
        public StrandELDefectsRequestValidator()
        {
            // Null, empty and whitespace-only strings all fail NotEmpty, and each failure adds one
            // message.
            this.RuleFor(x => x.equipKey)
                .NotEmpty()
                .WithMessage(Lang.KH2(20533,"机台号(equipKey)不能为空"));

            this.RuleFor(x => x.virtulBarcode)
              .NotEmpty()
              .WithMessage(Lang.KH2(20534, "串检虚拟码(virtulBarcode)不能为空"));

            this.RuleFor(x => x.aiResult)
              .NotEmpty()
              .WithMessage(Lang.KH2(20535, "AI结果(aiResult)不能为空"));
        }
    }
}
