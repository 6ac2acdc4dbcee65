/*
 * Validates a new origin record: work order, batch number, part number, part type and unit must be
 * non-empty, and Number must be positive.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{ 
    public class CreateOriginModelValidator : AbstractValidator<CreateOriginModel>
    {
        public CreateOriginModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(130312, "工单不能为空，请选择工单"));
            RuleFor(x => x.OrigBatchNbr).NotEmpty().WithMessage(Lang.KH2(20838, "ERP物料批号不能为空，请输入"));
            RuleFor(x => x.PartNbr).NotEmpty().WithMessage(Lang.KH2(20839, "物料编号不能为空，请选择"));
            RuleFor(x => x.PartType).NotEmpty().WithMessage(Lang.KH2(20840, "物料类别不能为空，请选择"));
            RuleFor(x => x.Uom).NotEmpty().WithMessage(Lang.KH2(20841, "单位不能为空，请选择"));
            // GreaterThan(0) is strict: a Number of 0 fails, as does any negative value, while 1
            // passes.
            RuleFor(x => x.Number).GreaterThan(0).WithMessage(Lang.KH2(20841, "原始发料数必须大于0"));
        }
    }
}
