/*
 * Requires SerialNo, WksId, ProcessCode and ClassTime on a PassingStationModel to be non-empty.
 * Each rule is independent and adds its own Lang.KH2 message, so a request missing all four gets
 * four messages.
 */
using System.Security.Cryptography;
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    ///  过站验证模型
    /// </summary>
    public class PassingStationValidator : FluentValidation.AbstractValidator<PassingStationModel>
    {
       
        public PassingStationValidator()
        {
            this.RuleFor(x => x.SerialNo)
               .NotEmpty()
               .WithMessage(Lang.KH2(20520, "请选择序列号"));

            this.RuleFor(x => x.WksId)
              .NotEmpty()
              .WithMessage(Lang.KH2(40132, "请选择机台号"));

            this.RuleFor(x => x.ProcessCode)
              .NotEmpty()
              .WithMessage(Lang.KH2(20521, "请选择站点编号"));

            // If ClassTime is a value type, its default value also fails.
            this.RuleFor(x => x.ClassTime)
              .NotEmpty()
              .WithMessage(Lang.KH2(40130, "请选择班组时间"));

        }
    }
}
