/*
 * Requires the type, workshop code and workshop description of an UpdateSelectionModel to be
 * non-empty. Each message is produced by Lang.KH2 once, when the validator is constructed.
 */
using FluentValidation;
using System;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateSelectionModelValidator: AbstractValidator<UpdateSelectionModel>
    {
        public UpdateSelectionModelValidator()
        {
            RuleFor(x => x.Type).NotEmpty().WithMessage(Lang.KH2(20514, "类型不能为空"));
            RuleFor(x => x.ChangeCode).NotEmpty().WithMessage(Lang.KH2(20515, "车间编码不能为空"));
            RuleFor(x => x.ChangeDesc).NotEmpty().WithMessage(Lang.KH2(20516, "车间描述不能为空"));
        }
    }
}
