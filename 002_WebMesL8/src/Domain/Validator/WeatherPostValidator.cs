/*
 * Requires WeatherPostModel.Name to be non-blank, with a fixed message that does not go through
 * Lang.KH2.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class WeatherPostValidator : AbstractValidator<WeatherPostModel>
    {
        public WeatherPostValidator()
        {
            RuleFor(c => c.Name).NotEmpty().WithMessage("不能为空");
        }
    }

}
