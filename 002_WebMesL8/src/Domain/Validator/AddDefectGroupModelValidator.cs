/*
 * Rejects an AddDefectGroupModel whose Name or Desc is null, empty or whitespace, with a separate
 * message for each field.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddDefectGroupModelValidator : AbstractValidator<AddDefectGroupModel>
    {
        public AddDefectGroupModelValidator()
        {
            // NotEmpty is checked for Name and Desc independently, so both messages can appear at
            // once.
            RuleFor(x => x.Name).NotEmpty().WithMessage(Lang.KH2(20377,"请输入大类编码"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(20376,"请输入大类描述"));
        }
    }
}
