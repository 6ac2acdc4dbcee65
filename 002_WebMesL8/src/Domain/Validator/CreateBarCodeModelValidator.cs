/*
 * Holds three validators for the same CreateBarCodeModel, each checking a different set of fields,
 * so the caller picks the one that matches how codes are being generated. All three require a
 * print template, a product code, a work order and a RepeatTime of at least 1. Where the
 * validators check the same field, they use the same message id and Lang.KH2 text.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// Only this validator requires AreaCode. It checks the start serial but not the end serial or
    /// the prefix.
    /// </summary>
    public class CreateBarCodeModelValidator: AbstractValidator<CreateBarCodeModel>
    {

        public CreateBarCodeModelValidator() {
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage(Lang.KH2(21019, "车间不能为空，请先选择站点"));
            RuleFor(x => x.BeginWaterCode).NotEmpty().WithMessage(Lang.KH2(21002, "请输入起始流水码"));
            RuleFor(x => x.CreateCount).GreaterThan(0).WithMessage(Lang.KH2(21004, "生码数量必须大于0"));
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(21008, "工单不能为空，请选择工单"));
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage(Lang.KH2(21007, "产品编码不能为空，请选择工单"));
            RuleFor(x => x.MarkLabelName).NotEmpty().WithMessage(Lang.KH2(21005, "打印模板不能为空，请选择打印模板"));
            RuleFor(x => x.RepeatTime).GreaterThan(0).WithMessage(Lang.KH2(21006, "生码重复次数必须大于0"));
        }
    }

    public class CreateBarCodeOemModelValidator : AbstractValidator<CreateBarCodeModel>
    {

        public CreateBarCodeOemModelValidator()
        {
            RuleFor(x => x.Prefix).NotEmpty().WithMessage(Lang.KH2(21000, "请输入前缀"));
            // GreaterThan(1) means a length of 0 or 1 fails and 2 or more passes, which matches
            // the message forbidding fewer than two digits.
            RuleFor(x => x.WaterCodeLength).GreaterThan(1).WithMessage(Lang.KH2(21001, "流水码位数不允许2位以下"));
            RuleFor(x => x.BeginWaterCode).NotEmpty().WithMessage(Lang.KH2(21002, "请输入起始流水码"));
            RuleFor(x => x.EndWaterCode).NotEmpty().WithMessage(Lang.KH2(21003, "请输入结束流水码"));
            RuleFor(x => x.CreateCount).GreaterThan(0).WithMessage(Lang.KH2(21004, "生码数量必须大于0"));
            RuleFor(x => x.MarkLabelName).NotEmpty().WithMessage(Lang.KH2(21005, "打印模板不能为空，请选择打印模板"));
            RuleFor(x => x.RepeatTime).GreaterThan(0).WithMessage(Lang.KH2(21006, "生码重复次数必须大于0"));
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage(Lang.KH2(21007, "产品编码不能为空，请选择工单"));
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(21008, "工单不能为空，请选择工单"));
        }
    }

    /// <summary>
    /// Checks no serial, prefix, count or area fields, only the four that all three validators
    /// share.
    /// </summary>
    public class CreateBarCodeMessyModelValidator : AbstractValidator<CreateBarCodeModel>
    {

        public CreateBarCodeMessyModelValidator()
        {

            RuleFor(x => x.MarkLabelName).NotEmpty().WithMessage(Lang.KH2(21005, "打印模板不能为空，请选择打印模板"));
            RuleFor(x => x.RepeatTime).GreaterThan(0).WithMessage(Lang.KH2(21006, "生码重复次数必须大于0"));
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage(Lang.KH2(21007, "产品编码不能为空，请选择工单"));
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(21008, "工单不能为空，请选择工单"));
        }
    }
}
