using WebMes_L8.Application.Services.IService;

namespace WebMes_L8.Application.Services.Service
{
    /// <summary>
    /// Implements ITestService for TestController: a fixed message showing the service layer is reached.
    /// </summary>
    public class TestService : ITestService
    {
        public string GetMessage()
        {
            return "TestService";
        }
    }
}
