/*
 * Validates a QualityReleaseModel: SerialNbr and ExteriorGrade must both be non-empty, so a
 * release without a scanned serial or a chosen appearance grade fails.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;


namespace WebMes_L8.Domain.Validator
{
    public class QualityReleaseModelValidator : AbstractValidator<QualityReleaseModel>
    {
        public QualityReleaseModelValidator()
        {

            RuleFor(x => x.SerialNbr).NotEmpty().WithMessage(Lang.KH2(20369, "请扫描组件号"));
            RuleFor(x => x.ExteriorGrade).NotEmpty().WithMessage(Lang.KH2(20370, "请选择外观等级"));

        }
    }
}
