/*
 * Requires AreaCode, WksCode, Uom and IsOk on an AddQTimeWksModel, and gives each failing property
 * its own Lang.KH2 message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddQTimeWksModelValidator : AbstractValidator<AddQTimeWksModel>
    {

        public AddQTimeWksModelValidator() {
            
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage(Lang.KH2(20061, "请选择车间"));
            RuleFor(x => x.WksCode).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            RuleFor(x => x.Uom).NotEmpty().WithMessage(Lang.KH2(20385, "请输入时间"));
            // NotEmpty also fails a value type left at its default value, so if IsOk is a bool,
            // false is rejected.
            RuleFor(x => x.IsOk).NotEmpty().WithMessage(Lang.KH2(20365, "请选择是否启用"));
        }


    }
}
