/*
 * Provides diagnostic endpoints that return plain strings instead of wrapped responses. One joins
 * a localized resource value with a message from ITestService, one validates a TestModel against a
 * localized validator and returns its first error or an empty string, and one returns the server's
 * local time.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using WebMes_L8.Domain.Localization;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Domain.Validator;

namespace WebMes_L8.Controllers
{
    [ApiController]
    public class TestController : BaseController
    {
        /// <summary>
        /// The localizer is read directly by Test and is also passed into TestValidator, so its
        /// messages can be localized.
        /// </summary>
        private IStringLocalizer<Resource> _localizer;
        private ITestService _testService;

        public TestController(IStringLocalizer<Resource> localizer, ITestService testService)
        {
            this._localizer = localizer;
            this._testService = testService;
        }

        [HttpGet, Route("api/test/test")]
        public string Test()
        {
            // 测试 .NET Core 资源文件。
            return this._localizer["Test"] + " - " + this._testService.GetMessage();
        }

        [HttpPost, Route("api/test/update")]
        public string PostTest(TestModel model)
        {
            // The validator receives the same localizer, so its error messages follow the request
            // culture.
            var validator = new TestValidator(this._localizer);

            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                // Only the first failing rule's message is returned, even when several rules fail.
                return result.Errors[0].ErrorMessage;
            }

            // An empty string is the success signal for a valid model.
            return "";
        }

        [HttpGet, Route("api/test/now")]
        public string Now()
        {
            // Uses the server's local time, formatted for the server's current culture.
            return DateTime.Now.ToString();
        }

    }
}
