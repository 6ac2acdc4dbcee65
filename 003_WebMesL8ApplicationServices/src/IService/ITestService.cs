/*
 * Declares a single parameterless call that returns a string message.
 */
namespace WebMes_L8.Application.Services.IService
{
    public interface ITestService
    {
        string GetMessage();
    }
}
