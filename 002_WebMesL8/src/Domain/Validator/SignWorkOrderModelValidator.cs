/*
 * Rejects a work-order signing request whose work order code or operator name is empty. The
 * messages are fixed strings.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 签署工单验证
    /// </summary>
    public class SignWorkOrderModelValidator : AbstractValidator<SignWorkOrderModel>
    {
        #region 构ç

        public SignWorkOrderModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单编码不能为空");
            RuleFor(x => x.UserName).NotEmpty().WithMessage("操作人不能为空");
        }
        #endregion
    }
}
