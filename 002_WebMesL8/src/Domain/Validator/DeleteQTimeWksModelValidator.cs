/*
 * Requires WksCode and AreaCode on a DeleteQTimeWksModel, and fails each one with its own Lang.KH2
 * message when it is null, empty or whitespace.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class DeleteQTimeWksModelValidator : AbstractValidator<DeleteQTimeWksModel>
    {

        public DeleteQTimeWksModelValidator() {
            RuleFor(x => x.WksCode).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage(Lang.KH2(20061, "请选择车间"));

        }

    }
}
