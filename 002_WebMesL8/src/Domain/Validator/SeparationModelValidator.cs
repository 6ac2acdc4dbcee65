/*
 * Checks a SeparationModel: FirstSerial, ClassTime, WksId, ShiftType and ProcessCode must be
 * non-empty, and RepeatTime must be positive.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class SeparationModelValidator : AbstractValidator<SeparationModel>
    {
        public SeparationModelValidator()
        {
            RuleFor(x => x.FirstSerial).NotEmpty().WithMessage(Lang.KH2(20868,"初始序列号不能为空"));
            RuleFor(x => x.ClassTime).NotEmpty().WithMessage(Lang.KH2(20869, "请输入班组时间"));
            RuleFor(x => x.WksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.ShiftType).NotEmpty().WithMessage(Lang.KH2(20018, "请选择班次"));
            RuleFor(x => x.ProcessCode).NotEmpty().WithMessage(Lang.KH2(40159, "站点不能为空"));
            // A RepeatTime of 0 or below fails, so at least one repetition is required.
            RuleFor(x => x.RepeatTime).GreaterThan(0).WithMessage(Lang.KH2(20870, "重复次数必须大于0"));
        }
    }
}
