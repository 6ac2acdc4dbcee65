/*
 * Defines three validators: one for adding a BOM id, one for adding a BOM id detail line, and one
 * for a BOM part model. Every rule is a NotEmpty check, so null, empty or whitespace-only strings
 * fail. All rules run independently, so a model missing several fields reports every failing field
 * at once.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class AddBomIdModelValidator : AbstractValidator<AddBomIdModel>
    {
        public AddBomIdModelValidator()
        {
            RuleFor(x => x.BomPartNbr).NotEmpty().WithMessage(Lang.KH2(20763, "料号不能为空"));
            RuleFor(x => x.Description).NotEmpty().WithMessage(Lang.KH2(20372, "描述不能为空"));
        }
    }
    public class AddBomIdDetailModelValidator : AbstractValidator<AddBomIdDetailModel>
    {
        public AddBomIdDetailModelValidator()
        {
            RuleFor(x => x.BomId).NotEmpty().WithMessage(Lang.KH2(20764, "BomId不能为空"));
            RuleFor(x => x.BomPartNbr).NotEmpty().WithMessage(Lang.KH2(20765, "辅料不能为空"));
            RuleFor(x => x.PrimaryPart).NotEmpty().WithMessage(Lang.KH2(20766, "主料不能为空"));
            RuleFor(x => x.PartType).NotEmpty().WithMessage(Lang.KH2(20767, "材料类别不能为空"));
            RuleFor(x => x.PartTypeDesc).NotEmpty().WithMessage(Lang.KH2(20768, "材料类别名不能为空"));
            RuleFor(x => x.Uom).NotEmpty().WithMessage(Lang.KH2(20769, "单位不能为空"));
        }
    }
    public class BomModelValidator : AbstractValidator<BomModel>
    {
        public BomModelValidator()
        {
            // Unlike the other two validators in this file, these messages are literal strings and
            // are not passed through Lang.
            RuleFor(x => x.PartCode).NotEmpty().WithMessage("请输入物料编码");
            RuleFor(x => x.Description).NotEmpty().WithMessage("请输入物料描述");
            RuleFor(x => x.PartType).NotEmpty().WithMessage("请选择物料类别");
        }
    }
}
