/*
 * Requires a print template, a first barcode and a reprint reason for a reprint request, plus a
 * RepeatTime of at least 1.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 重打条码规则验证类
    /// </summary>
    public class ReprintBarCodeModelValidator : AbstractValidator<ReprintBarCodeModel>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReprintBarCodeModelValidator()
        {
            RuleFor(x => x.MarkLabelName).NotEmpty().WithMessage(Lang.KH2(21005, "打印模板不能为空，请选择打印模板"));
            RuleFor(x => x.FirstBarCode).NotEmpty().WithMessage(Lang.KH2(20671, "起始条码不能为空"));
            // Reuses message ids 21005 and 21006 with the same texts as the barcode creation
            // validators.
            RuleFor(x => x.RepeatTime).GreaterThan(0).WithMessage(Lang.KH2(21006, "生码重复次数必须大于0"));
            RuleFor(x => x.ReprintReason).NotEmpty().WithMessage(Lang.KH2(21041, "请填写补打原因"));
        }
    }
}
