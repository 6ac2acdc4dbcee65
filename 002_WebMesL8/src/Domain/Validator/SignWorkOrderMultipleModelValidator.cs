/*
 * Checks a batch work-order signing request for a non-empty operator name only. No rule is placed
 * on which work orders it carries.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 批量签署工单验证
    /// </summary>
    public class SignWorkOrderMultipleModelValidator : AbstractValidator<SignWorkOrderMultipleModel>
    {
        #region 构ç

        public SignWorkOrderMultipleModelValidator()
        {
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20811, "操作人不能为空"));
        }
        #endregion
    }
}
