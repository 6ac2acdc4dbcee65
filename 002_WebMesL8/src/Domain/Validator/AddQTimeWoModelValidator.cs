/*
 * Requires AreaCode, WksCode, WorkerOrder, Uom and IsOk on an AddQTimeWoModel: the same checks as
 * AddQTimeWksModelValidator, plus WorkerOrder.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddQTimeWoModelValidator : AbstractValidator<AddQTimeWoModel>
    {
        public AddQTimeWoModelValidator()
        {
          
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage(Lang.KH2(20061, "请选择车间"));
            RuleFor(x => x.WksCode).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            RuleFor(x => x.WorkerOrder).NotEmpty().WithMessage(Lang.KH2(20387, "请输入工单"));
            RuleFor(x => x.Uom).NotEmpty().WithMessage(Lang.KH2(20385, "请输入时间"));
            // If IsOk is a value type, its default value counts as empty and fails here.
            RuleFor(x => x.IsOk).NotEmpty().WithMessage(Lang.KH2(20365, "请选择是否启用"));

        }


    }
}
