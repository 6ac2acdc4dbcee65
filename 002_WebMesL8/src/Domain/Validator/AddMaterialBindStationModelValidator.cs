/*
 * Rejects an AddMaterialBindStationModel unless ProcessCode, PartTypeCode and CreateUser are all
 * non-blank, reporting each missing field with its own message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddMaterialBindStationModelValidator : AbstractValidator<AddMaterialBindStationModel>
    {
        public AddMaterialBindStationModelValidator()
        {
            RuleFor(x => x.ProcessCode).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            RuleFor(x => x.PartTypeCode).NotEmpty().WithMessage(Lang.KH2(20342, "请选择材料类别"));
            // CreateUser is held to the same non-empty rule as the two codes, so a model with both
            // codes set but no user still fails.
            RuleFor(x => x.CreateUser).NotEmpty().WithMessage(Lang.KH2(20343, "用户未登录"));

        }
    }
}
