/*
 * Validates a shift time update: the shift type must be above zero, the start and end times must
 * be non-empty, and the next-day flag must be 0 or 1.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateShiftTimeModelValidator : AbstractValidator<UpdateShiftTimeModel>
    {
        public UpdateShiftTimeModelValidator()
        {
            RuleFor(x => x.ShiftType).GreaterThan(0).WithMessage("请选择班次");
            RuleFor(x => x.ShiftTime).NotEmpty().WithMessage("请输入开始时间");
            RuleFor(x => x.EndTime).NotEmpty().WithMessage("请输入结束时间");
            RuleFor(x => x.NextDay).Must(ValidateCheckFlag).WithMessage("是否隔天选择错误");
        }



        /// <summary>
        /// Only 0 and 1 pass, so for example a NextDay value of 2 fails.
        /// </summary>
        private bool ValidateCheckFlag(int value)
        {
            return value == 1 || value == 0;
        }
    }
}
