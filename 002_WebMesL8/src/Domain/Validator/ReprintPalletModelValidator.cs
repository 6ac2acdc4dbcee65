/*
 * Rejects a pallet reprint request unless both the template code and the pallet number are
 * non-empty, using localized messages looked up by key.
 */
using WebMes_L8.Domain.ViewModel;
using FluentValidation;

namespace WebMes_L8.Domain.Validator
{
    public class ReprintPalletModelValidator : AbstractValidator<ReprintPalletModel>
    {
        public ReprintPalletModelValidator()
        {
            RuleFor(x => x.TemplateCode).NotEmpty().WithMessage(Lang.KH("唛头格式.TitleTools20227"));
            RuleFor(x => x.PalletNbr).NotEmpty().WithMessage(Lang.KH("L8.BoxQuery.Empty"));
          
        }

    }


}
