/*
 * Validates a section code definition. The code and description are required, the changeable flag
 * must be 0 or 1, and the length and sequence must each be above zero.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class SectionCodeModelValidator: AbstractValidator<SectionCodeModel>
    {
        public SectionCodeModelValidator()
        {
           
            RuleFor(x => x.SectionCode).NotEmpty().WithMessage("编码不能为空");
            RuleFor(x => x.SectionDesc).NotEmpty().WithMessage("描述不能为空");
            RuleFor(x => x.SectionCodeChange).Must(ValidateCheckFlag).WithMessage("是否可变选择错误");
            RuleFor(x => x.SectionCodeLength).GreaterThan(0).WithMessage("长度必须大于0");
            RuleFor(x=> x.SectionCodeSeq).GreaterThan(0).WithMessage("排序必须大于0");
        }

        /// <summary>
        /// Only 0 and 1 pass, so any other integer fails the changeable-flag rule.
        /// </summary>
        private bool ValidateCheckFlag(int value)
        {
            return value == 1 || value == 0;
        }
    }
}
