/*
 * Validates an AddDefectModel: the serial number, station and defect names must be non-empty, and
 * both defect ids must be positive. Every rule runs, so one bad request can report several
 * messages.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 登记不良日志页面
    /// </summary>
    public class AddDefectModelValidator : AbstractValidator<AddDefectModel>
    {
        public AddDefectModelValidator()
        {
            RuleFor(x => x.SerialNbr).NotEmpty().WithMessage(Lang.KH2(20369, "请扫描组件号"));
            RuleFor(x => x.WksDesc).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            RuleFor(x => x.ProcessCode).NotEmpty().WithMessage(Lang.KH2(40131, "请选择站点"));
            RuleFor(x => x.DefectGroupName).NotEmpty().WithMessage(Lang.KH2(20368, "请选择不良大类"));
            RuleFor(x => x.DefectTypeName).NotEmpty().WithMessage(Lang.KH2(20367, "请选择不良小类"));


            // GreaterThan(0) rejects 0 and negative ids, so DefectGroupId = -1 fails even when
            // DefectGroupName is filled in.
            RuleFor(x => x.DefectGroupId).GreaterThan(0).WithMessage(Lang.KH2(20368, "请选择不良大类"));
            RuleFor(x => x.DefectTypeId).GreaterThan(0).WithMessage(Lang.KH2(20367, "请选择不良小类"));

        }
    }
}
