/*
 * Accepts a delete request only when its Id is above zero, so an Id left at 0 is rejected.
 */
using FluentValidation;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class DelWoSettingModelValidator : AbstractValidator<DelWoSettingModel>
    {
        public DelWoSettingModelValidator()
        {
            RuleFor(x => x.Id).GreaterThan(0).WithMessage(Lang.KH2(20823, "比对类型选择错误"));
        }
    }
}
