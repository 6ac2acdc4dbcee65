/*
 * Validates an EBomModel: four text fields must be non-blank, three numeric fields must exceed -1,
 * and PrimaryPart must agree with BomPartNbr according to IsPrimary.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class EBomModelValidator : AbstractValidator<EBomModel>
    {
        public EBomModelValidator()
        {
            RuleFor(x => x.PartType).NotEmpty().WithMessage("物料类别不能为空");
            RuleFor(x => x.BomPartNbr).NotEmpty().WithMessage("实际用料编码不能为空");
            RuleFor(x => x.PartTypeDesc).NotEmpty().WithMessage("物料描述不能为空");
            RuleFor(x => x.ProductCode).NotEmpty().WithMessage("产品编码不能为空");
            // Must runs before NotEmpty, so a null PrimaryPart is first compared against
            // BomPartNbr by ValidateSame and then also fails NotEmpty.
            RuleFor(x => x.PrimaryPart).Must(ValidateSame).WithMessage("有辅料时，主料编码与实际用料编码不能相同。没有时，必须相同").NotEmpty().WithMessage("主料编码不能为空");
            // Values above -1 pass, so 0 is accepted and -1 is rejected; the same bound applies to
            // IsPrimary and SerialRequirement.
            RuleFor(x => x.LostRatio).GreaterThan(-1).WithMessage("物料损耗不能小于0");
            RuleFor(x => x.IsPrimary).GreaterThan(-1).WithMessage("请选择主料");
            RuleFor(x => x.SerialRequirement).GreaterThan(-1).WithMessage("物料单耗不能小于0");
        }

        /// <summary>
        /// When IsPrimary is 0, PrimaryPart must differ from BomPartNbr; any other IsPrimary
        /// requires equality. Example: IsPrimary 0, "A" against "B" passes; IsPrimary 1, "A"
        /// against "A" passes.
        /// </summary>
        private bool ValidateSame(EBomModel model, string value)
        {
            if (model.IsPrimary == 0)
            {
                return value != model.BomPartNbr;
            }
            return value == model.BomPartNbr;
        }
    }
}
