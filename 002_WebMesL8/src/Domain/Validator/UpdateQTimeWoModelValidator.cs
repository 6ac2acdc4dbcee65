/*
 * Requires WksCode, WorkerOrder and IsOk on an UpdateQTimeWoModel, while AreaCode and Uom,
 * required by AddQTimeWoModelValidator, are not checked.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateQTimeWoModelValidator : AbstractValidator<UpdateQTimeWoModel>
    {
        public UpdateQTimeWoModelValidator()
        {
            RuleFor(x => x.WksCode).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
           
            RuleFor(x => x.WorkerOrder).NotEmpty().WithMessage(Lang.KH2(20387, "请输入工单"));
            // If IsOk is a value type, its default value fails NotEmpty.
            RuleFor(x => x.IsOk).NotEmpty().WithMessage(Lang.KH2(20365, "请选择是否启用"));

        }
    }
}
