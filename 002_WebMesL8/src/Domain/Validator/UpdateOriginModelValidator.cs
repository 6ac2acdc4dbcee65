/*
 * Validates an origin update with a subset of the create rules: work order and batch number must
 * be non-empty, and Number must be above 0, so 0 is rejected.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{ 
    public class UpdateOriginModelValidator : AbstractValidator<UpdateOriginModel>
    {
        public UpdateOriginModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(130312, "工单不能为空，请选择工单"));
            RuleFor(x => x.OrigBatchNbr).NotEmpty().WithMessage(Lang.KH2(20838, "ERP物料批号不能为空，请输入"));
            RuleFor(x => x.Number).GreaterThan(0).WithMessage(Lang.KH2(20842, "原始发料数必须大于0"));
        }
    }
}
