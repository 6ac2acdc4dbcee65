/*
 * Rejects an MBom deletion request unless product code, work order and material code are all
 * non-empty. The messages here are fixed strings and do not go through Lang.KH2.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 删除Mbom验证
    /// </summary>
    public class DeleteMBomValidator : AbstractValidator<DeleteMBom>
    {
        #region 构ç

        public DeleteMBomValidator()
        {
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage("产品编码不能为空");
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单编码不能为空");
            RuleFor(x => x.BomPartNbr).NotEmpty().WithMessage("材料编码不能为空");
        }
        #endregion
    }
}
