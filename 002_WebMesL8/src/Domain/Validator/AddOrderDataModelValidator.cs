/*
 * Checks a new order request with FluentValidation. Product code, order number and user must be
 * non-empty, and the total must be above zero. Both times must be set, with the end no earlier
 * than the start. The constructor registers the rules once, and they are evaluated on each
 * validation call.
 */
using System;
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 创建订单验证
    /// </summary>
    public class AddOrderDataModelValidator : AbstractValidator<AddOrderDataModel>
    {
        #region 构ç

        public AddOrderDataModelValidator()
        {
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage(Lang.KH2(20793, "产品编码不能为空"));
            RuleFor(x => x.SaleOrder).NotEmpty().WithMessage(Lang.KH2(20771, "订单号不能为空"));
            RuleFor(x => x.UserName).NotEmpty().WithMessage(Lang.KH2(20797, "操作用户不能为空"));
            RuleFor(x => x.TotalNum).GreaterThan(0).WithMessage(Lang.KH2(21016, "订单总数必须大于0"));
            RuleFor(x => x.BeginTime).NotEmpty().WithMessage(Lang.KH2(20775, "开始时间不能为空"));
            RuleFor(x => x.EndTime).NotEmpty().WithMessage(Lang.KH2(20777, "结束时间不能为空")).Must(ValidateTime).WithMessage(Lang.KH2(20806, "开始时间不能大于结束时间"));
        }
        #endregion

        #region 工单验证
        /// <summary>
        /// 验证时间
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool ValidateTime(AddOrderDataModel model, DateTime value)
        {
            // Equal times pass. For example, a BeginTime of 08:00 with an EndTime of 08:00 returns
            // true, while an EndTime of 07:59 fails.
            return (value >= model.BeginTime);
        }
        #endregion
    }
}
