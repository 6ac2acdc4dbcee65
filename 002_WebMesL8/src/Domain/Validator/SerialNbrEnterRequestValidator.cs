/*
 * Validates a SerialNbrEnterRequest: serialNber, wksId, shiftType, wksType and ClassTime must each
 * be non-empty. Failures are collected rather than stopping at the first, so one response can list
 * all five.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 接收良品入站Reqeust验证
    /// </summary>
    public class SerialNbrEnterRequestValidator : AbstractValidator<SerialNbrEnterRequest>
    {
        public SerialNbrEnterRequestValidator()
        {
            RuleFor(x => x.serialNber).NotEmpty().WithMessage("请选择组件序列号");
            RuleFor(x => x.wksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.shiftType).NotEmpty().WithMessage("请选择班组");
            RuleFor(x => x.wksType).NotEmpty().WithMessage(Lang.KH2(20652, "请选择站点代码"));
            RuleFor(x => x.ClassTime).NotEmpty().WithMessage(Lang.KH2(40130, "请选择班组时间"));

        }
    }
}
