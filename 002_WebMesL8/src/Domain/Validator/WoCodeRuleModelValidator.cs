/*
 * Rejects a barcode-rule request for a work order when its work order code is empty. No other
 * field is checked.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 工单条码规则验证
    /// </summary>
    public class WoCodeRuleModelValidator : AbstractValidator<WoCodeRuleModel>
    {
        #region 构ç

        public WoCodeRuleModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(20791, "工单编码不能为空"));
        }
        #endregion
    }
}
