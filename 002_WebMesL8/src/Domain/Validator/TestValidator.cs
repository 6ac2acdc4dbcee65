/*
 * Requires a non-empty Name on TestModel. The error text is looked up from the injected localizer
 * under the key "Test" once, when the validator is constructed.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using WebMes_L8.Domain.Localization;

namespace WebMes_L8.Domain.Validator
{
    public class TestValidator: AbstractValidator<TestModel>
    {
        public TestValidator(IStringLocalizer<Resource> localizer)
        {
            RuleFor(x => x.Name).NotEmpty().WithMessage(localizer["Test"]);
        }
    }

    public class TestModel
    {
        public string Name { get; set; }
    }
}
