/*
 * Applies the same three checks as the update model above, an Id above zero plus non-empty Remark
 * and CheckData, and also requires non-empty Attribute and Code, each rule carrying its own
 * message.
 */
using FluentValidation;
using Newtonsoft.Json;
using System;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateCodeRuleDetailNewModelValidator : AbstractValidator<UpdateCodeRuleDetailNewModel>
    {
        public UpdateCodeRuleDetailNewModelValidator()
        {
            RuleFor(x => x.Id).GreaterThan(0).WithMessage(Lang.KH2(20761, "编码规则选择错误"));
            RuleFor(x => x.Remark).NotEmpty().WithMessage(Lang.KH2(20371, "编码不能为空"));
            RuleFor(x => x.CheckData).NotEmpty().WithMessage(Lang.KH2(20762, "验证编码不能为空"));
            RuleFor(x => x.Attribute).NotEmpty().WithMessage(Lang.KH2(20814, "编码规则类型不能为空"));
            RuleFor(x => x.Code).NotEmpty().WithMessage(Lang.KH2(20815, "编码类型不能为空"));
        }
    }
}
