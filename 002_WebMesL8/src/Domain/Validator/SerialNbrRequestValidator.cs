/*
 * Validates a SerialNbrRequestModel by requiring serialNber, wksId and userName to be non-empty.
 * NotEmpty treats null, empty and whitespace-only strings alike, so each of these fails with that
 * rule's message.
 */
using FluentValidation;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 接收反操作（退站）Reqeust验证
    /// </summary>
    public class SerialNbrRequestValidator : AbstractValidator<SerialNbrRequestModel>
    {

        public SerialNbrRequestValidator()
        {
          
            RuleFor(x => x.serialNber).NotEmpty().WithMessage("请选择组件序列号");
            RuleFor(x => x.wksId).NotEmpty().WithMessage(Lang.KH2(40132, "请选择机台号"));
            RuleFor(x => x.userName).NotEmpty().WithMessage(Lang.KH2(40132, "请选择人员"));
           
        }
    }
}
