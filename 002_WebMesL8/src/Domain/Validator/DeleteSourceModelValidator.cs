/*
 * Checks a DeleteSourceModel: GroupName, SourceValue and SourceDesc must be non-blank and SourceId
 * must be positive.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;
namespace WebMes_L8.Domain.Validator
{
    public class DeleteSourceModelValidator:AbstractValidator<DeleteSourceModel>
    {
        public DeleteSourceModelValidator()
        {
            RuleFor(x => x.GroupName).NotEmpty().WithMessage(Lang.KH2(131795,"组名不能为空"));
            RuleFor(x => x.SourceValue).NotEmpty().WithMessage(Lang.KH2(20371, "编码不能为空"));
            RuleFor(x => x.SourceDesc).NotEmpty().WithMessage(Lang.KH2(20372, "描述不能为空"));
            // Each rule runs independently, so one call can report several failures; an id of 0 or
            // below fails here.
            RuleFor(x => x.SourceId).GreaterThan(0).WithMessage(Lang.KH2(20373, "Id错误"));
        }
    }
}
