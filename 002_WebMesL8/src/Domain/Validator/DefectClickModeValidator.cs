/*
 * Validates a DefectClickMode request by requiring the serial number, defect type id, wksId,
 * shiftType, workorder and ClassTime to be non-empty. All six rules are evaluated, so every
 * missing field is reported, some with plain-text messages and others through Lang.KH2.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 不良报废Reqeust验证
    /// </summary>
    public class DefectClickModeValidator : AbstractValidator<DefectClickMode>
    {

        public DefectClickModeValidator()
        {

            RuleFor(x => x.serialNber).NotEmpty().WithMessage("请选择组件序列号");
            RuleFor(x => x.defectTypeId).NotEmpty().WithMessage("请选择不良项");
            RuleFor(x => x.wksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.shiftType).NotEmpty().WithMessage(Lang.KH2(20023, "请选择班组"));
            RuleFor(x => x.workorder).NotEmpty().WithMessage("未传入工单信息");
            RuleFor(x => x.ClassTime).NotEmpty().WithMessage(Lang.KH2(40130, "请选择班组时间"));

        }
    }
}
