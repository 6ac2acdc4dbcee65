/*
 * Validates an edit to a work order's packing conditions: the work order, the nine listed Check
 * fields and LastUpdateUser must all be non-empty before the model passes.
 */
using FluentValidation;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 編輯模型
    /// </summary>
    public class UpdateWoPackConditionModelValidator : AbstractValidator<UpdateWoPackConditionModel>
    {
        /// <summary>
        /// Each rule has its own message, so a failing model reports which field was missing;
        /// NotEmpty fails on null, empty or whitespace-only text and, for non-string properties, on
        /// their default value.
        /// </summary>
        public UpdateWoPackConditionModelValidator()
        {
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(131916, "工单不能为空"));
            RuleFor(x => x.CheckProduct).NotEmpty().WithMessage(Lang.KH2(20874, "产品类型不能为空"));
            RuleFor(x => x.CheckColor).NotEmpty().WithMessage(Lang.KH2(20875, "组件颜色不能为空"));
            RuleFor(x => x.CheckJboxWireLength).NotEmpty().WithMessage(Lang.KH2(20876, "线盒长度不能为空"));
            RuleFor(x => x.CheckGlassThickness).NotEmpty().WithMessage(Lang.KH2(20877, "玻璃厚度不能为空"));
            RuleFor(x => x.CheckPower).NotEmpty().WithMessage(Lang.KH2(20878, "功率档位不能为空"));
            RuleFor(x => x.CheckCurrent).NotEmpty().WithMessage(Lang.KH2(20879, "电流档位不能为空"));
            RuleFor(x => x.CheckGrade).NotEmpty().WithMessage(Lang.KH2(20880, "质量等级不能为空"));
            RuleFor(x => x.CheckSo).NotEmpty().WithMessage(Lang.KH2(20771, "订单号不能为空"));
            RuleFor(x => x.CheckCellColor).NotEmpty().WithMessage(Lang.KH2(20881, "电池片颜色不能为空"));
            RuleFor(x => x.LastUpdateUser).NotEmpty().WithMessage(Lang.KH2(20811, "操作人不能为空"));
        }

    }
}
