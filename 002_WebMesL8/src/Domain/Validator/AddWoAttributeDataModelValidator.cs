/*
 * Checks a request to add work-order attribute data: AttributeId must be above zero, and
 * WorkOrder, Code, Description and UserName must be non-empty, which in FluentValidation also
 * rejects null and whitespace-only text.
 */
using FluentValidation;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddWoAttributeDataModelValidator : AbstractValidator<AddWoAttributeDataModel>
    {
        public AddWoAttributeDataModelValidator()
        {
            RuleFor(x => x.AttributeId).GreaterThan(0).WithMessage(Lang.KH2(20807, "工单属性选择异常"));
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(20808, "工单号不能为空"));
            RuleFor(x => x.Code).NotEmpty().WithMessage(Lang.KH2(20809, "属性数据编码不能为空"));
            RuleFor(x => x.Description).NotEmpty().WithMessage(Lang.KH2(20810, "属性数据描述不能为空"));
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20811, "操作人不能为空"));
        }
    }
}
