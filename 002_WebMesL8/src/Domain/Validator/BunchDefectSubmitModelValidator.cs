/*
 * Validates a BunchDefectSubmitModel by requiring SerialNbr and WksId to be non-empty. Each
 * failing rule adds its own message, so a request missing both yields two errors.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;


namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 批量报废提交页面校验
    /// </summary>
    public class BunchDefectSubmitModelValidator : AbstractValidator<BunchDefectSubmitModel>
    {
        public BunchDefectSubmitModelValidator()
        {

            RuleFor(x => x.SerialNbr).NotEmpty().WithMessage(Lang.KH2(20369, "请扫描组件号"));
            RuleFor(x => x.WksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));

        }
    }
}
