/*
 * Requires both WksId and DirName on a DelCfgElMappingModel, and fails a null, empty or
 * whitespace-only value with a Lang.KH2 message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class DelCfgElMappingModelValidator : AbstractValidator<DelCfgElMappingModel>
    {
        public DelCfgElMappingModelValidator()
        {
            RuleFor(x => x.WksId).NotEmpty().WithMessage(Lang.KH2(20583, "机台号选择错误"));
            RuleFor(x => x.DirName).NotEmpty().WithMessage(Lang.KH2(20584, "目录名选择错误"));
        }
    }
}
