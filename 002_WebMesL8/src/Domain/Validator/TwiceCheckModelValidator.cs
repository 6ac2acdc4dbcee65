/*
 * Validates an InspectionTwiceCheckModel by requiring SerialNbr and WksId to be non-empty, using
 * the same message keys as the other validators here.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{

    public class TwiceCheckModelValidator : AbstractValidator<InspectionTwiceCheckModel>
    {
        public TwiceCheckModelValidator()
        {

            RuleFor(x => x.SerialNbr).NotEmpty().WithMessage(Lang.KH2(20369, "请扫描组件号"));
            RuleFor(x => x.WksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));

        }
    }
}
