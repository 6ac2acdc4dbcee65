/*
 * Requires WksCode and WorkerOrder on a DeleteQTimeWoModel, while AreaCode, Uom and IsOk, required
 * by the add check, are not checked.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class DeleteQTimeWoModelValidator : AbstractValidator<DeleteQTimeWoModel>
    {
        public DeleteQTimeWoModelValidator()
        {
            RuleFor(x => x.WksCode).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            
            RuleFor(x => x.WorkerOrder).NotEmpty().WithMessage(Lang.KH2(20387, "请输入工单"));

        }


    }
}
