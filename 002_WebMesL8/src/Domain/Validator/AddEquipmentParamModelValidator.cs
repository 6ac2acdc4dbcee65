/*
 * Checks that an AddEquipmentParamModel has a parameter code, a name, a standard value and an
 * actual value. Each failing rule adds its own message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddEquipmentParamModelValidator: AbstractValidator<AddEquipmentParamModel>
    {
        public AddEquipmentParamModelValidator()
        {
            RuleFor(x => x.EqpId).NotEmpty().WithMessage("请输入设备参数编码");
            RuleFor(x => x.ParaName).NotEmpty().WithMessage("请输入设备参数名称");
            RuleFor(x => x.StandardValues).NotEmpty().WithMessage("标准值不能为空");
            RuleFor(x => x.CurrentValues).NotEmpty().WithMessage("实际值不能为空");
        }
    }
}
