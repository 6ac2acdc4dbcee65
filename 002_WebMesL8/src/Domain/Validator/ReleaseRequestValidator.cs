/*
 * Validates a ReleaseRequest by requiring serialNber, exGrade, wksId, shiftType, wksType and
 * ClassTime to be non-empty. All six rules are evaluated, so each missing field adds its own
 * message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 等级放行Reqeust验证
    /// </summary>
    public class ReleaseRequestValidator : AbstractValidator<ReleaseRequest>
    {
        public ReleaseRequestValidator()
        {

            RuleFor(x => x.serialNber).NotEmpty().WithMessage(Lang.KH2(20650, "请选择组件序列号"));
            // exGrade is only checked for presence, so any non-empty grade passes.
            RuleFor(x => x.exGrade).NotEmpty().WithMessage(Lang.KH2(20651, "请选择判定等级"));
            RuleFor(x => x.wksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.shiftType).NotEmpty().WithMessage(Lang.KH2(20023, "请选择班组"));
            RuleFor(x => x.wksType).NotEmpty().WithMessage(Lang.KH2(20652, "请选择站点代码"));
            RuleFor(x => x.ClassTime).NotEmpty().WithMessage(Lang.KH2(40130, "请选择班组时间"));

        }
    }
}
