/*
 * Validates a DisWoModel for closing a work order: WorkOrderInfo and Status must both be
 * non-empty, with fixed string messages.
 */
using FluentValidation;
using Newtonsoft.Json;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    public class WoCloseValidator: AbstractValidator<DisWoModel>
    {
        public WoCloseValidator()
        {
            RuleFor(x => x.WorkOrderInfo).NotEmpty().WithMessage("工单号不能为空");
            RuleFor(x => x.Status).NotEmpty().WithMessage("工单设定状态不能为空");
        }
    }
}
