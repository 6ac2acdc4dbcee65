/*
 * Two validators apply the same pair of rules to the single and the multiple EL report query
 * models: elType and elSource must be non-empty.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class GetELReportModelValidator : AbstractValidator<GetELReportModel>
    {
        public GetELReportModelValidator()
        {
            RuleFor(x => x.elType).NotEmpty().WithMessage(Lang.KH2(20413, "el查询条件站点类型不能为空"));
            RuleFor(x => x.elSource).NotEmpty().WithMessage(Lang.KH2(20414, "el查询条件单次/多次不能为空"));
        }
    }
    /// <summary>
    /// Repeats the rules and message keys above; keep the two in step if both queries must accept
    /// the same input.
    /// </summary>
    public class GetELReportMultipleValidator : AbstractValidator<GetELReportMultipleModel>
    {
        public GetELReportMultipleValidator()
        {
            RuleFor(x => x.elType).NotEmpty().WithMessage(Lang.KH2(20413, "el查询条件站点类型不能为空"));
            RuleFor(x => x.elSource).NotEmpty().WithMessage(Lang.KH2(20414, "el查询条件单次/多次不能为空"));
        }
    }
}
