/*
 * Validates a RequestMode by requiring serialNo, wksId and wksType to be non-empty. For strings,
 * whitespace-only values count as empty, so a serial made only of spaces fails.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;


namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 等级放行Reqeust验证
    /// </summary>
    public class RequestModeValidator : AbstractValidator<RequestMode>
    {
        public RequestModeValidator()
        {

            RuleFor(x => x.serialNo).NotEmpty().WithMessage(Lang.KH2(20369, "请扫描组件号"));
            RuleFor(x => x.wksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.wksType).NotEmpty().WithMessage(Lang.KH2(20652, "请选择站点代码"));

        }
    }
}
