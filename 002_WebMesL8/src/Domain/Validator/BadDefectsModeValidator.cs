/*
 * Validates a BadDefectsMode request: serialNber, wksId and defectTypeId must each be non-empty.
 * NotEmpty rejects null, empty or whitespace strings and default values such as 0.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 不良报废Reqeust验证
    /// </summary>
    public class BadDefectsModeValidator : AbstractValidator<BadDefectsMode>
    {
        public BadDefectsModeValidator()
        {

            RuleFor(x => x.serialNber).NotEmpty().WithMessage(Lang.KH2(20369, "请扫描组件号"));
            RuleFor(x => x.wksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.defectTypeId).NotEmpty().WithMessage("请选择不良项目Id");

        }
    }
}
