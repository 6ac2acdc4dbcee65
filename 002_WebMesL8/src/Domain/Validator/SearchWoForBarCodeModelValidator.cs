/*
 * Requires AreaCode on a work order search; its message is a literal string rather than a Lang.KH2
 * lookup.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class SearchWoForBarCodeModelValidator : AbstractValidator<SearchWoForBarCodeModel>
    {
        public SearchWoForBarCodeModelValidator() {
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage("车间不能为空，请先选择站点");
        }
    }
}
