/*
 * Rejects a work-order property request whose work order code is empty. The message is a fixed
 * string.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 工单属性验证
    /// </summary>
    public class WoPropertyModelValidator : AbstractValidator<WoPropertyModel>
    {
        #region 构ç

        public WoPropertyModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage("工单编码不能为空");
        }
        #endregion
    }
}
