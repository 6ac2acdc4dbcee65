/*
 * Requires WksId and WksDesc on an UpdateWorkStationModel, with messages from Lang.KH2, unlike the
 * literal messages in AddWorkStationModelValidator.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateWorkStationModelValidator : AbstractValidator<UpdateWorkStationModel>
    {
        public UpdateWorkStationModelValidator()
        {
            RuleFor(x => x.WksId).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            RuleFor(x => x.WksDesc).NotEmpty().WithMessage(Lang.KH2(20585, "请输入站点描述"));
        }
    }
}
