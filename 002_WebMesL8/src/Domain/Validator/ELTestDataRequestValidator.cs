/*
 * Validates incoming EL test data: BarCode, DateTime and Result must be non-empty. Each failure's
 * message names the field both in Chinese and by its property name.
 */
using FluentValidation;
using System;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Domain.Validator
{
    /// <summary>
    /// 接收EL检测数据Reqeust验证
    /// </summary>
    public class ELTestDataRequestValidator : AbstractValidator<ELTestDataRequest>
    {
        public ELTestDataRequestValidator()
        {
            RuleFor(c => c.BarCode).NotEmpty().WithMessage("组件条码BarCode不能为空");
            RuleFor(c => c.DateTime).NotEmpty().WithMessage("检测时间DateTime不能为空");
            RuleFor(c => c.Result).NotEmpty().WithMessage("检测结果Result不能为空");
        }
    }
}
