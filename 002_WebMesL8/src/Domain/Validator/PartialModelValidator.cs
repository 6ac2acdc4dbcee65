/*
 * Checks a partial-lot model: seven identifying fields must be non-empty, LotQty must be positive,
 * and SerialRequirement must not be negative.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
	public class PartialModelValidator: AbstractValidator<PartialModel>
	{
		public PartialModelValidator() 
		{
            RuleFor(x => x.LotNbr).NotEmpty().WithMessage("子批号不能为空，请输入");
            RuleFor(x => x.BomPartNbr).NotEmpty().WithMessage("物料编号不能为空，请选择母批");
            RuleFor(x => x.SupplierCode).NotEmpty().WithMessage("供应商编号不能为空，请选择");
            RuleFor(x => x.ErpPartLot).NotEmpty().WithMessage("ERP物料编号不能为空，请选择母批");            
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单不能为空，请选择母批");
            RuleFor(x => x.WksId).NotEmpty().WithMessage("站点不能为空，请选择");            
            RuleFor(x => x.Uom).NotEmpty().WithMessage("单位不能为空，请选择母批");
            RuleFor(x => x.LotQty).GreaterThan(0).WithMessage("子批数量必须大于0");
            // GreaterThan(-1) lets zero through: a value of 0 passes and -1 fails.
            RuleFor(x => x.SerialRequirement).GreaterThan(-1).WithMessage("单耗不能小于0");
        }
    }
}
