/*
 * Validates an equipment parameter update with the same four non-empty rules as the add validator.
 * The one difference is that a missing EqpId is reported as a parameter that has to be selected.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class UpdateEquipmentParamModelValidator: AbstractValidator<UpdateEquipmentParamModel>
    {
        public UpdateEquipmentParamModelValidator()
        {
            RuleFor(x => x.EqpId).NotEmpty().WithMessage("请选择设备参数");
            RuleFor(x => x.ParaName).NotEmpty().WithMessage("请输入设备参数名称");
            RuleFor(x => x.StandardValues).NotEmpty().WithMessage("标准值不能为空");
            RuleFor(x => x.CurrentValues).NotEmpty().WithMessage("实际值不能为空");
        }

    }
}
