/*
 * Validates an FQCbadListMode request by requiring serialNo, wksId, shiftType and workorder to be
 * non-empty. The rules run independently, so a request with only serialNo set fails three times.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// FQC车检拒绝页面里得不良展示Reqeust验证
    /// </summary>
    public class FQCbadListModeValidator : AbstractValidator<FQCbadListMode>
    {

        public FQCbadListModeValidator()
        {

            RuleFor(x => x.serialNo).NotEmpty().WithMessage(Lang.KH2(20369, "请扫描组件号"));
            RuleFor(x => x.wksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.shiftType).NotEmpty().WithMessage(Lang.KH2(20023, "请选择班组"));
            RuleFor(x => x.workorder).NotEmpty().WithMessage(Lang.KH2(21063, "未传入工单信息"));

        }
    }
}
