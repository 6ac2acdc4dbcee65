/*
 * Checks a time-range query: both ends must be given, the end must not come before the start, and
 * the span may be at most one calendar month.
 */
using System;
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 生产制造记录统计验证器
    /// </summary>
    public class MakingProductValidator : AbstractValidator<MakingProductModel>
    {
        public MakingProductValidator()
        {
            RuleFor(x => x.BeginTime).NotEmpty().WithMessage("开始时间不能为空");
            RuleFor(x => x.EndTime).NotEmpty().WithMessage("结束时间不能为空")
                .Must(ValidateTime).WithMessage("开始时间不能大于结束时间")
                .Must(ValidateTimeSpan).WithMessage("时间跨度不能大于一个月");
            
        }

        /// <summary>
        /// Returns true when either time is empty, so only the NotEmpty rules report missing values
        /// and nothing empty is parsed. Equal times pass.
        /// </summary>
        private bool ValidateTime(MakingProductModel model, string value)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(model.BeginTime))
                return true;
            return DateTime.Parse(value) >= DateTime.Parse(model.BeginTime);
        }

        private bool ValidateTimeSpan(MakingProductModel model, string value)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(model.BeginTime))
                return true;
            // AddMonths keeps the day of the month and clamps to the last day when the next month
            // is shorter.
            return DateTime.Parse(value) <= DateTime.Parse(model.BeginTime).AddMonths(1);
        }
    }
}
