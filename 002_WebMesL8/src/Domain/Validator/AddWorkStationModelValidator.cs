/*
 * Requires AreaCode, ProcessCode, WksId and WksDesc on an AddWorkStationModel.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddWorkStationModelValidator : AbstractValidator<AddWorkStationModel>
    {
        public AddWorkStationModelValidator()
        {
            // These messages are fixed Chinese literals that are not passed through Lang.KH2, so
            // they stay the same whatever Lang.KH2 would return.
            RuleFor(x => x.AreaCode).NotEmpty().WithMessage("请选择车间");
            RuleFor(x => x.ProcessCode).NotEmpty().WithMessage("请选择站点类型");
            RuleFor(x => x.WksId).NotEmpty().WithMessage("请输入站点编码");
            RuleFor(x => x.WksDesc).NotEmpty().WithMessage("请输入站点描述");
        }
    }
}
