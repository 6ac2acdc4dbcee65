/*
 * Requires WksCode, AreaCode and IsOk on an UpdateQTimeWksModel, while Uom, required when adding,
 * is not checked, so it may be left empty.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateQTimeWksModelValidator : AbstractValidator<UpdateQTimeWksModel>
    {
        public UpdateQTimeWksModelValidator() {
            RuleFor(x => x.WksCode).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage(Lang.KH2(20061, "请选择车间"));
            RuleFor(x => x.IsOk).NotEmpty().WithMessage(Lang.KH2(20365, "请选择是否启用"));

        }

    }
}
