/*
 * Validates an MBom issue request. Product, work order and material codes must be set, and the
 * issued quantity must be above zero.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 操作Mbom验证
    /// </summary>
    public class OperateMBomValidator : AbstractValidator<OperateMBom>
    {
        #region 构ç

        public OperateMBomValidator()
        {
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage("产品编码不能为空");
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单编码不能为空");
            RuleFor(x => x.BomPartNbr).NotEmpty().WithMessage("材料编码不能为空");
            // Config.Profile is read once, when the validator is built. The station-code rule is
            // added only if the profile lacks the given text, and later profile changes do not
            // affect an existing instance.
            if (!Config.Profile.Contains("calsatro"))
            {
                RuleFor(x => x.ProcessCode).NotEmpty().WithMessage("站点编码不能为空，请在[系统模块]-[站点材料对应配置]中配置材料站点");
            }

            RuleFor(x => x.RealNum).GreaterThan(0).WithMessage("实发数量必须大于0");
        }
        #endregion
    }
}
