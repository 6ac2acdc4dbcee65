/*
 * Requires WksId, ShiftType and ClassTime on a PassNumMode to be non-empty, and reports a separate
 * Lang.KH2 message for each missing field.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// WKS机台/客户产品当前班组累计过站数验证模型
    /// </summary>
    public class GetPassNumModeValidator : FluentValidation.AbstractValidator<PassNumMode>
    {
       
        public GetPassNumModeValidator()
        {
            this.RuleFor(x => x.WksId)
                .NotEmpty()
                .WithMessage(Lang.KH2(20522,"机台编号不能为空"));

            this.RuleFor(x => x.ShiftType)
              .NotEmpty()
              .WithMessage(Lang.KH2(20526, "班组编号不能为空"));

            // If ClassTime is a value type such as a date, its default value also fails NotEmpty.
            this.RuleFor(x => x.ClassTime)
             .NotEmpty()
             .WithMessage(Lang.KH2(20527, "班组时间不能为空"));
        }
    }
}
