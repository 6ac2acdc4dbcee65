/*
 * Requires the four LotInfoMode fields v_wks, process_code, v_wo and v_lot_nbr to be non-empty.
 * Each rule runs on its own, so a request missing several fields gets one message per missing
 * field.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 获取电池片物料信息验证模型
    /// </summary>
    public class GetLotInfoByLotNbrValidator : FluentValidation.AbstractValidator<LotInfoMode>
    {
       
        public GetLotInfoByLotNbrValidator()
        {
            this.RuleFor(x => x.v_wks)
                .NotEmpty()
                .WithMessage(Lang.KH2(20522,"机台编号不能为空"));

            this.RuleFor(x => x.process_code)
              .NotEmpty()
              .WithMessage(Lang.KH2(20523, "站点编码不能为空"));

            this.RuleFor(x => x.v_wo)
             .NotEmpty()
             .WithMessage(Lang.KH2(20524, "组件工单不能为空"));

            // A lot number made only of whitespace also counts as empty here.
            this.RuleFor(x => x.v_lot_nbr)
             .NotEmpty()
             .WithMessage(Lang.KH2(20525, "原材料批次不能为空"));
        }
    }
}
