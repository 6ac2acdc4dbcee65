/*
 * Checks an order update: the order Id and the total count must each be above zero. No other
 * fields are validated.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 更新订单验证
    /// </summary>
    public class UpdateOrderDataModelValidator : AbstractValidator<UpdateOrderDataModel>
    {
        #region 构ç

        public UpdateOrderDataModelValidator()
        {
            RuleFor(x => x.Id).GreaterThan(0).WithMessage("订单Id必须大于0");
            RuleFor(x => x.TotalNum).GreaterThan(0).WithMessage("订单总数必须大于0");
        }
        #endregion
    }
}
