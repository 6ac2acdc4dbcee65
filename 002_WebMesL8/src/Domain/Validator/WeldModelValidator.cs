/*
 * Four validators check station requests identified by WksId and ProcessCode, plus a nameplate
 * check. Each rule reads only its own model, so every request is judged on its own fields, with no
 * lookup of stored data.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class WeldModelValidator : AbstractValidator<WeldModel>
    {
        public WeldModelValidator()
        {
            RuleFor(x => x.FirstSerial).NotEmpty().WithMessage(Lang.KH2(131337,"起始序列号不能为空"));
            RuleFor(x => x.ClassTime).NotEmpty().WithMessage(Lang.KH2(40130,"请选择班组时间"));
            // Unlike the two rules above, these messages are fixed strings and do not go through
            // Lang.KH2.
            RuleFor(x => x.WksId).NotEmpty().WithMessage("请选择机台号");
            RuleFor(x => x.ShiftType).NotEmpty().WithMessage("请选择班次");
            RuleFor(x => x.ProcessCode).NotEmpty().WithMessage("站点不能为空");
        }
    }

    public class BindingModelValidator : AbstractValidator<BindingModel>
    {
        public BindingModelValidator()
        {
            RuleFor(x => x.WksId).NotEmpty().WithMessage(Lang.KH2(40132,"请选择机台号"));
            RuleFor(x => x.ProcessCode).NotEmpty().WithMessage(Lang.KH2(40159,"站点不能为空"));
            RuleFor(x => x.LotNbr).NotEmpty().WithMessage(Lang.KH2(21012,"子批不能为空"));
            RuleFor(x => x.WorkOrder).NotEmpty().WithMessage(Lang.KH2(131916,"工单不能为空"));
            // GreaterThan(0) rejects 0 and any negative count.
            RuleFor(x => x.SerialCount).GreaterThan(0).WithMessage(Lang.KH2(21013,"序列号数必须大于0"));
        }
    }

    public class DeleteModelValidator : AbstractValidator<DeleteModel>
    {
        public DeleteModelValidator()
        {
            RuleFor(x => x.WksId).NotEmpty().WithMessage("请选择机台号");
            RuleFor(x => x.ProcessCode).NotEmpty().WithMessage("站点不能为空");
            RuleFor(x => x.LotNbr).NotEmpty().WithMessage("子批不能为空");
        }
    }

    public class NameplateCheckModelValidator : AbstractValidator<NameplateCheckModel>
    {
        public NameplateCheckModelValidator()
        {
            RuleFor(x => x.InputNameplateCode).NotEmpty().WithMessage("请输入铭牌代码");
            // This rule only requires NameplateCode to be non-blank; it is not compared with
            // InputNameplateCode here.
            RuleFor(x => x.NameplateCode).NotEmpty().WithMessage("铭牌代码未维护");
            RuleFor(x => x.SerialNbr).NotEmpty().WithMessage("序列号不能为空");
            RuleFor(x => x.PowerGrade).GreaterThan(0).WithMessage("功率不对");
            // RepeatTime 1 passes and 0 fails; PowerGrade above uses the same lower bound.
            RuleFor(x => x.RepeatTime).GreaterThan(0).WithMessage("重复次数不能小于1");
        }
    }
}
