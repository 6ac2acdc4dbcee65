/*
 * Rejects a BomGroupModel whose PartType, Desc or Uom is empty. Each failure message comes from
 * Lang.KH2 with a numeric id and a Chinese default text.
 */
using FluentValidation;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Domain.Validator
{
    public class BomGroupValidator : AbstractValidator<BomGroupModel>
    {
        public BomGroupValidator() {
            RuleFor(x => x.PartType).NotEmpty().WithMessage(Lang.KH2(132709, "请选择物料类别编码"));
            RuleFor(x => x.Desc).NotEmpty().WithMessage(Lang.KH2(132710, "请输入描述"));
            RuleFor(x => x.Uom).NotEmpty().WithMessage(Lang.KH2(132711, "请选择单位"));
        }
    }
}
