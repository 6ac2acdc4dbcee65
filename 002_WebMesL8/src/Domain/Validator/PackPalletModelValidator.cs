/*
 * Validates a PackPalletModel: seven fields must be non-empty, and RepeatTime and PackNum must be
 * above zero. FluentValidation runs every rule, so one invalid request can produce up to nine
 * messages, in the order the rules are declared.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 托盘包装验证模型
    /// </summary>
    public class PackPalletModelValidator : FluentValidation.AbstractValidator<PackPalletModel>
    {
       
        public PackPalletModelValidator()
        {
            this.RuleFor(x => x.SerialCode)
                .NotEmpty()
                .WithMessage(Lang.KH2(131361, "序列号不能为空"));

            // If ClassTime is a value type, its default value counts as empty and fails.
            this.RuleFor(x => x.ClassTime)
               .NotEmpty()
               .WithMessage(Lang.KH2(20869, "请输入班组时间"));

            this.RuleFor(x => x.WksId)
              .NotEmpty()
              .WithMessage(Lang.KH2(50554, "请选择机台号"));

            this.RuleFor(x => x.ShiftType)
              .NotEmpty()
              .WithMessage(Lang.KH2(20018, "请选择班次"));

            this.RuleFor(x => x.ProcessCode)
              .NotEmpty()
              .WithMessage(Lang.KH2(40159, "站点不能为空"));

            this.RuleFor(x => x.TemplateCode)
              .NotEmpty()
              .WithMessage(Lang.KH2(20930, "打印模板不能为空"));

            this.RuleFor(x => x.AreaCode)
              .NotEmpty()
              .WithMessage(Lang.KH2(20061, "请选择车间"));

            // Both counts use a strict bound: 0 or a negative number fails, and 1 passes.
            this.RuleFor(x => x.RepeatTime)
               .GreaterThan(0)
               .WithMessage(Lang.KH2(20870, "重复次数必须大于0"));

            this.RuleFor(x => x.PackNum)
              .GreaterThan(0)
              .WithMessage(Lang.KH2(20932, "包装数量必须大于0"));

        }
    }

}
