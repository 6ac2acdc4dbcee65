/*
 * Requires WksId, DirName and Grade on a MappingAddModel, and rejects each one with a Lang.KH2
 * message if it is null, empty or whitespace.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class MappingAddModelValidator : AbstractValidator<MappingAddModel>
    {
        public MappingAddModelValidator()
        {
            RuleFor(x => x.WksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.DirName).NotEmpty().WithMessage(Lang.KH2(20588, "请输入目录名"));
            // Grade reuses code 20580, which the ElGrade checks also use.
            RuleFor(x => x.Grade).NotEmpty().WithMessage(Lang.KH2(20580, "请选择EL等级"));
        }
    }
}
