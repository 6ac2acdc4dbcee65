/*
 * Requires a non-empty WorkOrder and Description and an Id above zero; unlike most validators
 * here, its messages are plain string literals passed straight to WithMessage.
 */
using FluentValidation;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateWoAttributeDataModelValidator : AbstractValidator<UpdateWoAttributeDataModel>
    {
        public UpdateWoAttributeDataModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单号不能为空");
            RuleFor(x => x.Description).NotEmpty().WithMessage("属性数据描述不能为空");
            RuleFor(x => x.Id).GreaterThan(0).WithMessage("属性数据选择错误");
        }
    }
}
